/*
 * Stand-in for the studio's cross-sell server: serves the mockserver/ folder (the cross-sell
 * config and a portrait and a landscape placeholder ad image per app) over HTTP on 127.0.0.1 at
 * a free port, writing its own address into the config's image URLs as it serves it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class CrossSellMockServer : IDisposable
{
    const string PlaceholderHost = "http://studio.example";

    readonly HttpListener m_listener = new HttpListener();
    readonly string m_root = Path.Combine(AppContext.BaseDirectory, "mockserver");

    public CrossSellMockServer()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Address = "http://127.0.0.1:" + port;
        m_listener.Prefixes.Add(Address + "/");
        m_listener.Start();
        Task.Run(Serve);
    }

    public string Address { get; }

    /// <summary>The config's URL; it contains /mockserver, so the game fetches it as given.</summary>
    public string ConfigUrl { get { return Address + "/mockserver/OGCrossSellConfig.xml"; } }

    async Task Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await m_listener.GetContextAsync(); }
            catch (Exception) { return; }
            string path = context.Request.Url.AbsolutePath;
            string file = path.StartsWith("/mockserver/") ? Path.Combine(m_root, path.Substring("/mockserver/".Length)) : null;
            if (file == null || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                continue;
            }
            byte[] body = File.ReadAllBytes(file);
            if (file.EndsWith(".xml"))
            {
                body = Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace(PlaceholderHost, Address));
            }
            context.Response.Close(body, false);
        }
    }

    public void Dispose() { m_listener.Close(); }
}
