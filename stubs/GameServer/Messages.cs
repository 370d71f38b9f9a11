// Part of the stand-in for the game's servers: reading the client's messages and writing the server's (big-endian fields).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Unlight.StandIn
{
    /// <summary>Reads a client payload: 2-byte command id, then fields. Strings the client sends carry a 2-byte length.</summary>
    public sealed class MessageReader
    {
        readonly byte[] data;
        int pos;

        public MessageReader(byte[] payload)
        {
            data = payload;
            Id = ReadShort();
        }

        public short Id { get; }
        public int Remaining => data.Length - pos;

        byte[] Take(int n)
        {
            if (n < 0 || n > data.Length - pos) throw new InvalidDataException("message too short");
            var b = new byte[n];
            Buffer.BlockCopy(data, pos, b, 0, n);
            pos += n;
            return b;
        }

        public byte ReadByte() => Take(1)[0];
        public bool ReadBool() => ReadByte() != 0;
        public short ReadShort() { var b = Take(2); return (short)((b[0] << 8) | b[1]); }
        public int ReadInt() { var b = Take(4); return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]; }
        public string ReadString() { int n = (ushort)ReadShort(); return Encoding.UTF8.GetString(Take(n)); }

        /// <summary>Reads fields by a layout such as "s:name i:id b:deck ?:flag h:num" into named arguments.</summary>
        public Args Read(string layout)
        {
            var args = new Args();
            foreach (var field in layout.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                string name = field.Substring(2);
                switch (field[0])
                {
                    case 's': args.Set(name, ReadString()); break;
                    case 'i': args.Set(name, ReadInt()); break;
                    case 'h': args.Set(name, (int)ReadShort()); break;
                    case 'b': args.Set(name, (int)ReadByte()); break;
                    case '?': args.Set(name, ReadBool()); break;
                    default: throw new ArgumentException("unknown field type in layout: " + field);
                }
            }
            return args;
        }
    }

    /// <summary>The named fields of a received command, in order.</summary>
    public sealed class Args
    {
        readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

        public void Set(string name, object value) => items.Add(new KeyValuePair<string, object>(name, value));

        object Get(string name)
        {
            foreach (var kv in items) if (kv.Key == name) return kv.Value;
            throw new KeyNotFoundException("no field " + name);
        }

        public string Str(string name) => (string)Get(name);
        public int Int(string name) => Convert.ToInt32(Get(name));
        public bool Bool(string name) => (bool)Get(name);

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var kv in items) sb.Append(' ').Append(kv.Key).Append('=').Append(MessageWriter.Show(kv.Value));
            return sb.ToString();
        }
    }

    /// <summary>Builds a server payload: 2-byte command id, then fields. Strings carry a 4-byte length;
    /// a compressed message has its body (everything after the id) zlib-compressed.</summary>
    public sealed class MessageWriter
    {
        readonly MemoryStream body = new MemoryStream();
        readonly List<string> shown = new List<string>();
        bool compressed;

        public MessageWriter(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }
        public string Name { get; }

        MessageWriter Put(byte[] b, object show)
        {
            body.Write(b, 0, b.Length);
            if (show != null) shown.Add(Show(show));
            return this;
        }

        static byte[] Be(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        public MessageWriter Int(int v) => Put(Be(v), v);
        public MessageWriter Short(int v) => Put(new[] { (byte)(v >> 8), (byte)v }, v);
        public MessageWriter Byte(int v) => Put(new[] { (byte)v }, v);
        public MessageWriter Bool(bool v) => Put(new[] { (byte)(v ? 1 : 0) }, v ? "true" : "false");

        public MessageWriter String(string s)
        {
            var b = Encoding.UTF8.GetBytes(s ?? "");
            Put(Be(b.Length), null);
            return Put(b, "\"" + Show(s ?? "") + "\"");
        }

        public MessageWriter Ints(IReadOnlyList<int> values)
        {
            Put(Be(values.Count), null);
            foreach (var v in values) Put(Be(v), null);
            shown.Add("[" + Show(string.Join(",", values)) + "]");
            return this;
        }

        /// <summary>Marks the body to be zlib-compressed (the client calls Decompress on it).</summary>
        public MessageWriter Compress()
        {
            compressed = true;
            return this;
        }

        public byte[] ToPayload()
        {
            byte[] b = body.ToArray();
            if (compressed)
            {
                var z = new MemoryStream();
                using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(b, 0, b.Length);
                b = z.ToArray();
            }
            var p = new byte[2 + b.Length];
            p[0] = (byte)(Id >> 8);
            p[1] = (byte)Id;
            Buffer.BlockCopy(b, 0, p, 2, b.Length);
            return p;
        }

        public override string ToString()
        {
            if (compressed) return Name + " (zlib, " + body.Length + " bytes: " + Show(string.Join(" ", shown)) + ")";
            return shown.Count == 0 ? Name : Name + " " + string.Join(" ", shown);
        }

        /// <summary>A value for the log, long ones shortened.</summary>
        public static string Show(object v)
        {
            string s = v is bool b ? (b ? "true" : "false") : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
            return s.Length > 80 ? s.Substring(0, 60) + "…(" + s.Length + ")" : s;
        }
    }
}
