/*
 * Edits the tags of several media files at once. Each file's own tags are combined with the base
 * editor's tags under the chosen scope, and a preview lists only the files that would change.
 * Changing either the scope or the tags rebuilds the preview. Apply writes the result to every
 * file and to a freshly loaded project store, saves the store and closes the dialog.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using StartTooler.Data;
using StartTooler.Services;

namespace StartTooler.ViewModels;

public enum EditTagScope
{
    Replace,
    Append,
    Remove,
}

/// <summary>One file whose tags the batch edit would change.</summary>
public record TagDiffEntry(string FileName, IReadOnlyList<string> Added, IReadOnlyList<string> Removed);

public partial class EditTagsBatchDialogViewModel : TagEditorViewModel
{
    private readonly IReadOnlyList<MediaFile> _files;
    private readonly string _projectPath;

    public EditTagsBatchDialogViewModel(IReadOnlyList<MediaFile> files, string projectPath)
    {
        _files = files;
        _projectPath = projectPath;
        // Runs only after the fields are set, since the preview walks _files; it builds the first
        // preview for the default Replace scope.
        UpdatePreview();
    }

    public string Title => $"批量编辑标签（{FileCount} 个文件）";

    public int FileCount => _files.Count;

    [ObservableProperty]
    private EditTagScope _scope;

    public ObservableCollection<TagDiffEntry> Preview { get; } = new();

    public bool CanApply => Preview.Count > 0;

    partial void OnScopeChanged(EditTagScope value) => UpdatePreview();

    protected override void OnTagsChanged() => UpdatePreview();

    /// <summary>The tags the file would have after the edit in the current scope.</summary>
    private List<string> NewTags(IReadOnlyList<string> current) => Scope switch
    {
        EditTagScope.Replace => Tags.ToList(),
        EditTagScope.Append => current.Concat(Tags.Where(t => !current.Contains(t))).ToList(),
        _ => current.Where(t => !Tags.Contains(t)).ToList(),
    };

    /// <summary>
    /// Example with a file tagged [a, b] and editor tags [b, c]: Replace gives [b, c], so c is
    /// added and a removed; Append gives [a, b, c]; Remove gives [a]. Files with no difference are
    /// left out of the preview.
    /// </summary>
    private void UpdatePreview()
    {
        Preview.Clear();
        foreach (var file in _files)
        {
            var after = NewTags(file.Tags);
            var added = after.Except(file.Tags).ToList();
            var removed = file.Tags.Except(after).ToList();
            if (added.Count > 0 || removed.Count > 0)
                Preview.Add(new TagDiffEntry(file.FileName, added, removed));
        }
        // CanApply is computed from Preview, so the view is told after every rebuild; it is false
        // when the edit changes no file.
        OnPropertyChanged(nameof(CanApply));
    }

    [RelayCommand]
    private void Apply()
    {
        // The store is loaded at apply time, so metadata saved elsewhere while the dialog was open
        // is kept.
        var store = ProjectStore.Load(_projectPath);
        foreach (var file in _files)
            file.Tags = store.Meta(file.RelativePath).Tags = NewTags(file.Tags);
        store.Save();
        RequestClose();
    }
}
