/*
 * Lists the trash in two groups and restores or purges its files. CloudFiles holds what
 * CloudClient.ListTrashAsync reports, each paired with the project's local trashed copy of the
 * same relative path where one exists. LocalFiles holds the project's trash entries that no cloud
 * item matches. LoadAsync must fill both collections first. Every command then acts on those same
 * MediaFile objects, and RunAsync decides per file whether to call the cloud by checking whether
 * the file is in CloudFiles. Selection lives on each file's IsSelected flag, and Changed recounts
 * it and raises notifications for the computed count properties, which cannot notify by
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using StartTooler.Data;
using StartTooler.Services;

namespace StartTooler.ViewModels;

public partial class TrashViewModel : ObservableObject
{
    /// <summary>
    /// Supplies the project path, which is read anew on every load and run so a changed project is
    /// picked up, and the refresh command run after a restore.
    /// </summary>
    private readonly GalleryViewModel _gallery;
    private readonly CloudClient _cloud;

    public TrashViewModel(GalleryViewModel gallery, CloudClient cloud)
    {
        _gallery = gallery;
        _cloud = cloud;
    }

    /// <summary>The cloud trash; FilePath is the trashed local copy where there is one.</summary>
    public ObservableCollection<MediaFile> CloudFiles { get; } = new();

    /// <summary>Trashed files the cloud does not hold.</summary>
    public ObservableCollection<MediaFile> LocalFiles { get; } = new();

    public int TotalCount => CloudFiles.Count + LocalFiles.Count;

    /// <summary>
    /// Stays false while a load is running, even though both lists are empty then.
    /// </summary>
    public bool IsEmpty => TotalCount == 0 && !IsLoading;

    public bool HasCloudFiles => CloudFiles.Count > 0;

    public bool HasLocalFiles => LocalFiles.Count > 0;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsEmpty))]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isMultiSelectMode;

    [ObservableProperty]
    private int _selectedCount;

    [ObservableProperty]
    private string? _statusMessage;

    [ObservableProperty]
    private string? _statusActionText;

    [ObservableProperty]
    private IRelayCommand? _statusActionCommand;

    private IEnumerable<MediaFile> All => CloudFiles.Concat(LocalFiles);

    public async Task LoadAsync()
    {
        // The path is taken before the await, so a load lists the project that was current when it
        // started.
        var root = _gallery.ProjectPath;
        IsLoading = true;
        List<CloudTrashFile> cloud;
        try
        {
            cloud = await _cloud.ListTrashAsync();
            SetStatus(null);
        }
        catch (Exception e)
        {
            cloud = new();
            // Until the cloud trash is read, any trashed file may still be held there: none is listed.
            root = null;
            // The retry action simply runs LoadAsync again, which clears the status on success.
            SetStatus("无法读取云端垃圾筒：" + e.Message, "重试", new AsyncRelayCommand(LoadAsync));
        }
        // Filled only after the await, so two loads in a row do not add the files twice.
        var store = string.IsNullOrEmpty(root) ? null : ProjectStore.Load(root);
        var local = store?.Trash ?? new List<TrashEntry>();
        CloudFiles.Clear();
        LocalFiles.Clear();
        foreach (var item in cloud)
        {
            // Pairs the cloud item with the local trash entry of the same relative path, taking
            // the first if several match. That entry's stored name turns into FilePath.
            var copy = local.FirstOrDefault(t => t.RelativePath == item.Name);
            CloudFiles.Add(ToFile(store, item.Name, copy?.StoredName, item.Size, item.DeletedAt));
        }
        // Keeps only the entries that no cloud name matches, so a file appears in one list only.
        // Example: cloud {a.jpg} and local {a.jpg, b.jpg} give CloudFiles a.jpg with its local
        // copy, and LocalFiles b.jpg.
        foreach (var entry in local.Where(t => cloud.All(c => c.Name != t.RelativePath)))
            LocalFiles.Add(ToFile(store, entry.RelativePath, entry.StoredName, entry.Size, entry.DeletedAt));
        IsLoading = false;
        Changed();
    }

    /// <summary>
    /// FilePath is set only when both a store and a stored name exist. SyncStatus depends only on
    /// whether a stored name exists, not on which list the file goes to.
    /// </summary>
    private static MediaFile ToFile(ProjectStore? store, string name, string? storedName, long size, long deletedAt) => new()
    {
        RelativePath = name,
        FilePath = store != null && storedName != null ? Path.Combine(store.TrashFolder, storedName) : null,
        Size = size,
        DeletedAt = deletedAt,
        SyncStatus = storedName == null ? SyncStatus.RemoteOnly : SyncStatus.LocalOnly,
    };

    /// <summary>
    /// Must run after any change to the lists or to a selection, since TotalCount, IsEmpty and the
    /// Has flags are plain computed getters.
    /// </summary>
    private void Changed()
    {
        SelectedCount = All.Count(f => f.IsSelected);
        OnPropertyChanged(nameof(TotalCount));
        OnPropertyChanged(nameof(IsEmpty));
        OnPropertyChanged(nameof(HasCloudFiles));
        OnPropertyChanged(nameof(HasLocalFiles));
    }

    /// <summary>
    /// Omitted arguments clear the action text and command, so a success message never keeps an old
    /// retry button.
    /// </summary>
    private void SetStatus(string? message, string? actionText = null, IRelayCommand? action = null)
    {
        StatusMessage = message;
        StatusActionText = actionText;
        StatusActionCommand = action;
    }

    /// <summary>The item's own check box: selects it and enters multi-select mode.</summary>
    [RelayCommand]
    private void ToggleSelect(MediaFile file)
    {
        // Enters multi-select mode even when the click clears the check.
        file.IsSelected = !file.IsSelected;
        IsMultiSelectMode = true;
        Changed();
    }

    [RelayCommand]
    private void SelectAll()
    {
        foreach (var file in All)
            file.IsSelected = true;
        Changed();
    }

    [RelayCommand]
    private void DeselectAll()
    {
        foreach (var file in All)
            file.IsSelected = false;
        Changed();
    }

    [RelayCommand]
    private void ExitMultiSelect()
    {
        // Clears every selection before leaving the mode, so no hidden selection stays behind.
        DeselectAll();
        IsMultiSelectMode = false;
    }

    [RelayCommand]
    private Task Restore(MediaFile file) => RunAsync(new[] { file }, true);

    [RelayCommand]
    private Task Purge(MediaFile file) => RunAsync(new[] { file }, false);

    /// <summary>
    /// The selection is copied with ToList because RunAsync removes files from the collections
    /// while it walks the list.
    /// </summary>
    [RelayCommand]
    private Task RestoreSelected() => RunAsync(All.Where(f => f.IsSelected).ToList(), true);

    [RelayCommand]
    private Task PurgeSelected() => RunAsync(All.Where(f => f.IsSelected).ToList(), false);

    [RelayCommand]
    private Task EmptyTrash() => RunAsync(All.ToList(), false);

    /// <summary>
    /// Restores the files to where they stood (local copy and cloud copy), or purges them from
    /// both for good. Those that fail stay, and the status message offers to retry them.
    /// </summary>
    private async Task RunAsync(IReadOnlyList<MediaFile> files, bool restore)
    {
        // The store is loaded once, edited for every file, and saved once after the loop, even
        // when some files failed.
        var root = _gallery.ProjectPath;
        var store = root != null ? ProjectStore.Load(root) : null;
        var failed = new List<MediaFile>();
        string? error = null;
        foreach (var file in files)
        {
            try
            {
                // The cloud call runs first. If it throws, the local copy and the trash entry are
                // left as they were and the file stays listed.
                var inCloud = CloudFiles.Contains(file);
                if (inCloud)
                    await (restore ? _cloud.RestoreAsync(file.RelativePath) : _cloud.PurgeAsync(file.RelativePath));
                if (file.FilePath != null && store != null)
                {
                    if (restore)
                    {
                        // Parent folders are recreated because the file's original folder may no
                        // longer exist. The move target goes through GalleryViewModel.FreeName.
                        var target = ProjectStore.ToFull(store.ProjectPath, file.RelativePath);
                        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                        File.Move(file.FilePath, GalleryViewModel.FreeName(target));
                    }
                    else
                        File.Delete(file.FilePath);
                    // Removes every entry with this path, so duplicate entries go as well.
                    store.Trash.RemoveAll(t => t.RelativePath == file.RelativePath);
                }
                // Only one of the two lists holds the file, so removing it from the other does
                // nothing.
                CloudFiles.Remove(file);
                LocalFiles.Remove(file);
            }
            catch (Exception e)
            {
                // Only the last error message is kept. The retry command runs again on just the
                // failed files, with the same restore flag.
                error = e.Message;
                failed.Add(file);
            }
        }
        store?.Save();
        Changed();
        var verb = restore ? "恢复" : "清理";
        if (failed.Count > 0)
            SetStatus($"{failed.Count} 个文件{verb}失败：{error}", "重试", new AsyncRelayCommand(() => RunAsync(failed, restore)));
        else
            SetStatus($"已{verb} {files.Count} 个文件");
        // Refreshes the gallery only when at least one restore succeeded. For example, 3 files
        // with 3 failures cause no refresh.
        if (restore && files.Count > failed.Count && _gallery.RefreshCommand.CanExecute(null))
            await _gallery.RefreshCommand.ExecuteAsync(null);
    }
}
