/*
 * Tests the compare screen that sets two media files side by side. It checks the score difference
 * and its verdict text, swapping sides, the blink timer and how Dispose stops it, the split view's
 * clip line, keyboard shortcuts, and the picker that chooses the file to compare with. The view
 * model tests build files in memory from a path and a score only. The window test uses real images
 * of different shapes, one landscape and one 48 by 64 portrait, so the split line is checked for
 * both.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using StartTooler.Data;
using StartTooler.ViewModels;
using StartTooler.Views;

namespace StartTooler.Tests;

public class CompareTests
{
    /// <summary>
    /// Builds an in-memory MediaFile with no file on disk, which is enough for the score logic;
    /// inside this class the name hides System.IO.File.
    /// </summary>
    private static MediaFile File(string name, int? score) => new() { RelativePath = name, Score = score };

    [AvaloniaFact]
    public void Swap_exchanges_the_files_and_the_sign_of_the_score_difference()
    {
        using var vm = new CompareViewModel(File("a.png", 60), File("b.png", 75));
        // The difference is B minus A: 75 - 60 = 15, and a positive value gives the right-side
        // verdict.
        Assert.Equal(15, vm.ScoreDiff);
        Assert.Equal("右侧更优", vm.ScoreVerdict);

        vm.SwapCommand.Execute(null);

        Assert.Equal("b.png", vm.FileA.FileName);
        // After the swap A holds 75 and B 60, so 60 - 75 = -15 and the verdict moves to the left
        // side.
        Assert.Equal(-15, vm.ScoreDiff);
        Assert.Equal("左侧更优", vm.ScoreVerdict);
    }

    [AvaloniaFact]
    public void The_verdict_is_hidden_while_a_score_is_missing()
    {
        using var vm = new CompareViewModel(File("a.png", 60), File("b.png", null));
        Assert.False(vm.HasScoreDiff);
        Assert.Null(vm.ScoreDiff);
        // The swap comes after the change, so the difference is computed with both scores present;
        // 60 against 60 gives 0 and the tie verdict.
        vm.FileB.Score = 60;
        vm.SwapCommand.Execute(null);
        Assert.True(vm.HasScoreDiff);
        Assert.Equal("两者相当", vm.ScoreVerdict);
    }

    [AvaloniaFact]
    public async Task Blink_alternates_the_images_and_dispose_stops_it()
    {
        // At a 100 ms interval the 450 ms wait below leaves room for about four flips, and at
        // least two are required.
        var vm = new CompareViewModel(File("a.png", 1), File("b.png", 2)) { BlinkInterval = 100 };
        var flips = 0;
        vm.PropertyChanged += (_, e) => flips += e.PropertyName == nameof(CompareViewModel.IsShowingA) ? 1 : 0;

        vm.ToggleBlinkCommand.Execute(null);
        Assert.True(vm.IsBlink);
        await Task.Delay(450);
        Assert.True(flips >= 2);

        // After Dispose the flip count must stay the same for 300 ms, three intervals, and
        // IsBlinking must read false.
        vm.Dispose();
        var stopped = flips;
        await Task.Delay(300);
        Assert.Equal(stopped, flips);
        Assert.False(vm.IsBlinking);
    }

    [AvaloniaFact]
    public async Task Split_cuts_A_at_the_middle_line_before_and_after_a_swap_and_space_blinks_after_a_button_click()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        var a = new MediaFile { RelativePath = "a.png", FilePath = env.Photo("a.png", DateTime.Now) };
        var b = new MediaFile { RelativePath = "b.png", FilePath = env.Photo("b.png", DateTime.Now, seed: 2, width: 48, height: 64) };
        using var vm = new CompareViewModel(a, b);
        var window = new CompareWindow { DataContext = vm };
        window.Show();

        // Key 2 switches to the split view, whose container, slider and clip are measured next.
        window.KeyPressQwerty(PhysicalKey.Digit2, RawInputModifiers.None);
        window.UpdateLayout();
        var container = window.FindControl<Grid>("SplitContainer")!;
        var slider = window.FindControl<Border>("SplitSlider")!;
        var overlay = window.FindControl<Image>("FileAOverlay")!;
        // The slider's centre, its left margin plus half its width, must sit at half the container
        // width, to three decimal places.
        Assert.Equal(container.Bounds.Width / 2, slider.Margin.Left + slider.Bounds.Width / 2, 3);
        void ClipAtLine()
        {
            window.UpdateLayout();
            // The overlay's left edge plus its clip width is where A is cut off; it must be the
            // container's middle whichever image is on side A.
            Assert.Equal(container.Bounds.Width / 2, overlay.Bounds.X + overlay.Clip!.Bounds.Width, 3);
        }
        ClipAtLine();

        // Toolbar buttons are found by exact tooltip text, and each tooltip must match exactly one
        // button.
        Button ToolbarButton(string tip) => window.GetVisualDescendants().OfType<Button>().Single(x => (string?)ToolTip.GetTip(x) == tip);
        void Space()
        {
            window.KeyPressQwerty(PhysicalKey.Space, RawInputModifiers.None);
            window.KeyReleaseQwerty(PhysicalKey.Space, RawInputModifiers.None);
        }
        MainWindowTests.Click(window, ToolbarButton("左右交换"));
        ClipAtLine(); // A is now the portrait
        MainWindowTests.Click(window, ToolbarButton("左右交换"));
        ClipAtLine();
        // The blink button's tooltip carries its shortcut, 3. Clicking it leaves the button
        // focused, and Space then starts blinking.
        MainWindowTests.Click(window, ToolbarButton("闪烁对比 (3)"));
        Space();
        Assert.True(vm.IsBlinking);
        MainWindowTests.Click(window, ToolbarButton("左右交换"));
        Assert.Same(b, vm.FileA);
        // Clicking swap left that button focused; if Space went to it, the files would swap back
        // and FileA would no longer be b.
        Space(); // goes to the window, not to the focused swap button
        Assert.False(vm.IsBlinking);
        Assert.Same(b, vm.FileA);
        // Key 1 returns to the side-by-side view.
        window.KeyPressQwerty(PhysicalKey.Digit1, RawInputModifiers.None);
        Assert.True(vm.IsSideBySide);
        window.Close();
    }

    [AvaloniaFact]
    public void The_picker_leaves_out_the_tiles_own_file_and_cancel_picks_nothing()
    {
        var own = File("a.png", 1);
        var other = File("b.png", 2);
        // The file passed as the tile's own is left out, and the only remaining file becomes the
        // default pick.
        var picker = new CompareFilePickerViewModel(new[] { own, other }, own);
        Assert.Equal(new[] { other }, picker.AvailableFiles);
        Assert.Same(other, picker.SelectedFile);

        // Cancel clears the pick, so the caller receives null.
        picker.CancelCommand.Execute(null);
        Assert.Null(picker.SelectedFile);
    }
}
