// Stand-in for the audio-ad servers and the cloud service (no real ones are reachable);
// written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AdServer
{
    /// <summary>
    /// A tiny HTTP/1.1 server on 127.0.0.1. It takes both proxy-form requests
    /// ("GET http://host/path?q HTTP/1.1", as sent when http_proxy points here) and origin-form
    /// requests ("GET /path HTTP/1.1" plus a Host header). One request per connection; every
    /// answer carries Content-Length and "Connection: close".
    /// </summary>
    public class StandInServer
    {
        private const int MaxHeaderBytes = 64 * 1024;
        private const int MaxBodyBytes = 1024 * 1024;
        private const int IoTimeoutMs = 10000;
        private const string TextType = "text/plain; charset=utf-8";

        private readonly TcpListener listener;
        private readonly string root;
        private readonly string rootFull;
        private readonly List<string> requests = new List<string>();
        private readonly object gate = new object();
        private volatile bool stopped;

        /// <summary>The port actually bound (useful when 0 was asked for).</summary>
        public int Port { get; private set; }

        /// <summary>The directory answers are served from (holds one folder per host).</summary>
        public string Root { get { return root; } }

        /// <summary>A snapshot copy of the request log, oldest first; safe to read from any thread.</summary>
        public List<string> Requests
        {
            get { lock (gate) { return new List<string>(requests); } }
        }

        /// <summary>The same snapshot as an array, e.g. "GET http://x.audioads.example/web/1.xml?preview=11 -> 200".</summary>
        public string[] Log()
        {
            lock (gate) { return requests.ToArray(); }
        }

        private StandInServer(string root, int port)
        {
            this.root = root;
            rootFull = Path.GetFullPath(root);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// Binds 127.0.0.1:port (0 picks a free port) and starts accepting in the background.
        /// root defaults to the www folder next to this assembly.
        /// </summary>
        public static StandInServer Start(string root = null, int port = 0)
        {
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(AppContext.BaseDirectory, "www");
            var server = new StandInServer(root, port);
            server.listener.Start();
            server.Port = ((IPEndPoint)server.listener.LocalEndpoint).Port;
            var thread = new Thread(server.AcceptLoop);
            thread.IsBackground = true;
            thread.Name = "StandInServer accept :" + server.Port;
            thread.Start();
            return server;
        }

        /// <summary>Stops listening; connections already accepted finish on their own.</summary>
        public void Stop()
        {
            if (stopped) return;
            stopped = true;
            try { listener.Stop(); } catch (Exception) { }
        }

        private void AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception e)
                {
                    if (stopped) return;
                    Console.Error.WriteLine("stand-in server: accept failed: " + e.Message);
                    Thread.Sleep(10);
                    continue;
                }
                // Async all the way, so many open connections never starve the thread pool
                // (tests often run this server and the HTTP client in one process).
                Task ignored = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            string logTarget = null;
            string method = "?";
            try
            {
                using (client)
                using (var timeout = new CancellationTokenSource(IoTimeoutMs))
                {
                    client.NoDelay = true;
                    NetworkStream stream = client.GetStream();
                    CancellationToken token = timeout.Token;

                    Head request = await ReadHeadAsync(stream, token).ConfigureAwait(false);
                    if (request == null)
                        return; // closed or idle before sending a byte (e.g. a spare pooled connection): nothing to log

                    string[] lines = request.Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] parts = lines[0].Split(' ');
                    if (parts.Length != 3 || !parts[2].StartsWith("HTTP/", StringComparison.Ordinal))
                    {
                        logTarget = lines[0];
                        Record("? " + logTarget + " -> 400");
                        await AnswerAsync(stream, false, 400, "Bad Request", TextType,
                            Encoding.UTF8.GetBytes("bad request line\n"), token).ConfigureAwait(false);
                        return;
                    }
                    method = parts[0];
                    string target = parts[1];

                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 1; i < lines.Length; i++)
                    {
                        int colon = lines[i].IndexOf(':');
                        if (colon > 0)
                            headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                    }

                    // Drain a request body (e.g. an empty form POST) so closing doesn't reset the connection.
                    string lengthText;
                    long length;
                    if (headers.TryGetValue("Content-Length", out lengthText)
                        && long.TryParse(lengthText, out length) && length > request.Extra.Length)
                        await DrainAsync(stream, Math.Min(length, MaxBodyBytes) - request.Extra.Length, token)
                            .ConfigureAwait(false);

                    string host, pathAndQuery;
                    int scheme = target.IndexOf("://", StringComparison.Ordinal);
                    if (scheme > 0 && !target.StartsWith("/", StringComparison.Ordinal))
                    {
                        // Absolute (proxy) form: http://host[:port]/path?query
                        string rest = target.Substring(scheme + 3);
                        int slash = rest.IndexOfAny(new[] { '/', '?', '#' });
                        host = slash < 0 ? rest : rest.Substring(0, slash);
                        pathAndQuery = slash < 0 ? "/" : rest.Substring(slash);
                        if (!pathAndQuery.StartsWith("/", StringComparison.Ordinal))
                            pathAndQuery = "/" + pathAndQuery;
                        logTarget = target;
                    }
                    else
                    {
                        // Origin form: /path?query plus a Host header.
                        string hostHeader;
                        headers.TryGetValue("Host", out hostHeader);
                        host = hostHeader ?? "";
                        pathAndQuery = target.StartsWith("/", StringComparison.Ordinal) ? target : "/" + target;
                        logTarget = "http://" + host + pathAndQuery;
                    }

                    host = StripPort(host).ToLowerInvariant();
                    string path = pathAndQuery;
                    int cut = path.IndexOfAny(new[] { '?', '#' });
                    if (cut >= 0) path = path.Substring(0, cut);

                    int status;
                    string reason, type;
                    byte[] body;
                    if (method == "CONNECT")
                    {
                        status = 405; reason = "Method Not Allowed"; type = TextType;
                        body = Encoding.UTF8.GetBytes("the stand-in server speaks plain http only\n");
                    }
                    else
                    {
                        string file = Resolve(host, path);
                        if (file != null)
                        {
                            status = 200; reason = "OK"; type = ContentType(file);
                            body = await File.ReadAllBytesAsync(file, token).ConfigureAwait(false);
                        }
                        else if (path.StartsWith("/track", StringComparison.Ordinal))
                        {
                            // A tracking hit: nothing to send back.
                            status = 200; reason = "OK"; type = TextType; body = new byte[0];
                        }
                        else
                        {
                            status = 404; reason = "Not Found"; type = TextType;
                            body = Encoding.UTF8.GetBytes("not found: " + host + path + "\n");
                        }
                    }

                    // Logged before answering, so a client that got its answer finds the line already there.
                    Record(method + " " + logTarget + " -> " + status);
                    await AnswerAsync(stream, method == "HEAD", status, reason, type, body, token).ConfigureAwait(false);
                    try { client.Client.Shutdown(SocketShutdown.Send); } catch (Exception) { }
                }
            }
            catch (Exception e)
            {
                // One broken connection must not take the server down.
                Console.Error.WriteLine("stand-in server: " + method + " " + (logTarget ?? "?")
                    + " failed: " + e.GetType().Name + ": " + e.Message);
            }
        }

        private void Record(string line)
        {
            lock (gate) { requests.Add(line); }
            Console.WriteLine(line);
        }

        /// <summary>root/host/path when it is an existing file inside root, else null.</summary>
        private string Resolve(string host, string path)
        {
            if (host.Length == 0 || host.IndexOfAny(new[] { '/', '\\' }) >= 0 || host == "." || host == "..")
                return null;
            string relative;
            try { relative = Uri.UnescapeDataString(path).TrimStart('/'); }
            catch (Exception) { return null; }
            if (relative.Length == 0) return null;
            string full = Path.GetFullPath(Path.Combine(rootFull, host, relative));
            string hostDir = Path.GetFullPath(Path.Combine(rootFull, host)) + Path.DirectorySeparatorChar;
            if (!full.StartsWith(hostDir, StringComparison.Ordinal)) return null;
            return File.Exists(full) ? full : null;
        }

        private static string StripPort(string host)
        {
            if (host.StartsWith("[", StringComparison.Ordinal))
            {
                int close = host.IndexOf(']');
                return close > 0 ? host.Substring(1, close - 1) : host;
            }
            int colon = host.LastIndexOf(':');
            return colon >= 0 ? host.Substring(0, colon) : host;
        }

        private static string ContentType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml": return "text/xml";
                case ".json":
                case "": return "application/json";
                case ".wav": return "audio/wav";
                case ".png": return "image/png";
                default: return "application/octet-stream";
            }
        }

        private static async Task AnswerAsync(Stream stream, bool headOnly, int status, string reason, string type,
            byte[] body, CancellationToken token)
        {
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(status).Append(' ').Append(reason).Append("\r\n");
            head.Append("Content-Type: ").Append(type).Append("\r\n");
            head.Append("Content-Length: ").Append(body.Length).Append("\r\n");
            head.Append("Connection: close\r\n");
            head.Append("Server: stand-in\r\n");
            head.Append("\r\n");
            byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
            byte[] all = headBytes;
            if (!headOnly && body.Length > 0)
            {
                all = new byte[headBytes.Length + body.Length];
                Buffer.BlockCopy(headBytes, 0, all, 0, headBytes.Length);
                Buffer.BlockCopy(body, 0, all, headBytes.Length, body.Length);
            }
            await stream.WriteAsync(all, 0, all.Length, token).ConfigureAwait(false);
            await stream.FlushAsync(token).ConfigureAwait(false);
        }

        private sealed class Head
        {
            public string Text;   // request line and headers, without the blank line
            public byte[] Extra;  // body bytes read past the headers
        }

        /// <summary>
        /// Reads up to the blank line ending the headers. Returns null when the peer closed or
        /// timed out before sending a single byte; throws when it stops inside the headers.
        /// </summary>
        private static async Task<Head> ReadHeadAsync(Stream stream, CancellationToken token)
        {
            var buffer = new MemoryStream();
            var chunk = new byte[4096];
            while (true)
            {
                int n;
                try
                {
                    n = await stream.ReadAsync(chunk, 0, chunk.Length, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    if (buffer.Length == 0) return null;
                    throw new IOException("timed out inside the request headers");
                }
                if (n <= 0)
                {
                    if (buffer.Length == 0) return null;
                    throw new IOException("connection closed inside the request headers");
                }
                buffer.Write(chunk, 0, n);
                byte[] data = buffer.GetBuffer();
                int len = (int)buffer.Length;
                int end = FindHeadEnd(data, len);
                if (end >= 0)
                {
                    var head = new Head();
                    head.Extra = new byte[len - end - 4];
                    Array.Copy(data, end + 4, head.Extra, 0, head.Extra.Length);
                    head.Text = Encoding.ASCII.GetString(data, 0, end);
                    return head;
                }
                if (len > MaxHeaderBytes)
                    throw new IOException("request headers too long");
            }
        }

        private static int FindHeadEnd(byte[] data, int len)
        {
            for (int i = 0; i + 3 < len; i++)
            {
                if (data[i] == '\r' && data[i + 1] == '\n' && data[i + 2] == '\r' && data[i + 3] == '\n')
                    return i;
            }
            return -1;
        }

        private static async Task DrainAsync(Stream stream, long count, CancellationToken token)
        {
            var chunk = new byte[4096];
            while (count > 0)
            {
                int n = await stream.ReadAsync(chunk, 0, (int)Math.Min(chunk.Length, count), token).ConfigureAwait(false);
                if (n <= 0) return;
                count -= n;
            }
        }
    }
}
