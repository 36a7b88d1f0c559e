// Web-server stand-in for the studio's servers (remote config, tag files, campaigns, icons, the game's
// upload endpoint): an HttpListener on 127.0.0.1. GET serves files from a folder (a file named with the
// query, e.g. "lookup?id=1", is served first); POST stores the body under the same path. Point the code at it with UNITY_WWW_REDIRECT = Url.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityHost
{
    public sealed class WebServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string Folder { get; private set; }
        public string Url { get; private set; }

        public WebServer(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = Path.Combine(Folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
            string withQuery = path + Uri.UnescapeDataString(context.Request.Url.Query);
            if (File.Exists(withQuery)) path = withQuery;
            HttpListenerResponse response = context.Response;
            try
            {
                if (context.Request.HttpMethod == "POST")
                {
                    // The whole body is read before the answer, so that a failed store still answers 500.
                    MemoryStream body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, body.ToArray());
                }
                else if (File.Exists(path))
                {
                    byte[] data = File.ReadAllBytes(path);
                    response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
