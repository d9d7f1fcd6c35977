using Avalonia.Controls;
using Avalonia.Input;
using StartTooler.ViewModels;

namespace StartTooler.Views;

public partial class StackSelectionWindow : Window
{
    public StackSelectionWindow(StackSelectionViewModel viewModel)
    {
        InitializeComponent();
        // Bindings are compiled against StackSelectionViewModel, so the DataContext must be that
        // type.
        DataContext = viewModel;
    }
}
