/*
 * Covers cloud sync from the gallery: uploading the selection, freeing local space, downloading
 * back, cancelling mid-batch, and running with no server. The environment supplies a project
 * folder and, unless started with cloud false, a cloud store whose files the tests read directly
 * to compare bytes. Sync status is checked right after each command and again after a rescan, so
 * it has to survive a scan rather than live only on the in-memory item.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using StartTooler.Data;
using StartTooler.Services;
using StartTooler.ViewModels;
using StartTooler.Views;

namespace StartTooler.Tests;

public class CloudTests
{
    private static readonly DateTime Day = new(2026, 12, 1, 22, 0, 0);

    [AvaloniaFact]
    public async Task Upload_leaves_the_same_bytes_in_the_cloud_and_marks_the_file_synced()
    {
        await using var env = await TestEnv.StartAsync();
        var path = env.Photo("night/a.png", Day);
        var gallery = (await env.MainAsync()).Gallery;
        TestEnv.Select(gallery, "a.png");

        await gallery.UploadSelectedCommand.ExecuteAsync(null);

        // The cloud copy keeps the subfolder in its relative path and must match the local file
        // byte for byte.
        Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(env.CloudFile("night/a.png")));
        Assert.Equal(SyncStatus.Synced, gallery.AllFiles.Single().SyncStatus);
        Assert.False(gallery.IsUploading);
        // After a rescan the file must still report Synced.
        await TestEnv.ScanAsync(gallery);
        Assert.Equal(SyncStatus.Synced, gallery.AllFiles.Single().SyncStatus);
    }

    [AvaloniaFact]
    public async Task Free_local_space_removes_only_synced_copies_and_download_brings_them_back()
    {
        await using var env = await TestEnv.StartAsync();
        var synced = env.Photo("a.png", Day);
        var localOnly = env.Photo("b.png", Day, seed: 2);
        var bytes = File.ReadAllBytes(synced);
        var window = new MainWindow();
        window.Show();
        var gallery = ((MainWindowViewModel)window.DataContext!).Gallery;
        await TestEnv.ScanAsync(gallery);
        TestEnv.Select(gallery, "a.png");
        await gallery.UploadSelectedCommand.ExecuteAsync(null);
        // b.png was never uploaded, so freeing space must leave it on disk while a.png is deleted.
        TestEnv.Select(gallery, "b.png");

        gallery.FreeLocalSpaceCommand.Execute(null);

        Assert.False(File.Exists(synced));
        Assert.True(File.Exists(localOnly));
        await TestEnv.ScanAsync(gallery);
        var cloudOnly = gallery.AllFiles.Single(f => f.FileName == "a.png");
        // The scan still lists the deleted file, now as present only in the cloud.
        Assert.Equal(SyncStatus.RemoteOnly, cloudOnly.SyncStatus);

        TestEnv.Select(gallery, "a.png");
        await gallery.DownloadSelectedCommand.ExecuteAsync(null);

        Assert.Equal(bytes, File.ReadAllBytes(synced));
        Assert.Equal(SyncStatus.Synced, cloudOnly.SyncStatus);
        window.UpdateLayout();
        // After the download, the gallery tile bound to this item must show an image again.
        Assert.NotNull(window.GetVisualDescendants().OfType<Image>().First(i => i.DataContext == cloudOnly).Source);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Cancel_stops_an_upload_after_the_file_in_flight()
    {
        await using var env = await TestEnv.StartAsync();
        for (var i = 0; i < 4; i++)
            env.Photo($"f{i}.png", Day.AddMinutes(i), seed: i);
        var gallery = (await env.MainAsync()).Gallery;
        gallery.EnterMultiSelectCommand.Execute(null);
        gallery.SelectAllCommand.Execute(null);
        // Cancel runs on the first change to the first file, so exactly one upload should
        // complete.
        gallery.AllFiles[0].PropertyChanged += (_, _) => gallery.CancelUploadCommand.Execute(null);

        await gallery.UploadSelectedCommand.ExecuteAsync(null);

        Assert.Single(gallery.AllFiles, f => f.SyncStatus == SyncStatus.Synced);
        // Exactly one object in the cloud's files folder confirms that no later file was sent.
        Assert.Single(Directory.GetFiles(Path.Combine(env.CloudData, "files")));
        // The first history entry must be the cancel notice, whose title reads "upload cancelled".
        Assert.Equal("上传已取消", NotificationService.Current.History[0].Title);
    }

    [AvaloniaFact]
    public async Task With_the_server_down_upload_reports_an_error_and_the_network_is_offline()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        env.Photo("a.png", Day);
        var main = await env.MainAsync();
        TestEnv.Select(main.Gallery, "a.png");

        await main.Gallery.UploadSelectedCommand.ExecuteAsync(null);
        // The status refresh is what sets the network flag and the disk text. With no server the
        // network reads offline, while the free-space text (starting with "可用", available) is
        // still filled in.
        await main.UpdateStatusAsync();

        Assert.Equal(NotificationType.Error, NotificationService.Current.History[0].Type);
        // A failed upload leaves the file LocalOnly.
        Assert.Equal(SyncStatus.LocalOnly, main.Gallery.AllFiles.Single().SyncStatus);
        Assert.False(main.IsNetworkAvailable);
        Assert.StartsWith("可用", main.DiskSpaceText);
    }
}
