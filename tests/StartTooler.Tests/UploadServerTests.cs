/*
 * Exercises the built-in upload server through the main view model. Started on a free port, it
 * serves a page with a form and accepts a multipart post; the posted file is written into the
 * project folder and recorded in ReceivedFiles. Stopping the server releases the port, and a port
 * that is already in use leaves the server off with a message.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Avalonia.Headless.XUnit;

namespace StartTooler.Tests;

public class UploadServerTests
{
    [AvaloniaFact]
    public async Task A_posted_file_lands_in_the_project_and_the_received_list_and_stop_frees_the_port()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        var main = await env.MainAsync();
        var server = main.UploadServer;
        // The preset's port becomes server.Port, which the requests below use.
        server.SelectPresetCommand.Execute(TestEnv.FreePort());
        server.ToggleServerCommand.Execute(null);
        Assert.True(server.IsRunning);
        Assert.Equal("停止服务", server.ServerActionText);
        Assert.Contains("运行中", main.ServiceStatusText);

        var bytes = new byte[] { 1, 2, 3, 4, 5, 200 };
        using var http = new HttpClient();
        Assert.Contains("<form", await http.GetStringAsync($"http://127.0.0.1:{server.Port}/"));
        // The part is named "files" and carries "phone.jpg" as its file name, which is what the
        // project file and the received entry are checked against.
        using var form = new MultipartFormDataContent { { new ByteArrayContent(bytes), "files", "phone.jpg" } };
        (await http.PostAsync($"http://127.0.0.1:{server.Port}/", form)).EnsureSuccessStatusCode();
        // The received list may update after the response arrives, so this polls for up to about
        // one second.
        for (var i = 0; i < 100 && server.ReceivedFiles.Count == 0; i++)
            await Task.Delay(10);

        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(env.Project, "phone.jpg")));
        var received = Assert.Single(server.ReceivedFiles);
        Assert.Equal(("phone.jpg", 6L, true), (received.FileName, received.Size, received.IsCompleted));

        server.ToggleServerCommand.Execute(null);
        Assert.False(server.IsRunning);
        // Binding the same port again would throw if the stopped server were still holding it.
        var listener = new TcpListener(IPAddress.Any, server.Port);
        listener.Start();
        listener.Stop();
    }

    [AvaloniaFact]
    public async Task A_port_in_use_gives_a_message_and_the_server_stays_off()
    {
        await using var env = await TestEnv.StartAsync(cloud: false);
        var server = (await env.MainAsync()).UploadServer;
        // Port 0 gets a free port from the OS, and the started listener keeps it occupied.
        var busy = new TcpListener(IPAddress.Any, 0);
        busy.Start();
        server.Port = ((IPEndPoint)busy.LocalEndpoint).Port;

        server.ToggleServerCommand.Execute(null);

        Assert.False(server.IsRunning);
        Assert.Contains($"无法打开端口 {server.Port}", server.Message);
        // The listener is stopped only after the assertions, so the port stays busy for the whole
        // toggle attempt.
        busy.Stop();
    }
}
