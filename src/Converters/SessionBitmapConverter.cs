/*
 * Turns a bound file path into a thumbnail via LightboxConverters.LoadThumbnail, remembering each
 * path's result, null included, in a dictionary owned by this converter instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;

namespace StartTooler.Converters;

/// <summary>
/// File path to thumbnail, cached for the life of this converter (one view's session).
/// </summary>
public class SessionBitmapConverter : IValueConverter
{
    private readonly Dictionary<string, Bitmap?> _cache = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Null or any non-string value yields no image.
        if (value is not string path)
            return null;
        // Keyed by path alone, not write time, so this instance keeps returning its first result
        // for a path even after the file changes.
        if (!_cache.TryGetValue(path, out var bitmap))
            _cache[path] = bitmap = LightboxConverters.LoadThumbnail(path);
        return bitmap;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
