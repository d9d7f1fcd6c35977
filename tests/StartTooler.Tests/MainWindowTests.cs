/*
 * Tests the main window's page navigation and its notification toasts on the headless platform,
 * and provides the click helpers the other test classes share. Headless input is hit-tested
 * against the last rendered frame, so the helpers force layout and render ticks before acting.
 * Without them, a click on a control that was just shown can land on nothing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using StartTooler.Controls;
using StartTooler.Services;
using StartTooler.ViewModels;
using StartTooler.Views;

namespace StartTooler.Tests;

public class MainWindowTests
{
    /// <summary>
    /// Forces layout and a render tick before searching, so the result reflects what is actually in
    /// the visual tree; returns null if no control of type T is there.
    /// </summary>
    private static T? Shown<T>(Window window) where T : Control
    {
        window.UpdateLayout();
        AvaloniaHeadlessPlatform.ForceRenderTimerTick();
        return window.GetVisualDescendants().OfType<T>().FirstOrDefault();
    }

    /// <summary>A left click in the middle of the control, as the user gives it.</summary>
    public static void Click(Window window, Control control)
    {
        // The control's centre in window coordinates. TranslatePoint gives null for a control
        // outside this window's tree, and .Value then throws.
        var point = control.TranslatePoint(new Point(control.Bounds.Width / 2, control.Bounds.Height / 2), window)!.Value;
        RenderUntilHit(window, point);
        window.MouseDown(point, MouseButton.Left);
        window.MouseUp(point, MouseButton.Left);
    }

    /// <summary>Input goes by the last rendered frame, so render until something is there to be hit.</summary>
    public static void RenderUntilHit(Window window, Point point)
    {
        // Up to 50 rounds of render tick plus queued jobs. If nothing can be hit by then, the loop
        // just ends and the caller's input goes ahead anyway.
        for (var i = 0; i < 50 && window.InputHitTest(point) == null; i++)
        {
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        }
    }

    [AvaloniaFact]
    public async Task Shortcuts_rail_and_back_switch_the_page_and_its_view()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        var window = new MainWindow();
        window.Show();
        var vm = (MainWindowViewModel)window.DataContext!;
        Assert.IsType<GalleryViewModel>(vm.CurrentPage);
        Assert.NotNull(Shown<GalleryView>(window));

        // Ctrl with 1 to 4 selects the gallery, upload server, trash and settings pages, in that
        // order.
        window.KeyPressQwerty(PhysicalKey.Digit2, RawInputModifiers.Control);
        Assert.Same(vm.UploadServer, vm.CurrentPage);
        window.KeyPressQwerty(PhysicalKey.Digit3, RawInputModifiers.Control);
        Assert.Same(vm.Trash, vm.CurrentPage);
        window.KeyPressQwerty(PhysicalKey.Digit4, RawInputModifiers.Control);
        Assert.Same(vm.Settings, vm.CurrentPage);
        // Pages change with an animation, so the settings view only appears in the tree after the
        // 300 ms wait.
        await Task.Delay(300); // the page slide
        Assert.NotNull(Shown<SettingsView>(window));
        window.KeyPressQwerty(PhysicalKey.Digit1, RawInputModifiers.Control);
        Assert.True(vm.IsMediaActive);

        // The rail: the trash button shows the trash page and is the active one.
        var trashButton = Shown<NavRail>(window)!.GetVisualDescendants().OfType<Button>().Single(b => (string)b.Content! == "垃圾筒");
        Click(window, trashButton);
        await Task.Delay(300);
        Assert.True(vm.IsTrashActive);
        Assert.Contains("active", trashButton.Classes);
        Assert.NotNull(Shown<TrashView>(window));

        // The back button is the one visible button whose panel holds a "返回" (back) text, and
        // exactly one must match.
        var back = window.GetVisualDescendants().OfType<Button>().Single(b => b.IsVisible && b.Content is StackPanel p
            && p.Children.OfType<TextBlock>().Any(t => t.Text == "返回"));
        Click(window, back);
        Assert.True(vm.IsMediaActive);
        window.Close();
    }

    [AvaloniaFact]
    public async Task A_notification_shows_as_a_toast_that_x_dismisses_and_history_keeps()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        var window = new MainWindow();
        window.Show();
        // Show returns the notification item, and the card shown must be bound to that same
        // object.
        var item = NotificationService.Current.Show("测试通知", "内容");
        var card = Shown<NotificationCard>(window);
        Assert.Same(item, card!.DataContext);

        var close = card.GetVisualDescendants().OfType<Button>().Single(b => (string?)b.Content == "×");
        // The click is raised directly as a routed event, with no hit testing.
        close.RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));
        Assert.DoesNotContain(item, NotificationService.Current.Items);
        // Dismissing removes the toast from the live items, but the window's history still holds
        // it.
        Assert.Contains(item, ((MainWindowViewModel)window.DataContext!).NotificationHistory);
        window.Close();
    }
}
