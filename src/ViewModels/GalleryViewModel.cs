/*
 * Drives the gallery page. A refresh lists the photos under the project folder and reads each
 * one's size and write time. It then merges in the cloud listing and the stored tags and scores,
 * and groups the files by day. The current day feeds CurrentFiles, which is re-sorted whenever the
 * day or the sort order changes. Selection lives on the files themselves and is counted into
 * SelectedCount. Batch commands for upload, download, AI tagging and deletion act on the selected
 * files, and uploads, downloads and tagging share RunBatchAsync and its progress notification.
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

/// <summary>Scan progress; Total is null while the files are still being counted.</summary>
public record ScanProgress(int Processed, int? Total);

public partial class DateGroup : ObservableObject
{
    /// <summary>
    /// Files is kept as passed; Count and Label read from it, and the gallery sets IsCurrent as the
    /// current day changes.
    /// </summary>
    public DateGroup(DateTime date, List<MediaFile> files)
    {
        Date = date;
        Files = files;
    }

    public DateTime Date { get; }

    public List<MediaFile> Files { get; }

    public string Label => Date.ToString("yyyy-MM-dd");

    public int Count => Files.Count;

    [ObservableProperty]
    private bool _isCurrent;
}

public partial class GalleryViewModel : ObservableObject
{
    /// <summary>The image types Avalonia decodes.</summary>
    public static readonly string[] PhotoExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp" };

    private readonly CloudClient _cloud;
    /// <summary>
    /// Every known file, local and cloud-only; it is replaced wholesale on each refresh and shrunk
    /// by deletions.
    /// </summary>
    private List<MediaFile> _allFiles = new();
    /// <summary>
    /// Checked by RunBatchAsync before each file, so setting it stops the upload after the file in
    /// flight.
    /// </summary>
    private bool _cancelUpload;
    private bool _cancelTagging;

    /// <summary>
    /// The project path starts from the settings; SettingsViewModel later sets the property
    /// directly when the folder changes.
    /// </summary>
    public GalleryViewModel(AppSettings settings, CloudClient cloud)
    {
        _cloud = cloud;
        _projectPath = settings.ProjectPath;
    }

    private static NotificationService Notify => NotificationService.Current;

    /// <summary>Asks the view to open the batch tag editor over the selection.</summary>
    public event Action<EditTagsBatchDialogViewModel>? EditTagsRequested;

    /// <summary>
    /// A change updates HasProject and, through OnProjectPathChanged, the summary, and re-evaluates
    /// whether Refresh may run.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasProject))]
    [NotifyCanExecuteChangedFor(nameof(RefreshCommand))]
    private string? _projectPath;

    public bool HasProject => !string.IsNullOrEmpty(ProjectPath);

    public IReadOnlyList<MediaFile> AllFiles => _allFiles;

    public ObservableCollection<DateGroup> Dates { get; } = new();

    public ObservableCollection<MediaFile> CurrentFiles { get; } = new();

    [ObservableProperty]
    private DateGroup? _currentDate;

    /// <summary>0 by time, 1 by score.</summary>
    [ObservableProperty]
    private int _sortIndex;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RefreshCommand))]
    private bool _isScanning;

    [ObservableProperty]
    private ScanProgress? _scanProgress;

    [ObservableProperty]
    private string? _scanStatusMessage;

    [ObservableProperty]
    private bool _isMultiSelectMode;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelection))]
    private int _selectedCount;

    public bool HasSelection => SelectedCount > 0;

    [ObservableProperty]
    private bool _isUploading;

    [ObservableProperty]
    private bool _isTagging;

    public string SummaryText => HasProject ? $"共 {_allFiles.Count} 张 · {Dates.Count} 个日期" : "未设置项目文件夹";

    public string DetailText => CurrentDate == null ? "" :
        $"{CurrentDate.Label}：{CurrentDate.Count} 张 · 已同步 {Count(SyncStatus.Synced)} · 仅云端 {Count(SyncStatus.RemoteOnly)} · 仅本地 {Count(SyncStatus.LocalOnly)}";

    /// <summary>
    /// Only reached from DetailText after it has checked that CurrentDate is not null.
    /// </summary>
    private int Count(SyncStatus status) => CurrentDate!.Files.Count(f => f.SyncStatus == status);

    /// <summary>
    /// Returns a new list, so callers may change _allFiles or the files while walking it.
    /// </summary>
    private List<MediaFile> Selected() => _allFiles.Where(f => f.IsSelected).ToList();

    private bool CanRefresh() => HasProject && !IsScanning;

    /// <summary>
    /// Refresh is disabled while a scan runs, so two scans never overlap.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanRefresh))]
    private async Task RefreshAsync()
    {
        if (!HasProject)
        {
            // A blank project folder was saved: back to the state with no project.
            _allFiles = new();
            BuildGroups();
            return;
        }
        var root = ProjectPath!;
        IsScanning = true;
        // Total stays null while the tree is enumerated, because the count is not known yet.
        ScanProgress = new ScanProgress(0, null);
        ScanStatusMessage = "正在统计照片…";
        try
        {
            // The tree is enumerated off the UI thread; materializing the list gives the total
            // that the progress reports need.
            var paths = await Task.Run(() => EnumeratePhotos(root).ToList());
            ScanProgress = new ScanProgress(0, paths.Count);
            // Progress<T> captures the UI synchronization context here, so reports made from the
            // worker thread below update the observable properties on the UI thread.
            var progress = new Progress<int>(n =>
            {
                ScanProgress = new ScanProgress(n, paths.Count);
                ScanStatusMessage = $"正在扫描 {n} / {paths.Count}";
            });
            // The store is read once per scan; its tags and scores are copied onto the files after
            // the cloud merge, so cloud-only files receive theirs too.
            var store = ProjectStore.Load(root);
            var files = await Task.Run(() => paths.Select((path, i) =>
            {
                var info = new FileInfo(path);
                ((IProgress<int>)progress).Report(i + 1);
                return new MediaFile
                {
                    FilePath = path,
                    RelativePath = ProjectStore.ToRelative(root, path),
                    Size = info.Length,
                    Date = info.LastWriteTime,
                };
            }).ToList());

            ScanStatusMessage = "正在读取云端列表…";
            // Cloud failures are reported inside the merge and leave the local list as it is, so
            // the scan still completes.
            await MergeCloudAsync(root, files);
            foreach (var file in files)
            {
                if (store.Files.TryGetValue(file.RelativePath, out var meta))
                {
                    file.Tags = meta.Tags;
                    file.Score = meta.Score;
                }
            }
            _allFiles = files;
            BuildGroups();
            ScanStatusMessage = null;
        }
        catch (IOException e)
        {
            // Only IOException is caught here; _allFiles and the groups keep their previous
            // contents.
            ScanStatusMessage = "扫描失败：" + e.Message;
        }
        finally
        {
            // Runs on every path, so Refresh becomes available again.
            IsScanning = false;
        }
    }

    /// <summary>
    /// The extension is lowered first, so "IMG.JPG" counts as a photo.
    /// </summary>
    private static bool IsPhoto(string path) => PhotoExtensions.Contains(Path.GetExtension(path).ToLowerInvariant());

    private static IEnumerable<string> EnumeratePhotos(string root)
    {
        var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
        // The trailing separator makes the ordinal prefix test match only paths inside the data
        // folder, not a sibling whose name merely begins the same way.
        var dataFolder = Path.Combine(root, ProjectStore.DataFolderName) + Path.DirectorySeparatorChar;
        return Directory.EnumerateFiles(root, "*", options)
            .Where(p => !p.StartsWith(dataFolder, StringComparison.Ordinal)
                        && IsPhoto(p));
    }

    /// <summary>Marks the local files the cloud holds as synced and adds the cloud-only ones.</summary>
    private async Task MergeCloudAsync(string root, List<MediaFile> files)
    {
        List<CloudFile> cloudFiles;
        try
        {
            cloudFiles = await _cloud.ListAsync();
        }
        catch (Exception e)
        {
            Notify.Show("无法读取云端列表", e.Message, NotificationType.Warning);
            return;
        }
        // Keyed by relative path; cloud names are matched against these keys exactly as they come.
        var local = files.ToDictionary(f => f.RelativePath);
        foreach (var cloudFile in cloudFiles)
        {
            // A cloud name that matches a local relative path marks that file Synced. Any other
            // cloud name becomes a RemoteOnly entry, whose FilePath is where a download would
            // place it and whose date converts Modified from Unix milliseconds to local time.
            if (local.TryGetValue(cloudFile.Name, out var file))
                file.SyncStatus = SyncStatus.Synced;
            else
                files.Add(new MediaFile
                {
                    FilePath = ProjectStore.ToFull(root, cloudFile.Name),
                    RelativePath = cloudFile.Name,
                    Size = cloudFile.Size,
                    Date = DateTimeOffset.FromUnixTimeMilliseconds(cloudFile.Modified).LocalDateTime,
                    SyncStatus = SyncStatus.RemoteOnly,
                });
        }
    }

    private void BuildGroups()
    {
        // Remembers the current day, so the same day stays selected after regrouping; when it is
        // gone, the newest day is chosen, because groups are ordered newest first.
        var current = CurrentDate?.Date;
        Dates.Clear();
        // Grouping by Date.Date drops the time of day, so every photo from one calendar day lands
        // in one group.
        foreach (var group in _allFiles.GroupBy(f => f.Date.Date).OrderByDescending(g => g.Key))
            Dates.Add(new DateGroup(group.Key, group.ToList()));
        // Regrouping always makes new DateGroup instances, so the change handler fires and
        // re-sorts CurrentFiles even when the same day is kept.
        CurrentDate = Dates.FirstOrDefault(d => d.Date == current) ?? Dates.FirstOrDefault();
        if (Dates.Count == 0)
            CurrentFiles.Clear();
        // Selection flags live on the files, so the count is recomputed from the new list, and
        // deleted files drop out of it.
        UpdateSelection();
        OnPropertyChanged(nameof(SummaryText));
    }

    partial void OnCurrentDateChanged(DateGroup? oldValue, DateGroup? newValue)
    {
        // Clearing the old flag first keeps exactly one group marked current.
        if (oldValue != null)
            oldValue.IsCurrent = false;
        if (newValue != null)
            newValue.IsCurrent = true;
        SortCurrentFiles();
    }

    partial void OnSortIndexChanged(int value) => SortCurrentFiles();

    partial void OnProjectPathChanged(string? value) => OnPropertyChanged(nameof(SummaryText));

    private void SortCurrentFiles()
    {
        CurrentFiles.Clear();
        if (CurrentDate == null)
            return;
        // Score order treats unscored files as -1, so they come last, and breaks ties by time:
        // scores 90, null, 80 come out as 90, 80, null. Any index other than 1 sorts by time,
        // oldest first.
        var sorted = SortIndex == 1
            ? CurrentDate.Files.OrderByDescending(f => f.Score ?? -1).ThenBy(f => f.Date)
            : CurrentDate.Files.OrderBy(f => f.Date);
        foreach (var file in sorted)
            CurrentFiles.Add(file);
        OnPropertyChanged(nameof(DetailText));
    }

    private void UpdateSelection()
    {
        // Counts selections across all days, not only the current one.
        SelectedCount = _allFiles.Count(f => f.IsSelected);
        OnPropertyChanged(nameof(DetailText));
    }

    /// <summary>A tile's click: in multi-select mode it toggles the file's selection.</summary>
    public void ToggleSelection(MediaFile file)
    {
        // Outside multi-select mode the click changes nothing here.
        if (!IsMultiSelectMode)
            return;
        file.IsSelected = !file.IsSelected;
        UpdateSelection();
    }

    [RelayCommand]
    private void EnterMultiSelect() => IsMultiSelectMode = true;

    [RelayCommand]
    private void ExitMultiSelect()
    {
        foreach (var file in _allFiles)
            file.IsSelected = false;
        IsMultiSelectMode = false;
        UpdateSelection();
    }

    [RelayCommand]
    private void SelectAll()
    {
        // Selects only the files of the current day; selections on other days are kept.
        foreach (var file in CurrentFiles)
            file.IsSelected = true;
        UpdateSelection();
    }

    [RelayCommand]
    private void InvertSelection()
    {
        // Flips only the current day's files, so selections on other days are unaffected.
        foreach (var file in CurrentFiles)
            file.IsSelected = !file.IsSelected;
        UpdateSelection();
    }

    /// <summary>Copies the dropped photos into the project folder and rescans; returns how many were copied.</summary>
    public async Task<int> ImportAsync(IEnumerable<string> paths)
    {
        // Each file is copied to the project root under a free name, one at a time and off the UI
        // thread.
        var root = ProjectPath!;
        var count = 0;
        foreach (var path in paths.Where(p => File.Exists(p) && IsPhoto(p)))
        {
            await Task.Run(() => File.Copy(path, FreeName(Path.Combine(root, Path.GetFileName(path)))));
            count++;
        }
        // The count excludes paths that are missing or not photos; a rescan runs only when
        // something was copied.
        if (count > 0)
            await RefreshAsync();
        return count;
    }

    /// <summary>The path itself when nothing stands there, else the first free "name (n).ext".</summary>
    public static string FreeName(string path)
    {
        var name = Path.GetFileNameWithoutExtension(path);
        var ext = Path.GetExtension(path);
        var dir = Path.GetDirectoryName(path)!;
        // Example: with photo.jpg and photo (1).jpg present, the loop tries photo (1).jpg and then
        // returns photo (2).jpg. Each try is built from the original name, so suffixes do not pile
        // up.
        for (var n = 1; File.Exists(path); n++)
            path = Path.Combine(dir, $"{name} ({n}){ext}");
        return path;
    }

    /// <summary>
    /// Runs one step per file under a progress notification. Cancel takes effect between files, so
    /// the file in flight completes; the first error ends the batch.
    /// </summary>
    private static async Task RunBatchAsync(IReadOnlyList<MediaFile> files, string verb, Func<bool> cancelled, Func<MediaFile, Task> step)
    {
        // One notification is created here and then updated in place as files finish.
        var note = Notify.Show(verb + "中", $"0 / {files.Count}", NotificationType.Info, 0);
        var done = 0;
        string? error = null;
        try
        {
            // TakeWhile checks the cancel flag before each file is started, never while a step
            // runs.
            foreach (var file in files.TakeWhile(_ => !cancelled()))
            {
                await step(file);
                done++;
                // Example: after 3 of 4 files the progress is 0.75 and the body reads 3 / 4.
                note.Progress = (double)done / files.Count;
                note.Body = $"{done} / {files.Count}";
            }
        }
        catch (Exception e)
        {
            // The loop ends at this first failure, so the files after it are not attempted and
            // done counts only finished ones.
            error = e.Message;
        }
        // Clearing the progress ends the bar; in the final title and type an error outranks
        // cancellation, which outranks success.
        note.Progress = null;
        (note.Title, note.Type) = error != null ? (verb + "失败", NotificationType.Error)
            : cancelled() ? (verb + "已取消", NotificationType.Warning) : (verb + "完成", NotificationType.Success);
        note.Body = $"完成 {done} / {files.Count}" + (error != null ? "：" + error : "");
    }

    [RelayCommand]
    private async Task UploadSelectedAsync()
    {
        // Only files with a local copy can be uploaded; the cancel flag is reset so an earlier
        // cancel does not stop this batch.
        var files = Selected().Where(f => f.HasLocalCopy).ToList();
        if (files.Count == 0)
        {
            Notify.Show("没有可上传的本地文件", null, NotificationType.Warning);
            return;
        }
        IsUploading = true;
        _cancelUpload = false;
        await RunBatchAsync(files, "上传", () => _cancelUpload, async file =>
        {
            await _cloud.UploadAsync(file.RelativePath, file.FilePath!);
            file.SyncStatus = SyncStatus.Synced;
        });
        IsUploading = false;
        OnPropertyChanged(nameof(DetailText));
    }

    [RelayCommand]
    private void CancelUpload() => _cancelUpload = true;

    [RelayCommand]
    private async Task DownloadSelectedAsync()
    {
        // Only cloud-only files are downloaded, and this batch offers no cancel.
        var files = Selected().Where(f => f.SyncStatus == SyncStatus.RemoteOnly).ToList();
        if (files.Count == 0)
        {
            Notify.Show("所选文件都已在本地", null, NotificationType.Info);
            return;
        }
        await RunBatchAsync(files, "下载", () => false, async file =>
        {
            await _cloud.DownloadAsync(file.RelativePath, file.FilePath!);
            // The write time is set back to the cloud date, so a later rescan, which reads
            // LastWriteTime, puts the file under the same day.
            File.SetLastWriteTime(file.FilePath!, file.Date);
            file.SyncStatus = SyncStatus.Synced;
        });
        OnPropertyChanged(nameof(DetailText));
    }

    [RelayCommand]
    private void FreeLocalSpace()
    {
        var selected = Selected();
        long freed = 0;
        // Only synced files lose their local copy and become RemoteOnly; local-only files are
        // counted and reported as kept, and remote-only ones are ignored. Example: 3,145,728 bytes
        // freed shows as 3.0 MB.
        foreach (var file in selected.Where(f => f.SyncStatus == SyncStatus.Synced))
        {
            File.Delete(file.FilePath!);
            freed += file.Size;
            file.SyncStatus = SyncStatus.RemoteOnly;
        }
        var localOnly = selected.Count(f => f.SyncStatus == SyncStatus.LocalOnly);
        Notify.Show("已释放本地空间", $"释放 {freed / 1024d / 1024:0.0} MB" +
            (localOnly > 0 ? $"；{localOnly} 个文件尚未上传，未删除" : ""),
            localOnly > 0 ? NotificationType.Warning : NotificationType.Success);
        OnPropertyChanged(nameof(DetailText));
    }

    /// <summary>Moves each selected file's local copy into the project's trash and deletes the cloud copy into the cloud trash.</summary>
    [RelayCommand]
    private async Task DeleteSelectedAsync()
    {
        // The trash folder is created up front, so the moves into it find the folder in place.
        var root = ProjectPath!;
        var store = ProjectStore.Load(root);
        Directory.CreateDirectory(store.TrashFolder);
        string? error = null;
        var deleted = 0;
        foreach (var file in Selected())
        {
            try
            {
                // The cloud copy is deleted first; if that throws, the file keeps its local copy
                // and stays listed, and only the last error message is reported.
                if (file.IsInCloud)
                    await _cloud.DeleteAsync(file.RelativePath);
            }
            catch (Exception e)
            {
                error = e.Message;
                continue;
            }
            // DeletedAt, from ProjectStore.NowMs, also prefixes the stored file name.
            var entry = new TrashEntry { RelativePath = file.RelativePath, Size = file.Size, DeletedAt = ProjectStore.NowMs() };
            if (file.HasLocalCopy)
            {
                // Same-named files can be deleted within one millisecond: each copy gets a free name.
                var stored = FreeName(Path.Combine(store.TrashFolder, $"{entry.DeletedAt}_{file.FileName}"));
                entry.StoredName = Path.GetFileName(stored);
                File.Move(file.FilePath!, stored);
                // Keeps one trash entry per relative path by replacing any older one; cloud-only
                // files get no entry, only the cloud delete.
                store.Trash.RemoveAll(t => t.RelativePath == file.RelativePath);
                store.Trash.Add(entry);
            }
            // Removing here works because the loop walks the separate list returned by Selected(),
            // not _allFiles.
            _allFiles.Remove(file);
            deleted++;
        }
        // The store is saved once, after all files, and the groups are then rebuilt from the
        // shrunk list.
        store.Save();
        BuildGroups();
        Notify.Show(error == null ? "已移到垃圾筒" : "部分文件未能删除", $"{deleted} 个文件" + (error != null ? "；" + error : ""),
            error == null ? NotificationType.Success : NotificationType.Error);
    }

    [RelayCommand]
    private async Task StartAiTaggingAsync()
    {
        // Only files with a local copy can be analysed; the cancel flag is reset for this batch.
        var files = Selected().Where(f => f.HasLocalCopy).ToList();
        if (files.Count == 0)
        {
            Notify.Show("没有可打标的本地文件", null, NotificationType.Warning);
            return;
        }
        IsTagging = true;
        _cancelTagging = false;
        var root = ProjectPath!;
        await RunBatchAsync(files, "AI 打标", () => _cancelTagging, async file =>
        {
            var result = await _cloud.AnalyzeAsync(file.FilePath!);
            // Read anew for each photo, so that tags saved in a dialog meanwhile stay.
            var store = ProjectStore.Load(root);
            var meta = store.Meta(file.RelativePath);
            file.Tags = meta.Tags = result.Tags;
            file.Score = meta.Score = result.Score;
            store.Save();
        });
        IsTagging = false;
        // Scores may have changed, so the current day is re-sorted.
        SortCurrentFiles();
    }

    [RelayCommand]
    private void CancelTagging() => _cancelTagging = true;

    /// <summary>
    /// Hands the selected files from every day to a new batch editor; the view opens it through
    /// EditTagsRequested.
    /// </summary>
    [RelayCommand]
    private void EditTags() => EditTagsRequested?.Invoke(new EditTagsBatchDialogViewModel(Selected(), ProjectPath!));
}
