/*
 * Sets up one isolated world per test: a temporary root holding the project and cloud folders,
 * settings saved under a config folder redirected through XDG_CONFIG_HOME, and optionally the
 * cloud stub on a loopback port chosen up front. StartAsync must run first, so the settings are
 * saved before MainAsync builds the view model. Photo writes test images with controlled content
 * and timestamps, and ScanAsync and Select drive the gallery the way a user would. Because the
 * environment variable and NotificationService.Current are process-wide, the assembly disables
 * test parallelization and DisposeAsync clears the shared notifications.
 */
using System.Net;
using System.Net.Sockets;
using Avalonia;
using Avalonia.Headless;
using CloudStub;
using Microsoft.AspNetCore.Builder;
using SkiaSharp;
using StartTooler;
using StartTooler.Services;
using StartTooler.ViewModels;

[assembly: AvaloniaTestApplication(typeof(StartTooler.Tests.TestEnv))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StartTooler.Tests;

/// <summary>
/// One test's world: a temporary project folder and config folder, the cloud stand-in on a free
/// loopback port, and the program's own MainWindowViewModel over them.
/// </summary>
public sealed class TestEnv : IAsyncDisposable
{
    // Skia draws, so a photo decodes to its own size (headless drawing makes every bitmap 1×1).
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    /// <summary>
    /// Each instance creates its own temporary directory, so the project, cloud and config paths of
    /// different tests never collide.
    /// </summary>
    public string Root { get; } = Directory.CreateTempSubdirectory("st-test").FullName;
    public string Project => Path.Combine(Root, "project");
    public string CloudData => Path.Combine(Root, "cloud");
    /// <summary>
    /// The port is fixed at construction, before the stub starts, so the address written into the
    /// settings matches where the stub will listen.
    /// </summary>
    public int CloudPort { get; } = FreePort();
    public WebApplication? Cloud { get; private set; }

    public static async Task<TestEnv> StartAsync(bool cloud = true, bool withProject = true)
    {
        var env = new TestEnv();
        Directory.CreateDirectory(env.Project);
        // This has to come before Save so that the settings land under this test's root rather
        // than the real user config.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(env.Root, "config"));
        // When withProject is false, a null ProjectPath is saved, so a test can start with no
        // project chosen.
        new AppSettings { ProjectPath = withProject ? env.Project : null, CloudServerAddress = $"http://127.0.0.1:{env.CloudPort}" }.Save();
        if (cloud)
        {
            env.Cloud = CloudStubServer.Create(env.CloudPort, env.CloudData);
            await env.Cloud.StartAsync();
        }
        return env;
    }

    public static int FreePort()
    {
        // Port 0 lets the OS pick a free port; the listener stops at once, so the port is only
        // likely to be free, not reserved.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Writes a PNG of noise (sharp) or a flat gradient, dated at the given day.</summary>
    public string Photo(string name, DateTime date, bool sharp = true, int seed = 1, int width = 64, int height = 48)
    {
        // A fixed seed makes the noise reproducible, and a different seed gives same-sized images
        // different content.
        var random = new Random(seed);
        using var bitmap = new SKBitmap(width, height);
        // The flat image takes its colour from x*2 and y*2; at the default 64×48 the largest
        // values are 126 and 94, so the byte casts never wrap.
        for (var y = 0; y < height; y++)
            for (var x = 0; x < width; x++)
                bitmap.SetPixel(x, y, sharp ? new SKColor((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256))
                                            : new SKColor((byte)(x * 2), (byte)(y * 2), 60));
        var path = Path.Combine(Project, name);
        // Nested names such as "sub/a.png" need their folder to exist first.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        using (var file = File.Create(path))
            bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
        // The timestamp is set after the stream is closed, so the write itself cannot overwrite
        // it.
        File.SetLastWriteTime(path, date);
        return path;
    }

    /// <summary>The program's main view model after its first scan of the project folder.</summary>
    public async Task<MainWindowViewModel> MainAsync()
    {
        var main = new MainWindowViewModel();
        await ScanAsync(main.Gallery);
        return main;
    }

    public static async Task ScanAsync(GalleryViewModel gallery)
    {
        // Waits out any scan in progress, then refreshes once more if the command allows, so files
        // written before this call are picked up.
        while (gallery.IsScanning)
            await Task.Delay(10);
        if (gallery.RefreshCommand.CanExecute(null))
            await gallery.RefreshCommand.ExecuteAsync(null);
    }

    public static void Select(GalleryViewModel gallery, params string[] names)
    {
        // Matching is by file name only, so every file sharing a name is selected; ToggleSelection
        // flips the state, so a file that is already selected would become unselected.
        gallery.EnterMultiSelectCommand.Execute(null);
        foreach (var file in gallery.AllFiles.Where(f => names.Contains(f.FileName)))
            gallery.ToggleSelection(file);
    }

    public string CloudFile(string name) => Path.Combine(CloudData, "files", name);

    public async ValueTask DisposeAsync()
    {
        if (Cloud != null)
            await Cloud.DisposeAsync();
        // NotificationService.Current is static and outlives the test, so its items are cleared
        // here.
        NotificationService.Current.Items.Clear();
    }
}
