/*
 * Runs a small HTTP server on all host names for a port; it serves an upload form and stores
 * multipart-posted files in one folder. Start opens the listener and runs an accept loop on the
 * thread pool. Each request is handled on its own task, and SaveFilesAsync parses the body by
 * hand, raising FileStarted and FileCompleted per file. Those events therefore fire on thread-pool
 * threads, not the UI thread. Stop closes the listener, which ends the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace StartTooler.Services;

/// <summary>
/// The LAN upload server: GET / answers a page with an upload form; a multipart POST saves each
/// file into the target folder. Built on the runtime's HttpListener.
/// </summary>
public class LanUploadServer
{
    private const string Page = """
        <!DOCTYPE html><html><head><meta charset="utf-8"><meta name="viewport" content="width=device-width">
        <title>星助 上传</title></head><body><h2>上传照片到项目文件夹</h2>
        <form method="post" enctype="multipart/form-data"><input type="file" name="files" multiple>
        <button type="submit">上传</button></form></body></html>
        """;

    private readonly HttpListener _listener = new();
    private readonly string _folder;

    /// <summary>A file started to arrive (its name) / has been written whole (name, size).</summary>
    public event Action<string>? FileStarted;
    public event Action<string, long>? FileCompleted;

    public LanUploadServer(int port, string folder)
    {
        _folder = folder;
        _listener.Prefixes.Add($"http://*:{port}/");
    }

    /// <summary>Opens the port; throws HttpListenerException when it cannot.</summary>
    public void Start()
    {
        _listener.Start();
        _ = Task.Run(LoopAsync);
    }

    public void Stop() => _listener.Close();

    private async Task LoopAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception e) when (e is HttpListenerException or ObjectDisposedException or InvalidOperationException)
            {
                return;
            }
            // This task is not awaited, so a slow upload never holds up accepting the next
            // connection.
            _ = Task.Run(() => HandleAsync(context));
        }
    }

    private async Task HandleAsync(HttpListenerContext context)
    {
        var response = context.Response;
        try
        {
            var saved = 0;
            if (context.Request.HttpMethod == "POST")
                saved = await SaveFilesAsync(context.Request);
            // A POST replies with the form again, preceded by a line with the count of saved
            // files.
            var text = context.Request.HttpMethod == "POST" ? Page.Replace("<h2>", $"<p>已接收 {saved} 个文件</p><h2>") : Page;
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = "text/html; charset=utf-8";
            await response.OutputStream.WriteAsync(bytes);
        }
        catch (Exception e) when (e is IOException or FormatException or HttpListenerException)
        {
            // A parse or I/O failure turns into status 400; the finally block always closes the
            // response.
            response.StatusCode = 400;
        }
        finally
        {
            response.Close();
        }
    }

    private async Task<int> SaveFilesAsync(HttpListenerRequest request)
    {
        var type = request.ContentType ?? "";
        var at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (at < 0)
            throw new FormatException("not multipart");
        // With Content-Type "multipart/form-data; boundary=abc" the delimiter searched for is CRLF
        // then "--abc"; at + 9 skips "boundary=", and surrounding quotes are dropped.
        var boundary = Encoding.ASCII.GetBytes("\r\n--" + type[(at + 9)..].Trim('"'));
        using var buffer = new MemoryStream();
        // A CRLF is written ahead of the body so that the first delimiter, which sits at the very
        // start, matches the same CRLF-prefixed pattern as the rest.
        buffer.Write("\r\n"u8);
        await request.InputStream.CopyToAsync(buffer);
        var body = buffer.GetBuffer().AsMemory(0, (int)buffer.Length);

        var saved = 0;
        var start = body.Span.IndexOf(boundary);
        while (start >= 0)
        {
            // The + 2 skips the CRLF that ends the delimiter line. Each part then runs up to the
            // next CRLF-plus-delimiter, so its content excludes the trailing line break. After the
            // last part, the closing "--abc--" has no delimiter after it, and the loop ends.
            var partStart = start + boundary.Length + 2;
            if (partStart > body.Length)
                break;
            var next = body.Span[partStart..].IndexOf(boundary);
            if (next < 0)
                break;
            var part = body.Slice(partStart, next);
            start = partStart + next;
            var headerEnd = part.Span.IndexOf("\r\n\r\n"u8);
            if (headerEnd < 0)
                continue;
            var headers = Encoding.UTF8.GetString(part.Span[..headerEnd]);
            var name = FileNameOf(headers);
            if (string.IsNullOrEmpty(name))
                continue;
            FileStarted?.Invoke(name);
            var content = part[(headerEnd + 4)..];
            var path = StartTooler.ViewModels.GalleryViewModel.FreeName(Path.Combine(_folder, name));
            await File.WriteAllBytesAsync(path, content.ToArray());
            FileCompleted?.Invoke(name, content.Length);
            saved++;
        }
        return saved;
    }

    /// <summary>The filename of a part's Content-Disposition, quoted (browsers, curl) or not (HttpClient).</summary>
    private static string? FileNameOf(string headers)
    {
        const string key = "filename=";
        var at = headers.IndexOf(key, StringComparison.OrdinalIgnoreCase);
        if (at < 0)
            return null;
        var value = headers[(at + key.Length)..];
        value = value.StartsWith('"') ? value[1..value.IndexOf('"', 1)] : value.Split(';', '\r')[0].Trim();
        // Backslashes become slashes so that GetFileName cuts a client-side Windows path such as
        // C:\pics\a.jpg down to a.jpg on any platform.
        return Path.GetFileName(value.Replace('\\', '/'));
    }
}
