/*
 * Builds a vertical stack of four navigation buttons in code. Each button is bound by name to a
 * command and a boolean flag on the DataContext, the main window view model, and stacks in the
 * order added.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;

namespace StartTooler.Controls;

/// <summary>
/// The navigation rail: one nav-item button per page over MainWindowViewModel; the button of the
/// current page has the class "active".
/// </summary>
public class NavRail : UserControl
{
    public NavRail()
    {
        var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Top };
        panel.Children.Add(Item("照片", "NavigateToMediaCommand", "IsMediaActive", "照片 (Ctrl+1)"));
        panel.Children.Add(Item("上传", "NavigateToUploadServerCommand", "IsUploadServerActive", "局域网上传 (Ctrl+2)"));
        panel.Children.Add(Item("垃圾筒", "NavigateToTrashCommand", "IsTrashActive", "垃圾筒 (Ctrl+3)"));
        panel.Children.Add(Item("设置", "NavigateToSettingsCommand", "IsSettingsActive", "设置 (Ctrl+4)"));
        Content = panel;
    }

    /// <summary>
    /// Bindings use path strings, which are not checked at compile time. The flag adds or removes
    /// the active class as it changes, and styles use that class to mark the current page.
    /// </summary>
    private static Button Item(string text, string command, string activeFlag, string tip)
    {
        var button = new Button { Content = text };
        button.Classes.Add("nav-item");
        button.Bind(Button.CommandProperty, new Binding(command));
        button.BindClass("active", new Binding(activeFlag), null!);
        ToolTip.SetTip(button, tip);
        return button;
    }
}
