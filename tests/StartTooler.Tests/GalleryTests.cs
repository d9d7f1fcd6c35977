/*
 * Tests the gallery page: scanning the project folder into date groups, sorting, the multi-select
 * commands, importing by drag and drop onto the main window, and the settings that choose the
 * project folder and last into a new main view model. Photos are created with chosen capture times
 * and then scanned through a main view model. Some tests show the real MainWindow on the headless
 * platform and drive its controls, to check that the bindings and the view model agree.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using StartTooler.Views;
using StartTooler.Services;
using Path = System.IO.Path;
using StartTooler.ViewModels;

namespace StartTooler.Tests;

public class GalleryTests
{
    /// <summary>
    /// Two capture times on different days, Day2 the later one, so the date groups have a known
    /// order.
    /// </summary>
    private static readonly DateTime Day1 = new(2026, 12, 1, 22, 0, 0);
    private static readonly DateTime Day2 = new(2026, 12, 5, 21, 0, 0);

    [AvaloniaFact]
    public async Task Refresh_finds_every_photo_by_date_and_skips_the_data_folder()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        env.Photo("a.png", Day1);
        env.Photo("b.png", Day1.AddMinutes(5));
        env.Photo("night2/c.png", Day2);
        // A photo under the app's own data folder must be skipped, as must the text file written
        // next.
        env.Photo(".starttooler/trash/old.png", Day2);
        File.WriteAllText(Path.Combine(env.Project, "notes.txt"), "not a photo");

        var gallery = (await env.MainAsync()).Gallery;

        // Only a, b and c count.
        Assert.Equal(3, gallery.AllFiles.Count);
        // Date groups come newest first, and the gallery opens on the newest group, which holds
        // only c.png.
        Assert.Equal(new[] { "2026-12-05", "2026-12-01" }, gallery.Dates.Select(d => d.Label));
        Assert.Equal(new[] { "c.png" }, gallery.CurrentFiles.Select(f => f.FileName));
        // When the scan ends, both progress counts stand at 3.
        Assert.Equal(new ScanProgress(3, 3), gallery.ScanProgress);
        Assert.False(gallery.IsScanning);
        Assert.Contains("共 3 张", gallery.SummaryText);
    }

    [AvaloniaFact]
    public async Task Sort_by_score_puts_the_best_first_and_unscored_last()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        env.Photo("early.png", Day1);
        env.Photo("middle.png", Day1.AddMinutes(1));
        env.Photo("late.png", Day1.AddMinutes(2));
        // Scores go straight into the project store before the window exists, so the scan has to
        // load them; middle.png stays unscored.
        var store = ProjectStore.Load(env.Project);
        store.Meta("early.png").Score = 40;
        store.Meta("late.png").Score = 90;
        store.Save();
        var window = new MainWindow();
        window.Show();
        var gallery = ((MainWindowViewModel)window.DataContext!).Gallery;
        await TestEnv.ScanAsync(gallery);
        window.UpdateLayout();
        var combo = window.GetVisualDescendants().OfType<ComboBox>().Single(c => c.Classes.Contains("sort-combo"));

        // Index 0 is the time sort, which is already selected when the window opens.
        Assert.Equal(0, combo.SelectedIndex); // 时间 shows from the start
        Assert.Equal(new[] { "early.png", "middle.png", "late.png" }, gallery.CurrentFiles.Select(f => f.FileName));
        combo.SelectedIndex = 1;
        // Index 1 sorts by score: 90, then 40, then the unscored middle.png last.
        Assert.Equal(new[] { "late.png", "early.png", "middle.png" }, gallery.CurrentFiles.Select(f => f.FileName));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Select_all_takes_the_current_date_only_and_invert_then_clears_it()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        env.Photo("a.png", Day1);
        env.Photo("b.png", Day2);
        env.Photo("c.png", Day2);
        var gallery = (await env.MainAsync()).Gallery;

        gallery.EnterMultiSelectCommand.Execute(null);
        // Select all takes only the current group, the newest day with b and c, so the count is 2
        // and a.png is left out.
        gallery.SelectAllCommand.Execute(null);
        Assert.Equal(2, gallery.SelectedCount);
        Assert.True(gallery.HasSelection);
        // Inverting within the same group turns both off, leaving 0.
        gallery.InvertSelectionCommand.Execute(null);
        Assert.Equal(0, gallery.SelectedCount);

        // A tile toggles only in multi-select mode; leaving the mode clears the selection.
        var tile = gallery.CurrentFiles[0];
        gallery.ToggleSelection(tile);
        Assert.Equal(1, gallery.SelectedCount);
        gallery.ExitMultiSelectCommand.Execute(null);
        // Leaving multi-select cleared the one selected tile, and this toggle is ignored outside
        // the mode, so the count stays 0.
        gallery.ToggleSelection(tile);
        Assert.Equal(0, gallery.SelectedCount);
    }

    [AvaloniaFact]
    public async Task Dropping_on_the_window_shows_the_count_and_imports_the_photos()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        env.Photo("a.png", Day1);
        var window = new MainWindow();
        window.Show();
        var main = (MainWindowViewModel)window.DataContext!;
        await TestEnv.ScanAsync(main.Gallery);
        // The dropped photo comes from a folder outside the project but has the same name as one
        // inside it.
        var outside = Directory.CreateTempSubdirectory().FullName;
        File.Copy(Path.Combine(env.Project, "a.png"), Path.Combine(outside, "a.png"));
        File.WriteAllText(Path.Combine(outside, "readme.txt"), "x");
        var data = new DataObject();
        // Two items are dropped and one is not a photo. The overlay counts both, but only one is
        // imported.
        data.Set(DataFormats.Files, new IStorageItem[] { LocalFile(Path.Combine(outside, "a.png")), LocalFile(Path.Combine(outside, "readme.txt")) });
        var point = new Point(600, 400);
        // Renders until the window can be hit at the drop point, so the drag events reach a
        // control.
        MainWindowTests.RenderUntilHit(window, point);

        window.DragDrop(point, RawDragEventType.DragEnter, data, DragDropEffects.Copy);
        Assert.True(window.FindControl<Border>("DragDropOverlay")!.IsVisible);
        Assert.Equal("2 个文件", window.FindControl<TextBlock>("DragDropFileCount")!.Text);
        window.DragDrop(point, RawDragEventType.Drop, data, DragDropEffects.Copy);
        // The import finishes asynchronously; the loop polls for the status message for up to 200
        // × 10 ms = 2 s.
        for (var i = 0; i < 200 && main.StatusMessage == null; i++)
            await Task.Delay(10);

        Assert.False(window.FindControl<Border>("DragDropOverlay")!.IsVisible);
        Assert.Equal("已导入 1 张照片", main.StatusMessage);
        // The name clash is settled by saving the copy as "a (1).png" next to the original.
        Assert.True(File.Exists(Path.Combine(env.Project, "a (1).png")));
        Assert.Equal(2, main.Gallery.AllFiles.Count);
        window.Close();
    }

    /// <summary>A dropped file as the platform hands it over (the platform's own file item, which user code may not implement).</summary>
    private static IStorageItem LocalFile(string path) => (IStorageItem)Activator.CreateInstance(
        typeof(IStorageItem).Assembly.GetType("Avalonia.Platform.Storage.FileIO.BclStorageFile")!, new FileInfo(path))!;

    [AvaloniaFact]
    public async Task Settings_survive_a_restart_and_without_a_project_refresh_is_off()
    {
        // Starts with no project folder configured.
        await using var env = await TestEnv.StartAsync(cloud: false, withProject: false);
        var first = new MainWindowViewModel();
        // With no project, refresh cannot run.
        Assert.False(first.Gallery.RefreshCommand.CanExecute(null));
        Assert.Equal("未设置项目文件夹", first.Gallery.SummaryText);

        env.Photo("a.png", Day1);
        first.Settings.ProjectPath = env.Project;
        first.Settings.CloudServerAddress = "http://127.0.0.1:6000";
        // Saving the settings applies the new folder to the gallery, which the scan below then
        // reads.
        first.Settings.SaveCommand.Execute(null);
        await TestEnv.ScanAsync(first.Gallery);
        Assert.Single(first.Gallery.AllFiles);

        // A new main view model must read back both saved values and hand the folder to its
        // gallery.
        var second = new MainWindowViewModel();
        Assert.Equal(env.Project, second.Settings.ProjectPath);
        Assert.Equal("http://127.0.0.1:6000", second.Settings.CloudServerAddress);
        Assert.Equal(env.Project, second.Gallery.ProjectPath);

        // A blank folder saved: back to no project, the photos gone from the gallery.
        await TestEnv.ScanAsync(second.Gallery);
        // A path of only whitespace counts as blank.
        second.Settings.ProjectPath = " ";
        second.Settings.SaveCommand.Execute(null);
        Assert.Empty(second.Gallery.AllFiles);
        Assert.Empty(second.Gallery.CurrentFiles);
        Assert.Equal("未设置项目文件夹", second.Gallery.SummaryText);
        Assert.False(second.Gallery.RefreshCommand.CanExecute(null));
    }
}
