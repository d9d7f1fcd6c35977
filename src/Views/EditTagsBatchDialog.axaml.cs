/*
 * Avalonia window whose Cancel handler simply closes it; the view-model constructor chains to the
 * parameterless one so the XAML loads before the data context is set.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using StartTooler.ViewModels;

namespace StartTooler.Views;

/// <summary>
/// 批量编辑 tag 对话框。绑定 <see cref="EditTagsBatchDialogViewModel"/>。
/// </summary>
public partial class EditTagsBatchDialog : Window
{
    public EditTagsBatchDialog()
    {
        InitializeComponent();
    }

    public EditTagsBatchDialog(EditTagsBatchDialogViewModel vm) : this()
    {
        ViewModel = vm;
        DataContext = vm;
    }

    /// <summary>
    /// Stays null when the window is created with the parameterless constructor.
    /// </summary>
    public EditTagsBatchDialogViewModel? ViewModel { get; }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
