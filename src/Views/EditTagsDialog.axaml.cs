/*
 * Avalonia window that binds its content to an edit-tags view model given to its constructor;
 * cancelling just closes it.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using StartTooler.ViewModels;

namespace StartTooler.Views;

/// <summary>
/// 编辑标签对话框
/// </summary>
public partial class EditTagsDialog : Window
{
    public EditTagsDialogViewModel ViewModel { get; }

    public EditTagsDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor so the XAML is loaded before the view model becomes
    /// the binding context.
    /// </summary>
    public EditTagsDialog(EditTagsDialogViewModel vm) : this()
    {
        ViewModel = vm;
        DataContext = vm;
    }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
