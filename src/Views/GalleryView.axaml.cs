/*
 * Click handlers read the clicked control's DataContext, either a MediaFile or a DateGroup. They
 * pass it to the gallery view model or open dialogs built from its current files.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using StartTooler.Data;
using StartTooler.ViewModels;

namespace StartTooler.Views;

/// <summary>
/// The gallery page: dates down the side, the current date's photos as tiles, the status legend.
/// The tile's context menu opens the tag editor, the compare picker and stack culling.
/// </summary>
public partial class GalleryView : UserControl
{
    public GalleryView()
    {
        InitializeComponent();
    }

    private GalleryViewModel ViewModel => (GalleryViewModel)DataContext!;

    private Window? Owner => TopLevel.GetTopLevel(this) as Window;

    /// <summary>
    /// Expects the sender to be a control whose DataContext is a MediaFile.
    /// </summary>
    private static MediaFile FileOf(object? sender) => (MediaFile)((Control)sender!).DataContext!;

    private void OnDateClick(object? sender, RoutedEventArgs e)
        => ViewModel.CurrentDate = (DateGroup)((Control)sender!).DataContext!;

    private void OnTileClick(object? sender, RoutedEventArgs e) => ViewModel.ToggleSelection(FileOf(sender));

    private void OnEditTagsClick(object? sender, RoutedEventArgs e)
    {
        var vm = new EditTagsDialogViewModel(FileOf(sender), ViewModel.ProjectPath!);
        var dialog = new EditTagsDialog(vm);
        vm.CloseRequested += (_, _) => dialog.Close();
        // Not awaited. The dialog closes when its view model raises CloseRequested.
        dialog.ShowDialog(Owner!);
    }

    private async void OnCompareClick(object? sender, RoutedEventArgs e)
    {
        var file = FileOf(sender);
        var picker = new CompareFilePickerViewModel(ViewModel.CurrentFiles.ToList(), file);
        await new CompareFilePickerDialog { DataContext = picker }.ShowDialog(Owner!);
        // A picker closed without a choice leaves SelectedFile null, and then no compare window
        // opens.
        if (picker.SelectedFile == null)
            return;
        var compare = new CompareViewModel(file, picker.SelectedFile);
        var window = new CompareWindow { DataContext = compare };
        compare.CloseRequested += (_, _) => window.Close();
        window.Show();
    }

    private void OnStackClick(object? sender, RoutedEventArgs e)
    {
        var gallery = ViewModel;
        // Gets a copy of the current files, plus a callback that reruns the gallery refresh.
        var vm = new StackSelectionViewModel(gallery.CurrentFiles.ToList(), gallery.ProjectPath!,
            () => gallery.RefreshCommand.ExecuteAsync(null));
        new StackSelectionWindow(vm).Show();
    }
}
