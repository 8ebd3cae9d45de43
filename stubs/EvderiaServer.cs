// Stand-in for the manufacturer's download and statistics servers, for the tests: an
// HttpListener on 127.0.0.1. A GET of /package.zip answers a zip of the folder the test made;
// any other GET answers the AppInstallInfo XML naming that package; every POST is recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class EvderiaServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly string _packageFolder;
    private readonly string _version;

    public string Url { get; }

    /// <summary>
    /// Path and form body of each POST, in order.
    /// </summary>
    public List<(string Path, string Body)> Posts { get; } = new List<(string Path, string Body)>();

    public EvderiaServer(string packageFolder, string version)
    {
        _packageFolder = packageFolder;
        _version = version;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(Url);
        _listener.Start();
        Task.Run(ServeAsync);
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            var context = await _listener.GetContextAsync();
            var request = context.Request;
            var answer = new byte[0];
            if (request.HttpMethod == "POST")
            {
                using (var reader = new StreamReader(request.InputStream))
                {
                    var body = reader.ReadToEnd();
                    lock (Posts)
                    {
                        Posts.Add((request.Url.AbsolutePath, body));
                    }
                }
            }
            else if (request.Url.AbsolutePath == "/package.zip")
            {
                var zipPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
                ZipFile.CreateFromDirectory(_packageFolder, zipPath);
                answer = File.ReadAllBytes(zipPath);
                File.Delete(zipPath);
            }
            else
            {
                answer = Encoding.UTF8.GetBytes($"<AppInstallInfo><Version>{_version}</Version><Url>{Url}package.zip</Url></AppInstallInfo>");
            }
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
