using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace StartTooler.Services;

public class FileMeta
{
    public List<string> Tags { get; set; } = new();

    public int? Score { get; set; }
}

public class TrashEntry
{
    /// <summary>Where the file stood, relative to the project folder, with '/' separators.</summary>
    public string RelativePath { get; set; } = "";

    /// <summary>Name of the local copy inside the trash folder; null when only the cloud had it.</summary>
    public string? StoredName { get; set; }

    public long Size { get; set; }

    public long DeletedAt { get; set; }
}

/// <summary>
/// The project's own data: tags and scores by relative path, and the local trash. Kept in one
/// JSON file inside the project's data folder, which the scan skips.
/// </summary>
public class ProjectStore
{
    public const string DataFolderName = ".starttooler";

    [JsonIgnore]
    public string ProjectPath { get; private set; } = "";

    public Dictionary<string, FileMeta> Files { get; set; } = new();

    public List<TrashEntry> Trash { get; set; } = new();

    [JsonIgnore]
    public string DataFolder => Path.Combine(ProjectPath, DataFolderName);

    [JsonIgnore]
    public string TrashFolder => Path.Combine(DataFolder, "trash");

    private string MetadataFile => Path.Combine(DataFolder, "metadata.json");

    public static ProjectStore Load(string projectPath)
    {
        var file = Path.Combine(projectPath, DataFolderName, "metadata.json");
        var store = File.Exists(file)
            ? JsonSerializer.Deserialize<ProjectStore>(File.ReadAllText(file)) ?? new ProjectStore()
            : new ProjectStore();
        store.ProjectPath = projectPath;
        return store;
    }

    public FileMeta Meta(string relativePath)
    {
        if (!Files.TryGetValue(relativePath, out var meta))
            Files[relativePath] = meta = new FileMeta();
        return meta;
    }

    public void Save()
    {
        Directory.CreateDirectory(DataFolder);
        File.WriteAllText(MetadataFile, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
    }

    public static string ToRelative(string projectPath, string fullPath)
        => Path.GetRelativePath(projectPath, fullPath).Replace('\\', '/');

    public static string ToFull(string projectPath, string relativePath)
        => Path.Combine(projectPath, relativePath.Replace('/', Path.DirectorySeparatorChar));

    public static long NowMs() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
}
