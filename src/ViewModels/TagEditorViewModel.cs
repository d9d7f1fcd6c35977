using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace StartTooler.ViewModels;

/// <summary>
/// The tags that TagChipEditor shows as chips, and its add / remove; both tag dialogs build on it.
/// </summary>
public abstract partial class TagEditorViewModel : ObservableObject
{
    protected TagEditorViewModel() => Tags.CollectionChanged += (_, _) => OnTagsChanged();

    public ObservableCollection<string> Tags { get; } = new();

    [ObservableProperty]
    private string _newTag = "";

    /// <summary>Raised when the dialog should close.</summary>
    public event EventHandler? CloseRequested;

    protected void RequestClose() => CloseRequested?.Invoke(this, EventArgs.Empty);

    protected abstract void OnTagsChanged();

    /// <summary>Adds the typed tag; an empty one or one already there is not added.</summary>
    [RelayCommand]
    private void AddTag()
    {
        var tag = NewTag.Trim();
        if (tag.Length > 0 && !Tags.Contains(tag))
            Tags.Add(tag);
        NewTag = "";
    }

    [RelayCommand]
    private void RemoveTag(string tag) => Tags.Remove(tag);
}
