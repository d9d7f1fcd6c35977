using System;
using System.Collections.Generic;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;

namespace StartTooler.Data;

public enum SyncStatus
{
    /// <summary>仅在本地，尚未同步</summary>
    LocalOnly,
    /// <summary>云端有，本地副本存在</summary>
    Synced,
    /// <summary>云端有，本地副本不存在</summary>
    RemoteOnly,
}

/// <summary>
/// One photo of the project: a local file, a file in the cloud, or both; in the trash it is a
/// deleted one.
/// </summary>
public partial class MediaFile : ObservableObject
{
    /// <summary>Full local path. For a cloud-only file, where it would stand; in the trash, the trashed copy or null.</summary>
    public string? FilePath { get; set; }

    /// <summary>Path relative to the project folder with '/' separators; the file's name in the cloud.</summary>
    public string RelativePath { get; set; } = "";

    public string FileName => Path.GetFileName(RelativePath);

    public long Size { get; set; }

    public DateTime Date { get; set; }

    public string FormattedDate => Date.ToString("yyyy-MM-dd HH:mm");

    /// <summary>Unix ms of the deletion, for the trash.</summary>
    public long DeletedAt { get; set; }

    [ObservableProperty]
    private int? _score;

    [ObservableProperty]
    private IReadOnlyList<string> _tags = Array.Empty<string>();

    [ObservableProperty]
    private SyncStatus _syncStatus;

    [ObservableProperty]
    private bool _isSelected;

    /// <summary>The local copy comes and goes with the sync status; the tile's picture binds FilePath.</summary>
    partial void OnSyncStatusChanged(SyncStatus value) => OnPropertyChanged(nameof(FilePath));

    public bool HasLocalCopy => SyncStatus != SyncStatus.RemoteOnly;

    public bool IsInCloud => SyncStatus != SyncStatus.LocalOnly;
}
