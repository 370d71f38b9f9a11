// Part of the stand-in for the game's servers: SRP-6a (RFC 5054 1024-bit group, g = 2, SHA-256) as the sign-in uses it.
using System;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace Unlight.StandIn
{
    /// <summary>SRP-6a helpers. Integers travel as lowercase hex of their unsigned big-endian magnitude;
    /// PAD(x) is x as 128 big-endian bytes.</summary>
    public static class Srp
    {
        public static readonly BigInteger N = ParseHex(
            "EEAF0AB9ADB38DD69C33F80AFA8FC5E86072618775FF3C0B9EA2314C9C256576D674DF7496EA81D3383B4813D692C6E0E0D5D8E250B98BE48E" +
            "495C1D6089DAD15DC7D7B46154D6B6CE8EF4AD69B15D4982559B297BCF1885C529F566660E57EC68EDBC3C05726CC02FD4CBF4976EAA9AFD513" +
            "8FE8376435B9FC61D2FC0EB06E3");
        public static readonly BigInteger G = 2;
        public const int PadLength = 128;
        /// <summary>k = H(PAD(N) | PAD(g)).</summary>
        public static readonly BigInteger K = ToInt(H(Pad(N), Pad(G)));

        public static byte[] H(params byte[][] parts)
        {
            int n = 0;
            foreach (var p in parts) n += p.Length;
            var all = new byte[n];
            int o = 0;
            foreach (var p in parts) { Buffer.BlockCopy(p, 0, all, o, p.Length); o += p.Length; }
            return SHA256.HashData(all);
        }

        public static byte[] Pad(BigInteger x)
        {
            var b = x.ToByteArray(true, true);
            if (b.Length >= PadLength) return b;
            var p = new byte[PadLength];
            Buffer.BlockCopy(b, 0, p, PadLength - b.Length, b.Length);
            return p;
        }

        public static BigInteger ToInt(byte[] bigEndian) => new BigInteger(bigEndian, true, true);

        /// <summary>Parses hex in any case, with or without leading zeros; throws FormatException when it is not hex.</summary>
        public static BigInteger ParseHex(string hex)
        {
            if (!TryParseHex(hex, out var v)) throw new FormatException("not hex: " + hex);
            return v;
        }

        public static bool TryParseHex(string hex, out BigInteger value)
        {
            value = BigInteger.Zero;
            hex = hex?.Trim() ?? "";
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) hex = hex.Substring(2);
            if (hex.Length == 0) return false;
            return BigInteger.TryParse("0" + hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Lowercase hex of the unsigned big-endian magnitude.</summary>
        public static string Hex(BigInteger x) => Convert.ToHexStringLower(x.ToByteArray(true, true));

        public static string Hex(byte[] bytes) => Convert.ToHexStringLower(bytes);

        /// <summary>The salt hex as bytes (an odd length gets a leading zero).</summary>
        public static byte[] SaltBytes(string saltHex)
        {
            saltHex = saltHex?.Trim() ?? "";
            if (saltHex.Length % 2 == 1) saltHex = "0" + saltHex;
            return Convert.FromHexString(saltHex);
        }

        /// <summary>x = H(saltBytes | H(UTF8(name + ":" + password))).</summary>
        public static BigInteger X(string saltHex, string name, string password) =>
            ToInt(H(SaltBytes(saltHex), H(Encoding.UTF8.GetBytes(name + ":" + password))));

        /// <summary>v = g^x mod N.</summary>
        public static BigInteger Verifier(string saltHex, string name, string password) =>
            BigInteger.ModPow(G, X(saltHex, name, password), N);

        /// <summary>Whether the password matches the stored salt and verifier of that name.</summary>
        public static bool CheckPassword(string saltHex, string verifierHex, string name, string password)
        {
            if (!TryParseHex(verifierHex, out var v)) return false;
            try { return Verifier(saltHex, name, password) == v % N; }
            catch (FormatException) { return false; }
        }

        public static BigInteger RandomInt(int bytes) => ToInt(RandomNumberGenerator.GetBytes(bytes));

        public static string RandomHex(int bytes) => Hex(RandomNumberGenerator.GetBytes(bytes));
    }

    /// <summary>The server's side of one SRP-6a sign-in: B from the verifier, then the check of M1.</summary>
    public sealed class SrpServer
    {
        readonly BigInteger b;

        /// <summary>Throws ArgumentException when A % N == 0.</summary>
        public SrpServer(BigInteger verifier, BigInteger a)
        {
            if (a % Srp.N == 0) throw new ArgumentException("A % N == 0");
            A = a;
            V = verifier;
            do
            {
                b = Srp.RandomInt(32);
                B = (Srp.K * V + BigInteger.ModPow(Srp.G, b, Srp.N)) % Srp.N;
            } while (B.IsZero || b.IsZero);
            var u = Srp.ToInt(Srp.H(Srp.Pad(A), Srp.Pad(B)));
            var s = BigInteger.ModPow(A * BigInteger.ModPow(V, u, Srp.N) % Srp.N, b, Srp.N);
            SessionKey = Srp.H(Srp.Pad(s));
            M1 = Srp.H(Srp.Pad(A), Srp.Pad(B), SessionKey);
            M2 = Srp.H(Srp.Pad(A), M1, SessionKey);
        }

        public BigInteger A { get; }
        public BigInteger B { get; }
        public BigInteger V { get; }
        /// <summary>K = H(PAD(S)); its lowercase hex is the session key string.</summary>
        public byte[] SessionKey { get; }
        /// <summary>The client's proof we expect: H(PAD(A) | PAD(B) | K).</summary>
        public byte[] M1 { get; }
        /// <summary>The server's proof: H(PAD(A) | M1 | K).</summary>
        public byte[] M2 { get; }

        /// <summary>Whether the client's M1 (hex, any case, leading zeros optional) is right.</summary>
        public bool Check(string m1Hex) => Srp.TryParseHex(m1Hex, out var m) && m == Srp.ToInt(M1);
    }
}
