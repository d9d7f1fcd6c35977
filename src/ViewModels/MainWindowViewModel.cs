/*
 * Builds the main window's object graph and page navigation. Settings are loaded once, and a cloud
 * client reads the server address from them on each use. The gallery, settings, upload server and
 * trash pages share that client and the gallery's project path. CurrentPage holds one of these
 * page objects, and the Is...Active flags compare against it. A five-second timer refreshes the
 * network flag and the free disk space, and upload server changes are relayed to the status bar
 * text and brush.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using StartTooler.Services;

namespace StartTooler.ViewModels;

public partial class MainWindowViewModel : ObservableObject
{
    private readonly CloudClient _cloud;

    public MainWindowViewModel()
    {
        var settings = AppSettings.Load();
        // The address is read through a lambda on the shared settings object, so an address saved
        // in settings takes effect without rebuilding the client.
        _cloud = new CloudClient(() => settings.CloudServerAddress);
        Gallery = new GalleryViewModel(settings, _cloud);
        Settings = new SettingsViewModel(settings, Gallery);
        // The project path is likewise read on each use, so the upload server follows changes to
        // the gallery's folder.
        UploadServer = new UploadServerViewModel(() => Gallery.ProjectPath);
        Trash = new TrashViewModel(Gallery, _cloud);
        _currentPage = Gallery;
        UploadServer.PropertyChanged += OnUploadServerChanged;

        // The network dot and the free space follow the cloud and the disk every few seconds.
        var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
        // DispatcherTimer ticks on the UI thread, so the handler can set the observable properties
        // directly.
        timer.Tick += async (_, _) => await UpdateStatusAsync();
        timer.Start();
        // Runs a first update at once, so the status bar is filled before the first tick; the task
        // is not awaited.
        _ = UpdateStatusAsync();
        // Scans at start only when a project folder is already configured.
        if (!string.IsNullOrEmpty(Gallery.ProjectPath))
            Gallery.RefreshCommand.Execute(null);
    }

    public string Title => "星助 StartTooler";

    public GalleryViewModel Gallery { get; }

    public SettingsViewModel Settings { get; }

    public UploadServerViewModel UploadServer { get; }

    public TrashViewModel Trash { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMediaActive), nameof(IsUploadServerActive), nameof(IsTrashActive), nameof(IsSettingsActive))]
    private object _currentPage;

    public bool IsMediaActive => CurrentPage == Gallery;

    public bool IsUploadServerActive => CurrentPage == UploadServer;

    public bool IsTrashActive => CurrentPage == Trash;

    public bool IsSettingsActive => CurrentPage == Settings;

    [ObservableProperty]
    private string? _statusMessage;

    public ObservableCollection<NotificationItem> NotificationHistory => NotificationService.Current.History;

    [ObservableProperty]
    private bool _isNetworkAvailable;

    [ObservableProperty]
    private string _diskSpaceText = "";

    public IBrush ServiceStatusBrush => UploadServer.IsRunning ? Brushes.MediumSeaGreen : Brushes.Gray;

    public string ServiceStatusText => UploadServer.IsRunning ? $"上传服务运行中 :{UploadServer.Port}" : "上传服务未启动";

    [RelayCommand]
    private void NavigateToMedia() => CurrentPage = Gallery;

    [RelayCommand]
    private void NavigateToUploadServer()
    {
        CurrentPage = UploadServer;
        UploadServer.RefreshCanToggle();
    }

    [RelayCommand]
    private void NavigateToTrash()
    {
        CurrentPage = Trash;
        // The trash is reloaded each time its page opens; the load is not awaited, so navigation
        // returns at once.
        _ = Trash.LoadAsync();
    }

    [RelayCommand]
    private void NavigateToSettings() => CurrentPage = Settings;

    public async Task UpdateStatusAsync()
    {
        IsNetworkAvailable = await _cloud.PingAsync();
        DiskSpaceText = FreeSpaceText(Gallery.ProjectPath);
    }

    private static string FreeSpaceText(string? path)
    {
        // Shows an empty text when no project is set or its folder no longer exists.
        if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            return "";
        // Example: 5,368,709,120 free bytes shows as 5.0 GB.
        var free = new DriveInfo(Path.GetFullPath(path)).AvailableFreeSpace;
        return $"可用 {free / 1024d / 1024 / 1024:0.0} GB";
    }

    private void OnUploadServerChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only these two properties feed the status brush and text, so other changes are ignored.
        if (e.PropertyName is nameof(UploadServerViewModel.IsRunning) or nameof(UploadServerViewModel.Port))
        {
            OnPropertyChanged(nameof(ServiceStatusBrush));
            OnPropertyChanged(nameof(ServiceStatusText));
        }
    }
}
