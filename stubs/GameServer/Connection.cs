// Part of the stand-in for the game's servers: one client connection (framing, crypt, send queue) and the listening sockets.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Unlight.StandIn
{
    /// <summary>A client connection. Frames are a 4-byte big-endian length, then the payload. Once a key is set,
    /// payloads both ways are XORed with the keystream of <see cref="Crypt"/>. Sends go through a queue written by
    /// its own thread; received payloads are handed to the owning server on the reading thread.</summary>
    public sealed class Connection
    {
        const int MaxFrame = 16 * 1024 * 1024;
        readonly Socket socket;
        readonly NetworkStream stream;
        readonly BlockingCollection<byte[]> outbox = new BlockingCollection<byte[]>();
        readonly Action<Connection, byte[]> onMessage;
        readonly Action<Connection> onClosed;
        volatile string key;
        int closed;

        public Connection(Socket socket, Action<Connection, byte[]> onMessage, Action<Connection> onClosed)
        {
            this.socket = socket;
            stream = new NetworkStream(socket, true);
            this.onMessage = onMessage;
            this.onClosed = onClosed;
            Peer = socket.RemoteEndPoint?.ToString();
        }

        public string Peer { get; }
        /// <summary>The account this connection is logged in as (null before login).</summary>
        public Account Account { get; set; }
        /// <summary>Per-connection state that a server keeps (e.g. the SRP exchange, the negotiation cert).</summary>
        public object State { get; set; }
        /// <summary>The uid named by CsNegotiation and the cert sent back (lobby, data, match, battle).</summary>
        public int Uid { get; set; }
        public string Cert { get; set; }
        /// <summary>The session key string (lowercase hex of K), null while the connection is plain.</summary>
        public string SessionKey => key;
        public bool IsCrypted => key != null;
        public bool IsClosed => closed != 0;

        /// <summary>From now on payloads both ways are crypted with this session key.</summary>
        public void SetKey(string sessionKey) => key = sessionKey;

        public void Start()
        {
            new Thread(WriteLoop) { IsBackground = true, Name = "send " + Peer }.Start();
            new Thread(ReadLoop) { IsBackground = true, Name = "recv " + Peer }.Start();
        }

        /// <summary>Queues a payload (crypted when a key is set).</summary>
        public void Send(byte[] payload)
        {
            var k = key;
            if (k != null) payload = Crypt.Apply(k, payload);
            var frame = new byte[4 + payload.Length];
            frame[0] = (byte)(payload.Length >> 24);
            frame[1] = (byte)(payload.Length >> 16);
            frame[2] = (byte)(payload.Length >> 8);
            frame[3] = (byte)payload.Length;
            Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
            try { outbox.Add(frame); } catch (InvalidOperationException) { } // closing: dropped
        }

        /// <summary>Closes after the queued messages are written.</summary>
        public void Close()
        {
            try { outbox.CompleteAdding(); } catch (ObjectDisposedException) { }
        }

        void WriteLoop()
        {
            try
            {
                foreach (var frame in outbox.GetConsumingEnumerable()) stream.Write(frame, 0, frame.Length);
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception) { }
            Closed();
        }

        void ReadLoop()
        {
            try
            {
                var head = new byte[4];
                while (true)
                {
                    stream.ReadExactly(head, 0, 4);
                    int n = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                    if (n < 2 || n > MaxFrame) throw new InvalidDataException("bad frame length " + n);
                    var payload = new byte[n];
                    stream.ReadExactly(payload, 0, n);
                    var k = key;
                    if (k != null) payload = Crypt.Apply(k, payload);
                    onMessage(this, payload);
                    if (outbox.IsAddingCompleted) break;
                }
            }
            catch (Exception) { }
            Close(); // the writer drains the queue, then reports the close
        }

        void Closed()
        {
            if (Interlocked.Exchange(ref closed, 1) != 0) return;
            try { stream.Dispose(); } catch (Exception) { }
            onClosed(this);
        }

        /// <summary>Drops the connection at once.</summary>
        public void Abort()
        {
            Close();
            try { socket.Close(); } catch (Exception) { }
        }
    }

    /// <summary>The keystream: block i is SHA-256 of UTF-8 (key + i in decimal); it restarts with each frame.</summary>
    public static class Crypt
    {
        public static byte[] Apply(string key, byte[] data)
        {
            var result = new byte[data.Length];
            byte[] block = null;
            for (int i = 0; i < data.Length; i++)
            {
                if (i % 32 == 0) block = SHA256.HashData(Encoding.UTF8.GetBytes(key + (i / 32).ToString(CultureInfo.InvariantCulture)));
                result[i] = (byte)(data[i] ^ block[i % 32]);
            }
            return result;
        }
    }

    /// <summary>Opens the listening sockets for a host and port (0 = a free port).</summary>
    public static class Net
    {
        /// <summary>"localhost" (or a loopback address) listens on 127.0.0.1 and, where it can, on ::1 at the same port;
        /// an IP address listens on that address; any other name listens on all interfaces.</summary>
        public static List<TcpListener> Listen(string host, int port, out int actualPort)
        {
            IPAddress first, second = null;
            if (IPAddress.TryParse(host, out var ip)) first = ip;
            else if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) { first = IPAddress.Loopback; second = IPAddress.IPv6Loopback; }
            else { first = IPAddress.Any; second = IPAddress.IPv6Any; }

            var list = new List<TcpListener> { Open(first, port) };
            actualPort = ((IPEndPoint)list[0].LocalEndpoint).Port;
            if (second != null)
            {
                try { list.Add(Open(second, actualPort)); } catch (SocketException) { } // no IPv6 here: IPv4 alone
            }
            return list;
        }

        static TcpListener Open(IPAddress address, int port)
        {
            var l = new TcpListener(address, port);
            if (address.AddressFamily == AddressFamily.InterNetworkV6) l.Server.DualMode = false;
            l.Start();
            return l;
        }

        /// <summary>Accepts on each listener on a background thread until the listener stops.</summary>
        public static void AcceptLoop(TcpListener listener, string name, Action<Socket> accepted)
        {
            new Thread(() =>
            {
                while (true)
                {
                    Socket s;
                    try { s = listener.AcceptSocket(); }
                    catch (Exception) { return; }
                    accepted(s);
                }
            }) { IsBackground = true, Name = "accept " + name }.Start();
        }

        /// <summary>A port that is free now (for ports the stand-in names but does not serve yet).</summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }
    }
}
