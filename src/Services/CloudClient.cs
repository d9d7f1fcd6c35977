/*
 * Talks HTTP to one server that stores project files, keeps a trash of deleted ones and runs AI
 * analysis on images. Every call builds its URL from the address delegate at call time, so a
 * changed setting applies to the next request. All calls share one static HttpClient. Listing and
 * mutating calls throw on a failed status, while PingAsync reduces any of the caught failures to
 * false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

namespace StartTooler.Services;

public record CloudFile(string Name, long Size, long Modified);

public record CloudTrashFile(string Name, long Size, long DeletedAt);

public record AiResult(List<string> Tags, int Score);

/// <summary>
/// Client of the cloud store and the AI tagging service, both at the address in Settings.
/// {name} is the file's path relative to the project folder.
/// </summary>
public class CloudClient
{
    /// <summary>
    /// This client is shared by all instances; its five-minute timeout bounds every request, large
    /// uploads and downloads included.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(5) };
    private readonly Func<string> _address;

    public CloudClient(Func<string> address) => _address = address;

    private string Url(string path) => _address().TrimEnd('/') + path;

    /// <summary>
    /// Escapes each path segment but keeps the separators: "trip/a b.jpg" becomes "trip/a%20b.jpg".
    /// </summary>
    private static string Escape(string name) => string.Join("/", name.Split('/').Select(Uri.EscapeDataString));

    public async Task<bool> PingAsync()
    {
        try
        {
            // The three-second token bounds the ping independently of the client timeout; a
            // malformed address shows up as UriFormatException or InvalidOperationException and
            // also yields false.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            using var response = await Http.GetAsync(Url("/api/ping"), cts.Token);
            return response.IsSuccessStatusCode;
        }
        catch (Exception e) when (e is HttpRequestException or OperationCanceledException or UriFormatException or InvalidOperationException)
        {
            return false;
        }
    }

    public async Task<List<CloudFile>> ListAsync()
        => await Http.GetFromJsonAsync<List<CloudFile>>(Url("/api/files")) ?? new();

    public async Task UploadAsync(string name, string localPath, CancellationToken token = default)
    {
        await using var stream = File.OpenRead(localPath);
        using var content = new StreamContent(stream);
        // Sends the local file's last write time, taken in UTC and converted to Unix milliseconds,
        // in the X-Modified header.
        content.Headers.Add("X-Modified", new DateTimeOffset(File.GetLastWriteTimeUtc(localPath)).ToUnixTimeMilliseconds().ToString());
        using var response = await Http.PutAsync(Url("/api/files/" + Escape(name)), content, token);
        response.EnsureSuccessStatusCode();
    }

    public async Task DownloadAsync(string name, string localPath, CancellationToken token = default)
    {
        using var response = await Http.GetAsync(Url("/api/files/" + Escape(name)), token);
        response.EnsureSuccessStatusCode();
        // Parent folders are created before writing, and File.Create overwrites any file already
        // at the path.
        Directory.CreateDirectory(Path.GetDirectoryName(localPath)!);
        await using var file = File.Create(localPath);
        await response.Content.CopyToAsync(file, token);
    }

    public async Task DeleteAsync(string name)
        => (await Http.DeleteAsync(Url("/api/files/" + Escape(name)))).EnsureSuccessStatusCode();

    public async Task<List<CloudTrashFile>> ListTrashAsync()
        => await Http.GetFromJsonAsync<List<CloudTrashFile>>(Url("/api/trash")) ?? new();

    public async Task RestoreAsync(string name)
        => (await Http.PostAsync(Url("/api/trash/" + Escape(name) + "/restore"), null)).EnsureSuccessStatusCode();

    public async Task PurgeAsync(string name)
        => (await Http.DeleteAsync(Url("/api/trash/" + Escape(name)))).EnsureSuccessStatusCode();

    public async Task<AiResult> AnalyzeAsync(string localPath, CancellationToken token = default)
    {
        // The whole file is read into memory and posted as the raw body; an empty JSON reply
        // raises HttpRequestException.
        using var content = new ByteArrayContent(await File.ReadAllBytesAsync(localPath, token));
        using var response = await Http.PostAsync(Url("/api/ai/analyze"), content, token);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<AiResult>(token) ?? throw new HttpRequestException("AI 服务返回为空");
    }
}
