using Avalonia.Headless.XUnit;
using StartTooler.Services;
using StartTooler.ViewModels;

namespace StartTooler.Tests;

public class GalleryTests
{
    private static readonly DateTime Day1 = new(2026, 12, 1, 22, 0, 0);
    private static readonly DateTime Day2 = new(2026, 12, 5, 21, 0, 0);

    [AvaloniaFact]
    public async Task Refresh_finds_every_photo_by_date_and_skips_the_data_folder()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        env.Photo("a.png", Day1);
        env.Photo("b.png", Day1.AddMinutes(5));
        env.Photo("night2/c.png", Day2);
        env.Photo(".starttooler/trash/old.png", Day2);
        File.WriteAllText(Path.Combine(env.Project, "notes.txt"), "not a photo");

        var gallery = (await env.MainAsync()).Gallery;

        Assert.Equal(3, gallery.AllFiles.Count);
        Assert.Equal(new[] { "2026-12-05", "2026-12-01" }, gallery.Dates.Select(d => d.Label));
        Assert.Equal(new[] { "c.png" }, gallery.CurrentFiles.Select(f => f.FileName));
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
        var store = ProjectStore.Load(env.Project);
        store.Meta("early.png").Score = 40;
        store.Meta("late.png").Score = 90;
        store.Save();
        var gallery = (await env.MainAsync()).Gallery;

        Assert.Equal(new[] { "early.png", "middle.png", "late.png" }, gallery.CurrentFiles.Select(f => f.FileName));
        gallery.SortIndex = 1;
        Assert.Equal(new[] { "late.png", "early.png", "middle.png" }, gallery.CurrentFiles.Select(f => f.FileName));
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
        gallery.SelectAllCommand.Execute(null);
        Assert.Equal(2, gallery.SelectedCount);
        Assert.True(gallery.HasSelection);
        gallery.InvertSelectionCommand.Execute(null);
        Assert.Equal(0, gallery.SelectedCount);

        // A tile toggles only in multi-select mode; leaving the mode clears the selection.
        var tile = gallery.CurrentFiles[0];
        gallery.ToggleSelection(tile);
        Assert.Equal(1, gallery.SelectedCount);
        gallery.ExitMultiSelectCommand.Execute(null);
        gallery.ToggleSelection(tile);
        Assert.Equal(0, gallery.SelectedCount);
    }

    [AvaloniaFact]
    public async Task A_drop_copies_the_photos_into_the_project_and_shows_them()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        env.Photo("a.png", Day1);
        var gallery = (await env.MainAsync()).Gallery;
        var outside = Directory.CreateTempSubdirectory().FullName;
        var dropped = Path.Combine(outside, "a.png");
        File.Copy(Path.Combine(env.Project, "a.png"), dropped);
        File.WriteAllText(Path.Combine(outside, "readme.txt"), "x");

        var count = await gallery.ImportAsync(new[] { dropped, Path.Combine(outside, "readme.txt") });

        Assert.Equal(1, count);
        Assert.True(File.Exists(Path.Combine(env.Project, "a (1).png")));
        Assert.Equal(2, gallery.AllFiles.Count);
    }

    [AvaloniaFact]
    public async Task Settings_survive_a_restart_and_without_a_project_refresh_is_off()
    {
        await using var env = await TestEnv.StartAsync(cloud: false, withProject: false);
        var first = new MainWindowViewModel();
        Assert.False(first.Gallery.RefreshCommand.CanExecute(null));
        Assert.Equal("未设置项目文件夹", first.Gallery.SummaryText);

        env.Photo("a.png", Day1);
        first.Settings.ProjectPath = env.Project;
        first.Settings.CloudServerAddress = "http://127.0.0.1:6000";
        first.Settings.SaveCommand.Execute(null);
        await TestEnv.ScanAsync(first.Gallery);
        Assert.Single(first.Gallery.AllFiles);

        var second = new MainWindowViewModel();
        Assert.Equal(env.Project, second.Settings.ProjectPath);
        Assert.Equal("http://127.0.0.1:6000", second.Settings.CloudServerAddress);
        Assert.Equal(env.Project, second.Gallery.ProjectPath);
    }
}
