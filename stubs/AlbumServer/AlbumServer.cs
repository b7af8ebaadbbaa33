// Stand-in of the album server: HTTP on 127.0.0.1 that stores each picture it receives in a
// folder (POST /pictures?name=NAME) and answers with what it stored; GET /pictures/NAME gives it back.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;

namespace AlbumServer
{
    public class AlbumServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;

        public AlbumServer(string folder, int port = 0)
        {
            _folder = Directory.CreateDirectory(folder).FullName;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Address);
            _listener.Start();
            Task.Run(Serve);
        }

        public string Address { get; }

        /// <summary>The names stored, in the order they arrived.</summary>
        public ConcurrentQueue<string> Stored { get; } = new ConcurrentQueue<string>();

        public static void Main(string[] args)
        {
            using (var server = new AlbumServer(args.Length > 0 ? args[0] : "album-server", args.Length > 1 ? int.Parse(args[1]) : 5080))
            {
                Console.WriteLine($"album server on {server.Address}, storing in {server._folder}; Enter stops it");
                Console.ReadLine();
            }
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); } catch (Exception) { return; }
                var request = context.Request;
                var response = context.Response;
                var name = Path.GetFileName(request.HttpMethod == "POST" ? request.QueryString["name"] ?? "" : request.Url.AbsolutePath);
                var file = Path.Combine(_folder, name);
                if (request.HttpMethod == "POST" && name != "")
                {
                    using (var stream = File.Create(file))
                        await request.InputStream.CopyToAsync(stream);
                    Stored.Enqueue(name);
                    var answer = JsonSerializer.SerializeToUtf8Bytes(new { name, size = new FileInfo(file).Length });
                    response.ContentType = "application/json";
                    await response.OutputStream.WriteAsync(answer, 0, answer.Length);
                }
                else if (request.HttpMethod == "GET" && File.Exists(file))
                {
                    var bytes = File.ReadAllBytes(file);
                    await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
                response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
