/*
 * Loads and saves the user's settings as JSON in a StartTooler folder under the roaming
 * application data directory.
 */
using System;
using System.IO;
using System.Text.Json;

namespace StartTooler.Services;

/// <summary>
/// The user's settings, kept as JSON in the user's config folder.
/// </summary>
public class AppSettings
{
    public string? ProjectPath { get; set; }

    public string CloudServerAddress { get; set; } = "http://127.0.0.1:5280";

    /// <summary>
    /// DoNotVerify returns the path even when the folder does not exist yet; Save creates it.
    /// </summary>
    public static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "StartTooler", "settings.json");

    public static AppSettings Load()
    {
        try
        {
            // A missing file, a file holding JSON null, or malformed JSON all give defaults; read
            // errors other than JsonException propagate.
            if (File.Exists(FilePath))
                return JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(FilePath)) ?? new AppSettings();
        }
        catch (JsonException)
        {
        }
        return new AppSettings();
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
    }
}
