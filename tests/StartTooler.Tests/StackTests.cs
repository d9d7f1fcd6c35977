/*
 * Tests the stack selection window, where photos are judged one by one as selected, rejected or
 * unjudged, and the selected ones are then organized into a dated folder under the project. A
 * shared helper creates four photos one minute apart and scans them through a main view model. It
 * opens the stack view model over the gallery's current files and passes the gallery refresh as
 * the callback for after files move. Tests drive it by keys on the real window, by reading
 * rendered pixels, and by calling the view model directly.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using StartTooler.Services;
using StartTooler.ViewModels;
using StartTooler.Views;

namespace StartTooler.Tests;

public class StackTests
{
    private static readonly DateTime Day = new(2026, 12, 1, 22, 0, 0);

    /// <summary>
    /// Returns the environment undisposed; each caller takes ownership of it with await using.
    /// </summary>
    private static async Task<(TestEnv, GalleryViewModel, StackSelectionViewModel)> StackOfFourAsync()
    {
        var env = await TestEnv.StartAsync(cloud: false);
        for (var i = 1; i <= 4; i++)
            env.Photo($"m{i}.png", Day.AddMinutes(i), seed: i);
        var gallery = (await env.MainAsync()).Gallery;
        // The refresh callback is what lets the gallery list moved files under their new paths
        // after organizing.
        var vm = new StackSelectionViewModel(gallery.CurrentFiles.ToList(), env.Project, () => gallery.RefreshCommand.ExecuteAsync(null));
        return (env, gallery, vm);
    }

    [AvaloniaFact]
    public async Task The_keys_mark_photos_move_between_them_and_the_counts_follow()
    {
        var (env, _, vm) = await StackOfFourAsync();
        await using var _ = env;
        var window = new StackSelectionWindow(vm);
        window.Show();
        // Nothing is judged yet, so the session cannot finish.
        Assert.False(vm.CanFinish);

        // S marks photo 0 selected, D marks photo 1 rejected, S then U marks photo 2 selected and
        // back to unjudged, and the last Left returns to photo 1, giving counts of 1, 1 and 2.
        window.KeyPressQwerty(PhysicalKey.S, RawInputModifiers.None);
        window.KeyPressQwerty(PhysicalKey.ArrowRight, RawInputModifiers.None);
        window.KeyPressQwerty(PhysicalKey.D, RawInputModifiers.None);
        window.KeyPressQwerty(PhysicalKey.ArrowRight, RawInputModifiers.None);
        window.KeyPressQwerty(PhysicalKey.S, RawInputModifiers.None);
        window.KeyPressQwerty(PhysicalKey.U, RawInputModifiers.None);
        window.KeyPressQwerty(PhysicalKey.ArrowLeft, RawInputModifiers.None);

        Assert.Equal(new[] { PhotoStatus.Selected, PhotoStatus.Rejected, PhotoStatus.Unjudged, PhotoStatus.Unjudged },
            vm.Photos.Select(p => p.Status).ToArray());
        Assert.Equal((1, 1, 2), (vm.SelectedCount, vm.RejectedCount, vm.UnjudgedCount));
        Assert.Same(vm.Photos[1], vm.CurrentPhoto);
        Assert.True(vm.Photos[1].IsCurrent);
        Assert.True(vm.CanFinish);

        // Ctrl+2 switches to the filmstrip view.
        window.KeyPressQwerty(PhysicalKey.Digit2, RawInputModifiers.Control);
        Assert.True(vm.IsFilmstripView);
        // The selected first photo's filmstrip tile is tinted over its picture.
        var tile = window.FindControl<ItemsControl>("FilmstripItems")!.ContainerFromIndex(0)!;
        uint TileCentre()
        {
            window.UpdateLayout();
            var centre = tile.TranslatePoint(new Point(tile.Bounds.Width / 2, tile.Bounds.Height / 2), window)!.Value;
            using var frame = window.CaptureRenderedFrame()!.Lock();
            // Reads the rendered pixel at the tile centre: the byte offset is Y × RowBytes + X ×
            // 4, at four bytes per pixel, and the raw 32-bit value is compared.
            return (uint)System.Runtime.InteropServices.Marshal.ReadInt32(frame.Address, (int)centre.Y * frame.RowBytes + (int)centre.X * 4);
        }
        var selected = TileCentre();
        vm.Photos[0].Status = PhotoStatus.Unjudged;
        // Changing only the status must change the tile's colour, so the tint follows the status.
        Assert.NotEqual(selected, TileCentre());
        window.KeyPressQwerty(PhysicalKey.Escape, RawInputModifiers.None);
        // Escape closes the window.
        Assert.False(window.IsVisible);
    }

    [AvaloniaFact]
    public async Task A_photo_overlaid_on_itself_lies_exactly_over_itself()
    {
        var (env, _, vm) = await StackOfFourAsync();
        await using var _ = env;
        var window = new StackSelectionWindow(vm);
        window.Show();
        // Ctrl+3 opens the view with the overlay. With the reference photo being the current one,
        // the overlay at zoom 2 must cover it exactly.
        window.KeyPressQwerty(PhysicalKey.Digit3, RawInputModifiers.Control);
        vm.ShowOverlay = true;
        vm.ZoomScale = 2;
        window.UpdateLayout();

        Assert.Same(vm.ReferencePhoto, vm.CurrentPhoto);
        var shown = window.GetVisualDescendants().OfType<Image>().Where(i => i.IsEffectivelyVisible).ToList();
        // The overlay is the one visible image with opacity below 1; of the rest, the current
        // photo is the rightmost.
        var overlay = shown.Single(i => i.Opacity < 1);
        var current = shown.Where(i => i != overlay).MaxBy(i => i.TranslatePoint(default, window)!.Value.X)!;
        Assert.NotNull(overlay.Source);
        Assert.Equal(current.TranslatePoint(default, window), overlay.TranslatePoint(default, window));
        Assert.Equal(current.Bounds.Size, overlay.Bounds.Size);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Only_unjudged_hides_judged_photos_and_skips_them_when_moving()
    {
        var (env, _, vm) = await StackOfFourAsync();
        await using var _ = env;
        // Photo 0 is rejected and photo 1 selected, which leaves photos 2 and 3 unjudged.
        vm.MarkRejectedCommand.Execute(null);
        vm.Move(1);
        vm.MarkSelectedCommand.Execute(null);

        vm.ShowOnlyUnjudged = true;

        Assert.Equal(new[] { false, false, true, true }, vm.Photos.Select(p => p.IsVisibleInGrid));
        // From photo 1, a step forward lands on photo 2, the next unjudged one. A step back stays
        // on photo 2 because no earlier photo is unjudged.
        vm.Move(1);
        Assert.Same(vm.Photos[2], vm.CurrentPhoto);
        vm.Move(-1);
        Assert.Same(vm.Photos[2], vm.CurrentPhoto);
    }

    [AvaloniaFact]
    public async Task Organize_moves_exactly_the_selected_files_into_the_dated_folder()
    {
        var (env, gallery, vm) = await StackOfFourAsync();
        await using var _ = env;
        var store = ProjectStore.Load(env.Project);
        // m1's score is stored so the test can check that its metadata follows the file to its new
        // path.
        store.Meta("m1.png").Score = 77;
        store.Save();
        // m1 selected; two steps forward to m3, selected; one step back to m2, rejected; m4 stays
        // unjudged.
        vm.MarkSelectedCommand.Execute(null);
        vm.Move(2);
        vm.MarkSelectedCommand.Execute(null);
        vm.Move(-1);
        vm.MarkRejectedCommand.Execute(null);

        var summary = await new OrganizeDialogViewModel(vm).OrganizeTest();

        // The target folder is the typed prefix, an underscore, and the current date as yyyyMMdd.
        var folder = Path.Combine(env.Project, $"M42_{DateTime.Now:yyyyMMdd}");
        Assert.Equal(new[] { "m1.png", "m3.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        Assert.Equal(new[] { "m2.png", "m4.png" }, Directory.GetFiles(env.Project).Select(Path.GetFileName).Order());
        Assert.Contains("已移动 2 个文件", summary);
        // The store entry is keyed by the new relative path and still holds the score 77.
        Assert.Equal(77, ProjectStore.Load(env.Project).Files[$"M42_{DateTime.Now:yyyyMMdd}/m1.png"].Score);
        Assert.Contains(gallery.AllFiles, f => f.RelativePath == $"M42_{DateTime.Now:yyyyMMdd}/m3.png");

        // Into the same folder again: the moved files stay; a clash of names fails with a message.
        Assert.Contains("已移动", await vm.OrganizeAsync("M42"));
        // A file with m2's name is put in the target. Marking m2 selected must then fail with an
        // IOException naming it, and the source file stays where it is.
        env.Photo($"M42_{DateTime.Now:yyyyMMdd}/m2.png", Day);
        vm.Photos[1].Status = PhotoStatus.Selected;
        var error = await Assert.ThrowsAsync<IOException>(() => vm.OrganizeAsync("M42"));
        Assert.Contains("m2.png", error.Message);
        Assert.True(File.Exists(Path.Combine(env.Project, "m2.png")));
    }
}

/// <summary>
/// Drives the organize dialog as a user would: types the prefix, confirms, and returns the move
/// summary.
/// </summary>
internal static class OrganizeDialogTestExtensions
{
    /// <summary>Types the prefix and confirms, as the dialog's user does; returns the dialog's summary.</summary>
    public static async Task<string?> OrganizeTest(this OrganizeDialogViewModel dialog)
    {
        dialog.FolderName = "M42";
        await dialog.ConfirmCommand.ExecuteAsync(null);
        return dialog.MoveSummary;
    }
}
