// Part of the stand-in for the game's servers: a plain HTTP/1.1 GET server for the files under www/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Unlight.StandIn
{
    /// <summary>Serves files under the www folder by their path; 404 for anything else (no directory listing).
    /// One request per connection (Connection: close).</summary>
    public sealed class HttpServer
    {
        static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".txt"] = "text/plain; charset=utf-8", [".json"] = "application/json", [".html"] = "text/html; charset=utf-8",
            [".xml"] = "application/xml", [".png"] = "image/png", [".jpg"] = "image/jpeg", [".ogg"] = "audio/ogg",
        };

        readonly GameServer game;
        readonly string root;
        List<TcpListener> listeners = new List<TcpListener>();

        public HttpServer(GameServer game, string wwwPath)
        {
            this.game = game;
            root = Path.GetFullPath(wwwPath);
        }

        public int Port { get; private set; }

        public void Start(int port)
        {
            listeners = Net.Listen(game.Host, port, out int actual);
            Port = actual;
            foreach (var l in listeners) Net.AcceptLoop(l, "http", s => new Thread(() => Serve(s)) { IsBackground = true }.Start());
            game.Log("[http] listening on " + game.Host + ":" + Port + " for " + root);
        }

        public void Stop()
        {
            foreach (var l in listeners) l.Stop();
            listeners.Clear();
        }

        void Serve(Socket socket)
        {
            using var stream = new NetworkStream(socket, true);
            try
            {
                stream.ReadTimeout = 10000;
                string head = ReadHead(stream);
                if (head == null) return;
                var parts = head.Split("\r\n")[0].Split(' ');
                if (parts.Length < 2) { Reply(stream, 400, "Bad Request", null, false); return; }
                string method = parts[0], target = parts[1];
                int status;
                if (method != "GET" && method != "HEAD") status = Reply(stream, 405, "Method Not Allowed", null, false);
                else
                {
                    string file = Resolve(target);
                    status = file == null
                        ? Reply(stream, 404, "Not Found", null, method == "HEAD")
                        : Reply(stream, 200, "OK", file, method == "HEAD");
                }
                game.Log("[http] " + method + " " + target + " " + status);
            }
            catch (Exception e)
            {
                game.Log("[http] error: " + e.Message);
            }
        }

        /// <summary>The request line and headers, up to the blank line; null when the client closed first.</summary>
        static string ReadHead(Stream stream)
        {
            var sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                sb.Append((char)b);
                if (sb.Length >= 4 && sb[^1] == '\n' && sb[^2] == '\r' && sb[^3] == '\n' && sb[^4] == '\r') return sb.ToString();
                if (sb.Length > 32768) return null;
            }
            return null;
        }

        /// <summary>The file for a request path under the www folder, or null.</summary>
        string Resolve(string target)
        {
            int q = target.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) target = target.Substring(0, q);
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                int slash = target.IndexOf('/', 7);
                target = slash < 0 ? "/" : target.Substring(slash);
            }
            string relative = Uri.UnescapeDataString(target).TrimStart('/');
            if (relative.Length == 0) return null;
            string full = Path.GetFullPath(Path.Combine(root, relative));
            if (!full.StartsWith(root.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal)) return null;
            return File.Exists(full) ? full : null;
        }

        static int Reply(Stream stream, int status, string reason, string file, bool headOnly)
        {
            byte[] body = file != null ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes(status + " " + reason + "\n");
            string type = file != null && Types.TryGetValue(Path.GetExtension(file), out var t) ? t : file != null ? "application/octet-stream" : "text/plain; charset=utf-8";
            string head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length +
                          "\r\nConnection: close\r\n\r\n";
            var h = Encoding.ASCII.GetBytes(head);
            stream.Write(h, 0, h.Length);
            if (!headOnly) stream.Write(body, 0, body.Length);
            stream.Flush();
            return status;
        }
    }
}
