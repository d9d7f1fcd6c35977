/*
 * Drives the main view model end to end against the cloud stub: photos are deleted from the
 * gallery, then listed, restored and purged on the trash page. A deleted file that the cloud also
 * holds is listed in CloudFiles, and a file that was only local is listed in LocalFiles. The final
 * test points the settings at a port with nothing listening, so the cloud trash cannot be read,
 * and then restores the address and retries.
 */
using Avalonia.Headless.XUnit;
using CommunityToolkit.Mvvm.Input;
using StartTooler.Services;

namespace StartTooler.Tests;

public class TrashTests
{
    /// <summary>
    /// Every photo gets this one fixed timestamp, so dates never vary between runs.
    /// </summary>
    private static readonly DateTime Day = new(2026, 12, 1, 22, 0, 0);

    /// <summary>a.png uploaded, b.png local only, then both deleted; the trash page loaded.</summary>
    private static async Task<(TestEnv, ViewModels.MainWindowViewModel)> DeleteTwoAsync()
    {
        // a.png is uploaded before deletion so the cloud holds it, while b.png never leaves the
        // machine; this gives exactly one entry in each trash list.
        var env = await TestEnv.StartAsync();
        env.Photo("sub/a.png", Day);
        env.Photo("b.png", Day, seed: 2);
        var main = await env.MainAsync();
        TestEnv.Select(main.Gallery, "a.png");
        await main.Gallery.UploadSelectedCommand.ExecuteAsync(null);
        TestEnv.Select(main.Gallery, "b.png");
        await main.Gallery.DeleteSelectedCommand.ExecuteAsync(null);
        main.NavigateToTrashCommand.Execute(null);
        while (main.Trash.IsLoading) // the load the page itself starts
            await Task.Delay(10);
        return (env, main);
    }

    [AvaloniaFact]
    public async Task Deleted_files_split_by_whether_the_cloud_holds_them()
    {
        var (env, main) = await DeleteTwoAsync();
        // Taking ownership after the deconstruction makes sure the environment is still disposed
        // at the end of the test.
        await using var _ = env;
        Assert.Empty(main.Gallery.AllFiles);
        Assert.False(File.Exists(Path.Combine(env.Project, "sub", "a.png")));
        var cloud = Assert.Single(main.Trash.CloudFiles);
        var local = Assert.Single(main.Trash.LocalFiles);
        Assert.Equal("sub/a.png", cloud.RelativePath);
        Assert.True(File.Exists(cloud.FilePath));
        Assert.Equal("b.png", local.RelativePath);
        // The recorded size must match the trashed copy actually on disk.
        Assert.Equal(new FileInfo(local.FilePath!).Length, local.Size);
        Assert.True(local.DeletedAt > 0);
        Assert.Equal(2, main.Trash.TotalCount);
    }

    [AvaloniaFact]
    public async Task Same_named_photos_deleted_together_each_restore_into_their_own_folder()
    {
        await using var env = await TestEnv.StartAsync();
        // The zero-padded n01…n12 folders make a plain ordinal sort match the list order, which
        // the comparison below relies on.
        var names = Enumerable.Range(1, 12).Select(n => $"n{n:00}/IMG_0001.png").ToList();
        foreach (var name in names)
            env.Photo(name, Day);
        var main = await env.MainAsync();
        // Selecting by name picks all twelve same-named files at once.
        TestEnv.Select(main.Gallery, "IMG_0001.png");
        await main.Gallery.DeleteSelectedCommand.ExecuteAsync(null);
        // The trash page is never navigated to here, so its load is started explicitly.
        await main.Trash.LoadAsync();

        Assert.Equal(names, main.Trash.LocalFiles.Select(f => f.RelativePath).Order());
        main.Trash.SelectAllCommand.Execute(null);
        await main.Trash.RestoreSelectedCommand.ExecuteAsync(null);
        Assert.All(names, name => Assert.True(File.Exists(Path.Combine(env.Project, name))));
        Assert.True(main.Trash.IsEmpty);
    }

    [AvaloniaFact]
    public async Task Restore_returns_the_file_to_its_folder_and_to_the_cloud_list()
    {
        var (env, main) = await DeleteTwoAsync();
        await using var _ = env;

        await main.Trash.RestoreCommand.ExecuteAsync(main.Trash.CloudFiles[0]);

        Assert.True(File.Exists(Path.Combine(env.Project, "sub", "a.png")));
        // The restored file must exist again in the stub's files folder, not only in the project.
        Assert.True(File.Exists(env.CloudFile("sub/a.png")));
        Assert.Equal(Data.SyncStatus.Synced, Assert.Single(main.Gallery.AllFiles).SyncStatus);
        Assert.Empty(main.Trash.CloudFiles);
        // The status message carries the count of restored files.
        Assert.Equal("已恢复 1 个文件", main.Trash.StatusMessage);
    }

    [AvaloniaFact]
    public async Task Purge_removes_the_trashed_copy_and_the_cloud_trash_entry_and_empty_trash_the_rest()
    {
        var (env, main) = await DeleteTwoAsync();
        await using var _ = env;
        // The path is captured first, because the purged item leaves the list.
        var trashed = main.Trash.CloudFiles[0].FilePath!;

        await main.Trash.PurgeCommand.ExecuteAsync(main.Trash.CloudFiles[0]);

        Assert.False(File.Exists(trashed));
        // The stub's trash folder must be empty, which shows the purge also reached the cloud.
        Assert.Empty(Directory.GetFiles(Path.Combine(env.CloudData, "trash"), "*", SearchOption.AllDirectories));
        await main.Trash.EmptyTrashCommand.ExecuteAsync(null);
        Assert.True(main.Trash.IsEmpty);
        // The trash stored for the project must also be empty, and the reload below confirms that
        // nothing comes back.
        Assert.Empty(ProjectStore.Load(env.Project).Trash);
        await main.Trash.LoadAsync();
        Assert.True(main.Trash.IsEmpty);
    }

    [AvaloniaFact]
    public async Task While_the_cloud_trash_cannot_be_read_nothing_is_listed_and_a_good_load_clears_the_message()
    {
        var (env, main) = await DeleteTwoAsync();
        await using var _ = env;
        var address = main.Settings.CloudServerAddress;
        // A fresh free port has nothing listening on it, so every cloud call fails until the
        // address is restored.
        main.Settings.CloudServerAddress = $"http://127.0.0.1:{TestEnv.FreePort()}";
        main.Settings.SaveCommand.Execute(null);

        // Toggling a single item is enough to switch on multi-select mode.
        main.Trash.ToggleSelectCommand.Execute(main.Trash.CloudFiles[0]);
        Assert.True(main.Trash.IsMultiSelectMode);
        await main.Trash.RestoreSelectedCommand.ExecuteAsync(null);
        // The failed restore leaves the item listed, and the status now offers an action.
        Assert.Single(main.Trash.CloudFiles);
        Assert.Equal("重试", main.Trash.StatusActionText);

        // A new load: the cloud may still hold any trashed file, so none can be restored or purged.
        await main.Trash.LoadAsync();
        Assert.True(main.Trash.IsEmpty);
        Assert.StartsWith("无法读取云端垃圾筒", main.Trash.StatusMessage);

        main.Settings.CloudServerAddress = address;
        main.Settings.SaveCommand.Execute(null);
        // The cast exposes an awaitable ExecuteAsync, so the retried load finishes before the
        // assertions run.
        await ((IAsyncRelayCommand)main.Trash.StatusActionCommand!).ExecuteAsync(null);
        Assert.Null(main.Trash.StatusMessage);
        Assert.Null(main.Trash.StatusActionCommand);
        Assert.Equal((1, 1), (main.Trash.CloudFiles.Count, main.Trash.LocalFiles.Count));
    }
}
