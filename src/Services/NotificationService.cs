/*
 * Keeps the notifications raised by the app. A process-wide service holds the toasts on screen and
 * a newest-first history. Items expose an observable title, body, type and progress, and a
 * converter maps each type to a brush.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace StartTooler.Services;

public enum NotificationType
{
    Info,
    Success,
    Warning,
    Error,
}

public partial class NotificationItem : ObservableObject
{
    [ObservableProperty]
    private string _title = "";

    [ObservableProperty]
    private string? _body;

    [ObservableProperty]
    private NotificationType _type;

    /// <summary>0..1 while a batch runs; null hides the progress bar.</summary>
    [ObservableProperty]
    private double? _progress;
}

/// <summary>
/// Toasts shown now (Items) and every notification shown since start (History).
/// </summary>
public class NotificationService
{
    public static NotificationService Current { get; } = new();

    public ObservableCollection<NotificationItem> Items { get; } = new();

    public ObservableCollection<NotificationItem> History { get; } = new();

    public NotificationItem Show(string title, string? body = null, NotificationType type = NotificationType.Info, double? progress = null)
    {
        var item = new NotificationItem { Title = title, Body = body, Type = type, Progress = progress };
        // The same item goes into both lists, so later changes to its Progress or text show in the
        // toast and in the history alike. It is returned so the caller can update or dismiss it.
        Items.Add(item);
        History.Insert(0, item);
        return item;
    }

    /// <summary>
    /// Removes the toast only; History keeps the item.
    /// </summary>
    public void Dismiss(NotificationItem item) => Items.Remove(item);
}

public class NotificationTypeToBrushConverter : IValueConverter
{
    public static NotificationTypeToBrushConverter Instance { get; } = new();

    /// <summary>
    /// Info, and any value that is not a NotificationType, get DeepSkyBlue.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        NotificationType.Success => Brushes.MediumSeaGreen,
        NotificationType.Warning => Brushes.Orange,
        NotificationType.Error => Brushes.IndianRed,
        _ => Brushes.DeepSkyBlue,
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
