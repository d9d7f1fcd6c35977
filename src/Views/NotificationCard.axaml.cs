/*
 * Card control whose dismiss handler asks the shared notification service to remove the
 * notification item bound to it.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using StartTooler.Services;

namespace StartTooler.Views;

public partial class NotificationCard : UserControl
{
    public NotificationCard()
    {
        InitializeComponent(true);
    }

    private void OnDismissClick(object? sender, RoutedEventArgs e)
    {
        // A null or non-notification DataContext makes the click do nothing.
        if (DataContext is NotificationItem item)
            NotificationService.Current.Dismiss(item);
    }
}
