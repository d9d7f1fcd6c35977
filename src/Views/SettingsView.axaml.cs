/*
 * Opens the platform folder picker and writes the chosen local path into
 * SettingsViewModel.ProjectPath.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using StartTooler.ViewModels;

namespace StartTooler.Views;

public partial class SettingsView : UserControl
{
    public SettingsView()
    {
        InitializeComponent();
    }

    /// <summary>Picks the project folder with the platform's folder picker.</summary>
    private async void OnBrowseClick(object? sender, RoutedEventArgs e)
    {
        var storage = TopLevel.GetTopLevel(this)?.StorageProvider;
        // With no top level there is no storage provider, so nothing happens.
        if (storage == null)
            return;
        var folders = await storage.OpenFolderPickerAsync(new FolderPickerOpenOptions { Title = "选择项目文件夹" });
        // A cancelled picker or a folder with no local path leaves the setting unchanged.
        if (folders.FirstOrDefault()?.TryGetLocalPath() is { } path)
            ((SettingsViewModel)DataContext!).ProjectPath = path;
    }
}
