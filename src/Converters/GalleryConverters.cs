/*
 * Converters for gallery bindings: scan progress to a grid column width, and a file's sync status
 * to a themed brush and a tooltip.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using StartTooler.Data;

namespace StartTooler.Converters;

public static class ScanProgressConverters
{
    /// <summary>(Processed, Total) to the star width of the filled column; the other column is 1*.</summary>
    public static readonly IMultiValueConverter ProgressWidth = new FuncMultiValueConverter<object?, GridLength>(values =>
    {
        var list = new List<object?>(values);
        if (list.Count < 2 || list[0] is not int processed || list[1] is not int total || total <= 0)
            return new GridLength(0, GridUnitType.Star);
        // The filled column gets r/(1-r) stars against the other column's 1, so it takes exactly r
        // of the width: 25 of 100 gives 0.25/0.75 = 0.333* and a quarter of the bar. The 0.999 cap
        // keeps a finished scan from dividing by zero, giving 999* against 1*.
        var ratio = Math.Min((double)processed / total, 0.999);
        return new GridLength(ratio / (1 - ratio), GridUnitType.Star);
    });
}

public class SyncStatusToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var key = value switch
        {
            SyncStatus.Synced => "StatusIcon.Synced",
            SyncStatus.RemoteOnly => "StatusIcon.RemoteOnly",
            _ => "StatusIcon.LocalOnly",
        };
        // Any status other than Synced or RemoteOnly, null included, uses the LocalOnly key; with
        // no application or no such brush resource the result is gray.
        return Avalonia.Application.Current?.FindResource(key) as IBrush ?? Brushes.Gray;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}

public class SyncStatusToTooltipConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        SyncStatus.Synced => "已上传且本地存在",
        SyncStatus.RemoteOnly => "已上传但本地不存在",
        _ => "未上传",
    };

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
