/*
 * Shows a StackSelectionViewModel's photos as a wrapping grid and a stacked filmstrip, with panels
 * and item cards built in code, and turns keyboard shortcuts into the view model's commands. The
 * view model in turn asks the window to close or to open a modal organize dialog.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using StartTooler.ViewModels;
using System.Windows.Input;

namespace StartTooler.Views;

public partial class StackSelectionWindow : Window
{
    /// <summary>The XAML compiler asks for a parameterless constructor; the window is opened with a view model.</summary>
    public StackSelectionWindow() => InitializeComponent();

    public StackSelectionWindow(StackSelectionViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        // Each factory builds a new panel or card whenever the list asks for one; the casts throw
        // if a builder returns another type.
        GridItems.ItemsPanel = new FuncTemplate<Panel?>(() => (Panel)StackSelectionWindowBuilders.BuildWrapPanelRoot(null!));
        FilmstripItems.ItemsPanel = new FuncTemplate<Panel?>(() => (Panel)StackSelectionWindowBuilders.BuildStackPanelRoot(null!));
        GridItems.ItemTemplate = new FuncDataTemplate<StackPhotoItem>((_, _) => (Control)StackSelectionWindowBuilders.BuildGridCard(null!));
        FilmstripItems.ItemTemplate = new FuncDataTemplate<StackPhotoItem>((_, _) => (Control)StackSelectionWindowBuilders.BuildFilmstripTile(null!));
        // Also on the way down: focus navigation takes the arrow keys before they bubble up here.
        AddHandler(KeyDownEvent, OnKeyDown, Avalonia.Interactivity.RoutingStrategies.Tunnel);
        viewModel.CloseRequested += (_, _) => Close();
        // The dialog's view model wraps the same selection view model, so both act on shared
        // state.
        viewModel.OrganizeRequested += (_, _) => new OrganizeDialog { DataContext = new OrganizeDialogViewModel(viewModel) }.ShowDialog(this);
    }

    /// <summary>
    /// Only the constructor that takes a view model registers OnKeyDown, so this cast has a
    /// DataContext whenever keys are handled.
    /// </summary>
    private StackSelectionViewModel ViewModel => (StackSelectionViewModel)DataContext!;

    /// <summary>The keys the tooltips and the footer name.</summary>
    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        var ctrl = e.KeyModifiers.HasFlag(KeyModifiers.Control);
        var vm = ViewModel;
        // S, D and U match only without Ctrl, while Enter and the digit keys need it. Arrows and
        // Escape match either way, so Ctrl+S yields null.
        ICommand? command = e.Key switch
        {
            Key.S when !ctrl => vm.MarkSelectedCommand,
            Key.D when !ctrl => vm.MarkRejectedCommand,
            Key.U when !ctrl => vm.ClearMarkCommand,
            Key.Right => vm.NextCommand,
            Key.Left => vm.PreviousCommand,
            Key.Enter when ctrl => vm.FinishAndOrganizeCommand,
            Key.Escape => vm.CloseCommand,
            Key.D1 when ctrl => vm.SetViewGridCommand,
            Key.D2 when ctrl => vm.SetViewFilmstripCommand,
            Key.D3 when ctrl => vm.SetViewReferenceCommand,
            _ => null,
        };
        command?.Execute(null);
        // Unmatched keys stay unhandled and keep their normal routing.
        e.Handled = command != null;
    }
}
