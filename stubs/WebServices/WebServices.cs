// Stand-in for the outside web services that ADManager and TimeHandler ask: icanhazip.com (the caller's IP),
// ip-api.com/xml/IP (its location), www.microsoft.com (a Date header) and www.hko.gov.hk's time5a.pr ("0=" + Unix ms).
// A small HTTP server on a free local port, reached through the proxy setting; it answers from the request and the
// present time. The tests start it; stopped, or not started, requests fail as they do with no network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class WebServices
{
    public static readonly Dictionary<string, (string Country, string Code)> Countries = new Dictionary<string, (string, string)>();
    public static readonly HashSet<string> Unreachable = new HashSet<string>();   // hosts that answer nothing
    static readonly int port = FreePort();
    static TcpListener listener;

    static WebServices() => WebRequest.DefaultWebProxy = HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        try { return ((IPEndPoint)l.LocalEndpoint).Port; } finally { l.Stop(); }
    }

    public static void Start()
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _ = Serve(listener);
    }

    public static void Stop()
    {
        listener?.Stop();
        listener = null;
    }

    static async Task Serve(TcpListener l)
    {
        while (true)
        {
            TcpClient client;
            try { client = await l.AcceptTcpClientAsync(); } catch (Exception) { return; }
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream);
                var uri = new Uri((await reader.ReadLineAsync()).Split(' ')[1]);   // GET http://host/path HTTP/1.1
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                if (Unreachable.Contains(uri.Host)) continue;
                var caller = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
                var ip = uri.Segments[uri.Segments.Length - 1];
                var body = uri.Host switch
                {
                    "icanhazip.com" => caller + "\n",
                    "ip-api.com" => Countries.TryGetValue(ip, out var c)
                        ? "<query><status>success</status><country>" + c.Country + "</country><countryCode>" + c.Code + "</countryCode><query>" + ip + "</query></query>"
                        : "<query><status>fail</status><message>reserved range</message><query>" + ip + "</query></query>",
                    "www.hko.gov.hk" => "0=" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    _ => "",
                };
                var bytes = Encoding.UTF8.GetBytes(body);
                var head = "HTTP/1.1 200 OK\r\nDate: " + DateTime.UtcNow.ToString("r") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
                    + bytes.Length + "\r\nConnection: close\r\n\r\n";
                await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
                await stream.WriteAsync(bytes);
            }
        }
    }
}
