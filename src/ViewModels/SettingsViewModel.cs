/*
 * Edits the project folder and the cloud address and checks that the folder exists. Both values
 * are written into the shared settings object, which is then saved. When the folder changed, the
 * new path is handed to the gallery and a rescan starts.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using StartTooler.Services;

namespace StartTooler.ViewModels;

public partial class SettingsViewModel : ObservableObject
{
    private readonly AppSettings _settings;
    private readonly GalleryViewModel _gallery;

    public SettingsViewModel(AppSettings settings, GalleryViewModel gallery)
    {
        _settings = settings;
        _gallery = gallery;
        _projectPath = settings.ProjectPath;
        _cloudServerAddress = settings.CloudServerAddress;
    }

    [ObservableProperty]
    private string? _projectPath;

    [ObservableProperty]
    private string _cloudServerAddress;

    [ObservableProperty]
    private string? _message;

    [RelayCommand]
    private void Save()
    {
        // A blank or whitespace path means no project and is stored as null; null skips the
        // existence check, and the gallery refresh then clears its files.
        var path = string.IsNullOrWhiteSpace(ProjectPath) ? null : ProjectPath.Trim();
        if (path != null && !System.IO.Directory.Exists(path))
        {
            Message = "项目文件夹不存在：" + path;
            return;
        }
        var projectChanged = path != _settings.ProjectPath;
        _settings.ProjectPath = path;
        // Trimmed before saving; the cloud client picks the new address up on its next call.
        _settings.CloudServerAddress = CloudServerAddress.Trim();
        _settings.Save();
        Message = "设置已保存";
        if (projectChanged)
        {
            _gallery.ProjectPath = path;
            _gallery.RefreshCommand.Execute(null);
        }
    }
}
