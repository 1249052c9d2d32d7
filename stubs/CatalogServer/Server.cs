// Working replacement of the app's web services (the app's own catalog site and the Zune
// marketplace catalog) for local runs: a small HTTP/1.1 server on 127.0.0.1 that the app reaches
// as its HTTP proxy.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace CatalogServer
{
    public class Server : IDisposable
    {
        readonly string _dataFile;
        readonly object _dataLock = new object();
        readonly List<string> _requests = new List<string>();
        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        Catalog _catalog;
        (DateTime, long) _stamp;
        TcpListener _listener;

        /// <summary>Votes counted since the start, by own-site app id.</summary>
        internal readonly ConcurrentDictionary<string, int> Votes = new ConcurrentDictionary<string, int>();

        /// <param name="dataFile">The catalog data file; null takes catalog.xml beside the assembly.</param>
        public Server(string dataFile = null) =>
            _dataFile = Path.GetFullPath(dataFile ?? Path.Combine(AppContext.BaseDirectory, "catalog.xml"));

        public int Port { get; private set; }

        /// <summary>The absolute URLs received, in order.</summary>
        public IReadOnlyList<string> Requests { get { lock (_requests) return _requests.ToArray(); } }

        /// <summary>Reads the data, listens on 127.0.0.1 and returns the port bound (0 takes a free one).</summary>
        public int Start(int port = 0)
        {
            Data();
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = Task.Run(AcceptLoop);
            return Port;
        }

        public void Dispose()
        {
            _cts.Cancel();
            _listener?.Stop();
        }

        /// <summary>The catalog, read again whenever the data file's modification time or size changed.</summary>
        internal Catalog Data()
        {
            lock (_dataLock)
            {
                var info = new FileInfo(_dataFile);
                var stamp = (info.LastWriteTimeUtc, info.Exists ? info.Length : -1);
                if (_catalog == null || stamp != _stamp)
                {
                    try
                    {
                        _catalog = Catalog.Load(_dataFile);
                        _stamp = stamp;
                    }
                    catch (Exception e) when (_catalog != null && (e is XmlException || e is IOException))
                    {
                        // A file caught half-written keeps the last good data; it is tried again next time.
                    }
                }
                return _catalog;
            }
        }

        async Task AcceptLoop()
        {
            while (!_cts.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync(_cts.Token);
                }
                catch (Exception)
                {
                    break;
                }
                _ = Task.Run(() => Handle(client));
            }
        }

        async Task Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    using var timeout = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token);
                    timeout.CancelAfter(TimeSpan.FromSeconds(30));
                    string head = await ReadHead(stream, timeout.Token);
                    if (head == null)
                        return;
                    string[] lines = head.Split("\r\n");
                    string[] parts = lines[0].Split(' ');
                    Reply reply;
                    if (parts.Length < 2)
                        reply = Reply.Text(400, "bad request");
                    else
                    {
                        string url = AbsoluteUrl(parts[1], lines);
                        lock (_requests) _requests.Add(url);
                        try
                        {
                            reply = new Answers(Data(), Votes).Answer(url);
                        }
                        catch (Exception e)
                        {
                            reply = Reply.Text(500, e.Message);
                        }
                    }
                    string header = $"HTTP/1.1 {reply.Status} {Reason(reply.Status)}\r\nContent-Type: {reply.ContentType}\r\n" +
                        $"Content-Length: {reply.Body.Length}\r\nConnection: close\r\n\r\n";
                    await stream.WriteAsync(Encoding.ASCII.GetBytes(header), timeout.Token);
                    await stream.WriteAsync(reply.Body, timeout.Token);
                    await stream.FlushAsync(timeout.Token);
                    client.Client.Shutdown(SocketShutdown.Send);
                }
                catch (Exception)
                {
                    // The client went away or timed out: nothing to answer.
                }
            }
        }

        /// <summary>Reads up to the blank line that ends the request head; null when the client sent none.</summary>
        static async Task<string> ReadHead(NetworkStream stream, CancellationToken token)
        {
            var buffer = new List<byte>();
            var one = new byte[1];
            while (buffer.Count < 65536)
            {
                if (await stream.ReadAsync(one, token) == 0)
                    return null;
                buffer.Add(one[0]);
                int n = buffer.Count;
                if (n >= 4 && buffer[n - 4] == '\r' && buffer[n - 3] == '\n' && buffer[n - 2] == '\r' && buffer[n - 1] == '\n')
                    return Encoding.UTF8.GetString(buffer.ToArray(), 0, n - 4);
            }
            return null;
        }

        /// <summary>A proxy request names the absolute URL; an origin-form one is joined to its Host header.</summary>
        static string AbsoluteUrl(string target, string[] lines)
        {
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                return target;
            string host = lines.Skip(1)
                .Where(l => l.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                .Select(l => l.Substring(5).Trim()).FirstOrDefault() ?? "";
            return "http://" + host + target;
        }

        static string Reason(int status) =>
            status switch { 200 => "OK", 400 => "Bad Request", 404 => "Not Found", _ => "Internal Server Error" };
    }
}
