using System;
using System.Collections.Concurrent;
using System.IO;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using StartTooler.Data;

namespace StartTooler.Converters;

public static class LightboxConverters
{
    private static readonly ConcurrentDictionary<(string, DateTime), Bitmap> Thumbnails = new();

    /// <summary>A file path to a thumbnail 320 pixels wide; null for a missing or unreadable file.</summary>
    public static readonly IValueConverter FilePathToBitmap =
        new FuncValueConverter<string?, Bitmap?>(path => LoadThumbnail(path));

    /// <summary>A MediaFile to its full-size image, for the compare window.</summary>
    public static readonly IValueConverter MediaFileToOriginalBitmap =
        new FuncValueConverter<MediaFile?, Bitmap?>(file => Load(file?.FilePath, null));

    public static Bitmap? LoadThumbnail(string? path)
    {
        if (path == null || !File.Exists(path))
            return null;
        var key = (path, File.GetLastWriteTimeUtc(path));
        if (Thumbnails.TryGetValue(key, out var cached))
            return cached;
        var bitmap = Load(path, 320);
        if (bitmap != null)
            Thumbnails[key] = bitmap;
        return bitmap;
    }

    private static Bitmap? Load(string? path, int? width)
    {
        if (path == null || !File.Exists(path))
            return null;
        try
        {
            using var stream = File.OpenRead(path);
            return width is { } w ? Bitmap.DecodeToWidth(stream, w) : new Bitmap(stream);
        }
        catch (Exception)
        {
            // A file that is not an image Avalonia can decode shows no picture.
            return null;
        }
    }
}
