/*
 * Runs the client side of an SRP exchange. Start makes the random a and the public A. Matcher
 * takes the server's salt and B and derives the session key and the proof M1. CheckCert tests the
 * server's proof against A, M1 and that key. These three must be called in that order on one
 * instance: Matcher without A throws, and CheckCert without M1 is false. MakeVerifier stands apart
 * and gives the salt and verifier for registration. Values that go into hashes are padded to 128
 * bytes, while the hex strings handed out are not.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace Unlight.Network
{
    /// <summary>
    /// SRP-6a (RFC 5054の1024ビット群, g = 2, SHA-256)。数値は小文字の16進で受け渡す
    /// </summary>
    public class Srp
    {
        private static readonly BigInteger N = Parse(
            "EEAF0AB9ADB38DD69C33F80AFA8FC5E86072618775FF3C0B9EA2314C9C256576D674DF7496EA81D3383B4813D692C6E0E0D5D8E250B98BE48E495C1D6089DAD15DC7D7B46154D6B6CE8EF4AD69B15D4982559B297BCF1885C529F566660E57EC68EDBC3C05726CC02FD4CBF4976EAA9AFD5138FE8376435B9FC61D2FC0EB06E3");
        private static readonly BigInteger G = 2;
        private const int Length = 128;

        private readonly string name;
        private readonly string password;
        private BigInteger a;
        private byte[] A;
        private byte[] m1;
        private byte[] key;

        public Srp(string name, string password)
        {
            this.name = name;
            this.password = password;
        }

        /// <summary>
        /// セッションキー K (16進)
        /// </summary>
        public string SessionKey
        {
            // key is null until Matcher succeeds.
            get { return Hex(key); }
        }

        public static BigInteger Parse(string hex)
        {
            // The leading "0" makes the hex read as positive: "FF" alone parses to -1, while "0FF"
            // parses to 255.
            return BigInteger.Parse("0" + hex, NumberStyles.HexNumber);
        }

        public static string ToHex(BigInteger v)
        {
            return Hex(v.ToByteArray(true, true));
        }

        public static string Hex(byte[] bytes)
        {
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        private static byte[] Pad(BigInteger v)
        {
            byte[] b = v.ToByteArray(true, true);
            byte[] r = new byte[Length];
            // Right-aligns v in 128 bytes; a value wider than that makes BlockCopy throw.
            Buffer.BlockCopy(b, 0, r, Length - b.Length, b.Length);
            return r;
        }

        private static byte[] H(params byte[][] parts)
        {
            using (var sha = SHA256.Create())
            {
                int len = 0;
                foreach (var p in parts) len += p.Length;
                byte[] all = new byte[len];
                int pos = 0;
                foreach (var p in parts)
                {
                    Buffer.BlockCopy(p, 0, all, pos, p.Length);
                    pos += p.Length;
                }
                return sha.ComputeHash(all);
            }
        }

        private static BigInteger Int(byte[] b)
        {
            return new BigInteger(b, true, true);
        }

        private BigInteger X(string salt)
        {
            // x = H(salt bytes ‖ H(UTF-8 "name:password")). The salt must be valid hex, or
            // FromHexString throws.
            return Int(H(Convert.FromHexString(salt), H(Encoding.UTF8.GetBytes(name + ":" + password))));
        }

        /// <summary>
        /// 登録用のソルトとベリファイアを作る
        /// </summary>
        public void MakeVerifier(out string salt, out string verifier)
        {
            salt = Hex(RandomNumberGenerator.GetBytes(16));
            verifier = ToHex(BigInteger.ModPow(G, X(salt), N));
        }

        /// <summary>
        /// クライアントの公開鍵 A
        /// </summary>
        public string Start()
        {
            a = Int(RandomNumberGenerator.GetBytes(32));
            A = Pad(BigInteger.ModPow(G, a, N));
            // A stays padded for hashing, but the returned hex drops leading zero bytes.
            return ToHex(Int(A));
        }

        /// <summary>
        /// サーバのソルトと公開鍵 B からセッションキーを求め、マッチャー M1 を返す (Bが不正ならnull)
        /// </summary>
        public string Matcher(string salt, string serverPubKey)
        {
            BigInteger b = Parse(serverPubKey);
            if (b % N == 0)
            {
                return null;
            }
            byte[] B = Pad(b);
            BigInteger k = Int(H(Pad(N), Pad(G)));
            BigInteger u = Int(H(A, B));
            BigInteger x = X(salt);
            // In C#, % keeps the sign of the dividend, so adding N and reducing again keeps the
            // base in [0, N) when B − k·g^x is negative.
            BigInteger baseValue = ((b - k * BigInteger.ModPow(G, x, N)) % N + N) % N;
            // S = (B − k·g^x)^(a + u·x) mod N, and then K = H(PAD(S)) and M1 = H(PAD(A) ‖ PAD(B) ‖
            // K).
            BigInteger s = BigInteger.ModPow(baseValue, a + u * x, N);
            key = H(Pad(s));
            m1 = H(A, B, key);
            return Hex(m1);
        }

        /// <summary>
        /// サーバの証明 M2 を確かめる
        /// </summary>
        public bool CheckCert(string cert)
        {
            // The server's proof is expected to be H(PAD(A) ‖ M1 ‖ K) in hex, compared ignoring
            // case.
            return m1 != null && string.Equals(Hex(H(A, m1, key)), cert, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ロビーなど各サーバへのログインの署名 (キーと証明書のハッシュ)
        /// </summary>
        public static string Sign(string first, string second)
        {
            // Order matters: Sign(a, b) hashes the text a followed by b, so Sign(key, cert) and
            // Sign(cert, key) differ.
            return Hex(H(Encoding.UTF8.GetBytes(first + second)));
        }
    }
}
