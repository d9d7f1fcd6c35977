/*
 * Supports culling a stack of photos. Each local photo is wrapped in a StackPhotoItem marked
 * selected, rejected or unjudged, with one current photo for navigation and one reference photo
 * for comparison. The grid can hide judged photos, and the counts and CanFinish are raised after
 * each mark. Finishing raises OrganizeRequested, and the window then calls OrganizeAsync. That
 * method moves the selected files into a dated folder, carries their stored metadata along and
 * awaits the organized callback so the gallery rescans.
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

public enum PhotoStatus
{
    Unjudged,
    Selected,
    Rejected,
}

public enum StackViewMode
{
    Grid,
    Filmstrip,
    Reference,
}

/// <summary>
/// Holds the score as read when the item was made; later score changes on the file do not reach it.
/// </summary>
public record PhotoMetrics(int? AiScore);

/// <summary>One photo of the stack with its culling status.</summary>
public partial class StackPhotoItem : ObservableObject
{
    public StackPhotoItem(MediaFile file)
    {
        File = file;
        Metrics = new PhotoMetrics(file.Score);
    }

    public MediaFile File { get; }

    public PhotoMetrics Metrics { get; }

    [ObservableProperty]
    private PhotoStatus _status;

    [ObservableProperty]
    private bool _isVisibleInGrid = true;

    [ObservableProperty]
    private bool _isCurrent;
}

public partial class StackSelectionViewModel : ObservableObject
{
    private readonly string _projectPath;
    private readonly Func<Task>? _organized;

    /// <param name="organized">Run after OrganizeAsync moved the files, so the gallery rescans.</param>
    public StackSelectionViewModel(IEnumerable<MediaFile> files, string projectPath, Func<Task>? organized = null)
    {
        _projectPath = projectPath;
        _organized = organized;
        // Cloud-only files are left out, because culling needs the local image.
        foreach (var file in files.Where(f => f.HasLocalCopy))
            Photos.Add(new StackPhotoItem(file));
        // The best-scored photo is the reference; without scores, the first one.
        ReferencePhoto = Photos.OrderByDescending(p => p.File.Score ?? -1).FirstOrDefault();
        // Unscored photos rank as -1 for the reference, and equal scores keep their order, so the
        // earliest wins; the current photo starts at the first one, and both are null for an empty
        // stack.
        CurrentPhoto = Photos.FirstOrDefault();
    }

    public ObservableCollection<StackPhotoItem> Photos { get; } = new();

    public event EventHandler? CloseRequested;

    /// <summary>Asks the window to open the organize dialog over this view model.</summary>
    public event EventHandler? OrganizeRequested;

    [ObservableProperty]
    private StackPhotoItem? _currentPhoto;

    [ObservableProperty]
    private StackPhotoItem? _referencePhoto;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsGridView), nameof(IsFilmstripView), nameof(IsReferenceView))]
    private StackViewMode _viewMode;

    public bool IsGridView => ViewMode == StackViewMode.Grid;

    public bool IsFilmstripView => ViewMode == StackViewMode.Filmstrip;

    public bool IsReferenceView => ViewMode == StackViewMode.Reference;

    [ObservableProperty]
    private bool _showOnlyUnjudged;

    [ObservableProperty]
    private double _zoomScale = 1;

    [ObservableProperty]
    private bool _showOverlay;

    [ObservableProperty]
    private double _targetOpacity = 0.5;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasDisplayStatus))]
    private string? _displayStatus;

    public bool HasDisplayStatus => !string.IsNullOrEmpty(DisplayStatus);

    public int TotalCount => Photos.Count;

    public int SelectedCount => Photos.Count(p => p.Status == PhotoStatus.Selected);

    public int RejectedCount => Photos.Count(p => p.Status == PhotoStatus.Rejected);

    public int UnjudgedCount => Photos.Count(p => p.Status == PhotoStatus.Unjudged);

    public bool CanFinish => SelectedCount > 0;

    /// <summary>
    /// Moves the IsCurrent flag so only one item is marked.
    /// </summary>
    partial void OnCurrentPhotoChanged(StackPhotoItem? oldValue, StackPhotoItem? newValue)
    {
        if (oldValue != null)
            oldValue.IsCurrent = false;
        if (newValue != null)
            newValue.IsCurrent = true;
    }

    partial void OnShowOnlyUnjudgedChanged(bool value) => UpdateVisibility();

    /// <summary>
    /// A photo is hidden only while the filter is on and it has been judged; hiding never changes
    /// its status.
    /// </summary>
    private void UpdateVisibility()
    {
        foreach (var photo in Photos)
            photo.IsVisibleInGrid = !ShowOnlyUnjudged || photo.Status == PhotoStatus.Unjudged;
    }

    /// <summary>
    /// Does nothing without a current photo. The counts are computed from Photos, so each is raised
    /// by hand, and visibility is refreshed so a photo just judged leaves a filtered grid.
    /// </summary>
    private void Mark(PhotoStatus status, string verb)
    {
        if (CurrentPhoto == null)
            return;
        CurrentPhoto.Status = status;
        DisplayStatus = $"{verb}：{CurrentPhoto.File.FileName}";
        UpdateVisibility();
        OnPropertyChanged(nameof(SelectedCount));
        OnPropertyChanged(nameof(RejectedCount));
        OnPropertyChanged(nameof(UnjudgedCount));
        OnPropertyChanged(nameof(CanFinish));
    }

    [RelayCommand]
    private void MarkSelected() => Mark(PhotoStatus.Selected, "选用");

    [RelayCommand]
    private void MarkRejected() => Mark(PhotoStatus.Rejected, "淘汰");

    [RelayCommand]
    private void ClearMark() => Mark(PhotoStatus.Unjudged, "清除标记");

    /// <summary>Moves to the next (+1) or previous (-1) photo among those shown.</summary>
    public void Move(int step)
    {
        // The current photo stays in the list even when hidden, so its position can be found.
        // Example: with four shown and the last one current, +1 clamps to index 3 and stays put;
        // with no current photo, index -1 plus 1 gives the first, and -1 also clamps to the first.
        var shown = Photos.Where(p => p.IsVisibleInGrid || p == CurrentPhoto).ToList();
        if (shown.Count == 0)
            return;
        var index = CurrentPhoto == null ? -1 : shown.IndexOf(CurrentPhoto);
        CurrentPhoto = shown[Math.Clamp(index + step, 0, shown.Count - 1)];
    }

    [RelayCommand]
    private void Next() => Move(1);

    [RelayCommand]
    private void Previous() => Move(-1);

    [RelayCommand]
    private void SetViewGrid() => ViewMode = StackViewMode.Grid;

    [RelayCommand]
    private void SetViewFilmstrip() => ViewMode = StackViewMode.Filmstrip;

    [RelayCommand]
    private void SetViewReference() => ViewMode = StackViewMode.Reference;

    [RelayCommand]
    private void FinishAndOrganize()
    {
        // The command has no CanExecute, so the guard is checked here.
        if (CanFinish)
            OrganizeRequested?.Invoke(this, EventArgs.Empty);
    }

    [RelayCommand]
    private void Close() => CloseRequested?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Moves every selected photo into &lt;project&gt;/&lt;prefix&gt;_yyyyMMdd and returns a summary.
    /// Throws, moving nothing, when a name is invalid or a file of the same name already stands there.
    /// </summary>
    public async Task<string> OrganizeAsync(string prefix)
    {
        // The folder name is the trimmed prefix, an underscore and today's date as yyyyMMdd.
        var folderName = $"{prefix.Trim()}_{DateTime.Now:yyyyMMdd}";
        // An empty prefix is rejected, as is any name holding characters invalid in a file name.
        if (prefix.Trim().Length == 0 || folderName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            throw new ArgumentException("文件夹名称无效：" + folderName);
        var target = Path.Combine(_projectPath, folderName);
        var selected = Photos.Where(p => p.Status == PhotoStatus.Selected).Select(p => p.File).ToList();
        // All clashes are checked before anything moves. A file already at its destination is no
        // clash, and full paths are compared so different spellings of one location match.
        var clash = selected.FirstOrDefault(f => File.Exists(Path.Combine(target, f.FileName))
            && Path.GetFullPath(Path.Combine(target, f.FileName)) != Path.GetFullPath(f.FilePath!));
        if (clash != null)
            throw new IOException($"{folderName} 中已有同名文件：{clash.FileName}");

        await Task.Run(() =>
        {
            Directory.CreateDirectory(target);
            var store = ProjectStore.Load(_projectPath);
            foreach (var file in selected)
            {
                var destination = Path.Combine(target, file.FileName);
                if (Path.GetFullPath(destination) == Path.GetFullPath(file.FilePath!))
                    continue;
                // With overwrite: false the move throws instead of replacing a file that appeared
                // after the clash check.
                File.Move(file.FilePath!, destination, overwrite: false);
                // Tags and score follow the file to its new place.
                if (store.Files.Remove(file.RelativePath, out var meta))
                    store.Files[ProjectStore.ToRelative(_projectPath, destination)] = meta;
                // FilePath is updated on the shared MediaFile, so the gallery sees the new
                // location even before its rescan.
                file.FilePath = destination;
            }
            // The store is saved once, after every move, with entries re-keyed under the
            // destinations' relative paths.
            store.Save();
        });
        // The callback is awaited before the summary returns, so the rescan has finished by then.
        if (_organized != null)
            await _organized();
        return $"已移动 {selected.Count} 个文件到 {folderName}";
    }
}
