/*
 * Edits one file's tags in a dialog. The base editor's tag list is seeded from the file, and
 * CanSave tracks whether the list now differs. Save writes the list to both the file and a freshly
 * loaded project store.
 */
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using StartTooler.Data;
using StartTooler.Services;

namespace StartTooler.ViewModels;

public partial class EditTagsDialogViewModel : TagEditorViewModel
{
    private readonly MediaFile _file;
    private readonly string _projectPath;

    public EditTagsDialogViewModel(MediaFile file, string projectPath)
    {
        _file = file;
        _projectPath = projectPath;
        foreach (var tag in file.Tags)
            Tags.Add(tag);
    }

    public string DisplayName => _file.FileName;

    /// <summary>True once the tags differ from the file's.</summary>
    public bool CanSave => !Tags.SequenceEqual(_file.Tags);

    /// <summary>
    /// CanSave is computed, so each tag change raises it by hand; SequenceEqual is order-sensitive,
    /// so a reordering alone enables saving.
    /// </summary>
    protected override void OnTagsChanged() => OnPropertyChanged(nameof(CanSave));

    [RelayCommand]
    private void Save()
    {
        var store = ProjectStore.Load(_projectPath);
        _file.Tags = store.Meta(_file.RelativePath).Tags = Tags.ToList();
        store.Save();
        RequestClose();
    }
}
