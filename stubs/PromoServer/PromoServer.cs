// Stand-in for the cross-promotion storage server: a tiny HTTP file server on 127.0.0.1 serving one folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public class PromoServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string root;

    public int Port { get; private set; }

    // Serves folder on a free loopback port.
    public PromoServer(string folder)
    {
        root = Path.GetFullPath(folder) + Path.DirectorySeparatorChar;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/')));
            if (path.StartsWith(root) && File.Exists(path))
            {
                byte[] b = File.ReadAllBytes(path);
                ctx.Response.ContentLength64 = b.Length;
                ctx.Response.OutputStream.Write(b, 0, b.Length);
            }
            else
            {
                ctx.Response.StatusCode = 404;
            }
            ctx.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
