/*
 * Runs a LAN upload server that saves received files into the current project folder and tracks
 * each upload as a row. LanUploadServer raises its events off the UI thread, so each handler posts
 * to the dispatcher. A start event inserts a row at the top, and a completion event fills in the
 * size and marks the row done. The view model also lists this machine's IPv4 addresses for clients
 * to connect to, and can copy one to the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using StartTooler.Services;

namespace StartTooler.ViewModels;

public partial class ReceivedFile : ObservableObject
{
    public string FileName { get; init; } = "";

    [ObservableProperty]
    private long _size;

    [ObservableProperty]
    private bool _isCompleted;
}

public partial class UploadServerViewModel : ObservableObject
{
    /// <summary>
    /// Called each time it is needed, so the server always saves into the project folder current at
    /// start.
    /// </summary>
    private readonly Func<string?> _projectPath;
    private LanUploadServer? _server;

    public UploadServerViewModel(Func<string?> projectPath) => _projectPath = projectPath;

    public IReadOnlyList<int> Presets { get; } = new[] { 8080, 8000, 8888, 9000 };

    [ObservableProperty]
    private int _port = 8080;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ServerActionText))]
    private bool _isRunning;

    public string ServerActionText => IsRunning ? "停止服务" : "启动服务";

    /// <summary>Stopping is always possible; starting needs a project folder to save into.</summary>
    public bool CanToggleServer => IsRunning || !string.IsNullOrEmpty(_projectPath());

    [ObservableProperty]
    private string? _message;

    /// <summary>This machine's IPv4 addresses.</summary>
    public IReadOnlyList<string> IpAddresses { get; } = NetworkInterface.GetAllNetworkInterfaces()
        .Where(n => n.OperationalStatus == OperationalStatus.Up)
        .SelectMany(n => n.GetIPProperties().UnicastAddresses)
        .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address))
        .Select(a => a.Address.ToString())
        .ToList();

    public ObservableCollection<ReceivedFile> ReceivedFiles { get; } = new();

    /// <summary>Re-read by the toolbar when the page is shown, as the project folder may have changed.</summary>
    public void RefreshCanToggle() => OnPropertyChanged(nameof(CanToggleServer));

    [RelayCommand]
    private void SelectPreset(int port) => Port = port;

    [RelayCommand]
    private void ToggleServer()
    {
        if (IsRunning)
        {
            // _server is set together with IsRunning, so it is present whenever IsRunning is true.
            _server!.Stop();
            _server = null;
            IsRunning = false;
            Message = "服务已停止";
            return;
        }
        var folder = _projectPath();
        if (string.IsNullOrEmpty(folder))
            return;
        var server = new LanUploadServer(Port, folder);
        server.FileStarted += name => Dispatcher.UIThread.Post(() => ReceivedFiles.Insert(0, new ReceivedFile { FileName = name }));
        server.FileCompleted += (name, size) => Dispatcher.UIThread.Post(() =>
        {
            // Rows are inserted at index 0, so the first unfinished row with this name is the
            // newest upload of that name.
            var item = ReceivedFiles.First(f => f.FileName == name && !f.IsCompleted);
            item.Size = size;
            item.IsCompleted = true;
        });
        try
        {
            server.Start();
        }
        catch (HttpListenerException e)
        {
            // Leaves _server null and IsRunning false. Only HttpListenerException is caught here.
            Message = $"无法打开端口 {Port}：{e.Message}";
            return;
        }
        // The server is kept only after Start succeeds.
        _server = server;
        IsRunning = true;
        Message = $"服务已启动，端口 {Port}";
    }

    [RelayCommand]
    private async Task CopyIp(string ip)
    {
        var window = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        // With no main window or no clipboard, the copy is skipped.
        if (window?.Clipboard != null)
            await window.Clipboard.SetTextAsync(ip);
        Message = "已复制 " + ip;
    }
}
