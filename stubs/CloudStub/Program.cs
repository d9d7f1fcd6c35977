// STAND-IN: this small server stands in for the maker's cloud store and AI tagging service,
// which cannot be had here. It binds to 127.0.0.1 only and keeps its files in a folder it is given.
//   dotnet run --project stubs/CloudStub -- --port 5280 --data /tmp/cloud
// Files: GET /api/ping, GET /api/files, PUT|GET|DELETE /api/files/{name}; trash: GET /api/trash,
// POST /api/trash/{name}/restore, DELETE /api/trash/{name}; AI: POST /api/ai/analyze (image bytes in,
// tags and a 0..100 score out, computed from the image's pixels).
using System.Text.Json;
using SkiaSharp;

namespace CloudStub;

public static class CloudStubServer
{
    public static void Main(string[] args)
    {
        string Arg(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
        Create(int.Parse(Arg("--port", "5280")), Arg("--data", Path.Combine(Path.GetTempPath(), "starttooler-cloud"))).Run();
    }

    public record TrashItem(string Name, long Size, long DeletedAt);

    public static WebApplication Create(int port, string dataFolder)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        // Subframes are often larger than the server's default 30 MB request body limit.
        builder.WebHost.ConfigureKestrel(options => options.Limits.MaxRequestBodySize = null);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var files = Path.Combine(dataFolder, "files");
        var trash = Path.Combine(dataFolder, "trash");
        var trashIndex = Path.Combine(dataFolder, "trash.json");
        Directory.CreateDirectory(files);
        Directory.CreateDirectory(trash);
        var gate = new object();

        List<TrashItem> ReadTrash() => File.Exists(trashIndex)
            ? JsonSerializer.Deserialize<List<TrashItem>>(File.ReadAllText(trashIndex))!
            : new List<TrashItem>();
        void WriteTrash(List<TrashItem> items) => File.WriteAllText(trashIndex, JsonSerializer.Serialize(items));
        // The name is a relative path; one that climbs out of the folder is refused.
        string? PathIn(string root, string name)
        {
            var full = Path.GetFullPath(Path.Combine(root, name));
            return full.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar) ? full : null;
        }
        void MoveFile(string from, string to)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(to)!);
            File.Move(from, to, true);
        }

        app.MapGet("/api/ping", () => Results.Ok(new { ok = true }));

        app.MapGet("/api/files", () => Directory.EnumerateFiles(files, "*", SearchOption.AllDirectories)
            .Select(f => new
            {
                name = Path.GetRelativePath(files, f).Replace('\\', '/'),
                size = new FileInfo(f).Length,
                modified = new DateTimeOffset(File.GetLastWriteTimeUtc(f)).ToUnixTimeMilliseconds(),
            }));

        app.MapPut("/api/files/{**name}", async (string name, HttpRequest request) =>
        {
            if (PathIn(files, name) is not { } path)
                return Results.BadRequest();
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            await using (var file = File.Create(path))
                await request.Body.CopyToAsync(file);
            if (long.TryParse(request.Headers["X-Modified"], out var ms))
                File.SetLastWriteTimeUtc(path, DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime);
            return Results.Ok();
        });

        app.MapGet("/api/files/{**name}", (string name) =>
            PathIn(files, name) is { } path && File.Exists(path)
                ? Results.File(path, "application/octet-stream")
                : Results.NotFound());

        app.MapDelete("/api/files/{**name}", (string name) =>
        {
            if (PathIn(files, name) is not { } path || !File.Exists(path))
                return Results.NotFound();
            lock (gate)
            {
                var items = ReadTrash();
                items.RemoveAll(t => t.Name == name);
                items.Add(new TrashItem(name, new FileInfo(path).Length, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()));
                MoveFile(path, PathIn(trash, name)!);
                WriteTrash(items);
            }
            return Results.Ok();
        });

        app.MapGet("/api/trash", () => { lock (gate) return ReadTrash(); });

        app.MapPost("/api/trash/{**name}", (string name) =>
        {
            if (!name.EndsWith("/restore"))
                return Results.NotFound();
            name = name[..^"/restore".Length];
            lock (gate)
            {
                var items = ReadTrash();
                if (items.RemoveAll(t => t.Name == name) == 0 || PathIn(trash, name) is not { } stored)
                    return Results.NotFound();
                MoveFile(stored, PathIn(files, name)!);
                WriteTrash(items);
            }
            return Results.Ok();
        });

        app.MapDelete("/api/trash/{**name}", (string name) =>
        {
            lock (gate)
            {
                var items = ReadTrash();
                if (items.RemoveAll(t => t.Name == name) == 0 || PathIn(trash, name) is not { } stored)
                    return Results.NotFound();
                File.Delete(stored);
                WriteTrash(items);
            }
            return Results.Ok();
        });

        app.MapPost("/api/ai/analyze", async (HttpRequest request) =>
        {
            using var buffer = new MemoryStream();
            await request.Body.CopyToAsync(buffer);
            using var bitmap = SKBitmap.Decode(buffer.ToArray());
            return bitmap == null ? Results.BadRequest("not an image") : Results.Ok(Analyze(bitmap));
        });
        return app;
    }

    /// <summary>
    /// Score from sharpness (the variance of the Laplacian of the grey image); tags from brightness,
    /// colour cast and sharpness.
    /// </summary>
    public static object Analyze(SKBitmap bitmap)
    {
        var step = Math.Max(1, Math.Max(bitmap.Width, bitmap.Height) / 512);
        int w = bitmap.Width / step, h = bitmap.Height / step;
        var grey = new double[w, h];
        double r = 0, g = 0, b = 0;
        for (var y = 0; y < h; y++)
            for (var x = 0; x < w; x++)
            {
                var c = bitmap.GetPixel(x * step, y * step);
                r += c.Red; g += c.Green; b += c.Blue;
                grey[x, y] = (0.299 * c.Red + 0.587 * c.Green + 0.114 * c.Blue) / 255;
            }
        double sum = 0, sumSq = 0;
        var n = 0;
        for (var y = 1; y < h - 1; y++)
            for (var x = 1; x < w - 1; x++)
            {
                var lap = grey[x - 1, y] + grey[x + 1, y] + grey[x, y - 1] + grey[x, y + 1] - 4 * grey[x, y];
                sum += lap; sumSq += lap * lap; n++;
            }
        var variance = n == 0 ? 0 : sumSq / n - (sum / n) * (sum / n);
        var score = (int)Math.Round(100 * (1 - Math.Exp(-Math.Sqrt(Math.Max(variance, 0)) * 8)));
        var pixels = (double)w * h;
        var brightness = (r + g + b) / 3 / 255 / pixels;
        var tags = new List<string> { brightness < 0.2 ? "暗场" : brightness > 0.6 ? "明亮" : "中间调" };
        var max = Math.Max(r, Math.Max(g, b));
        if (max > 1.15 * (r + g + b - max) / 2)
            tags.Add(max == r ? "偏红" : max == g ? "偏绿" : "偏蓝");
        tags.Add(score >= 60 ? "清晰" : score < 30 ? "模糊" : "一般");
        return new { tags, score };
    }
}
