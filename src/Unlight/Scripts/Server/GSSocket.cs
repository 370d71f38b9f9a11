/*
 * Writes go out through Write under a lock on the stream, while a background thread reads whole
 * frames and queues their payloads under sync. The Deliver coroutine, started together with the
 * reader in HostConnect, empties that queue once per Unity frame. Closing is tracked by three
 * flags: closed (set by SocketClose, a failed write or Deliver), closedByClient (set only by
 * SocketClose) and remoteClosed (set when the reader ends). Deliver turns a close into a call of
 * the close action unless the client closed first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Unlight.Network
{
    /// <summary>
    /// ゲームサーバとのソケット
    /// 1メッセージは4バイト(ビッグエンディアン)の長さとペイロード。
    /// セッションキー設定後は、Sendするペイロードと受信した全ペイロードを
    /// SHA-256(キー + ブロック番号)を連ねた鍵ストリームでXORする (フレームごとにブロック0から)。
    /// 受信は別スレッドで読み、フレームごとにメインスレッドで receiveEventFunc に渡す。
    /// </summary>
    public class GSSocket
    {
        public Action<List<byte[]>> receiveEventFunc;

        private TcpClient client;
        private NetworkStream stream;
        private Action closeAction;
        private byte[] sessionKey;
        private readonly object sync = new object();
        private readonly List<byte[]> received = new List<byte[]>();
        private bool closed;
        private bool closedByClient;
        // 相手が切った (読み込みスレッドが知る)。メインスレッドへは Deliver で届けるので、それまでは接続中のまま
        private volatile bool remoteClosed;

        public bool Connected
        {
            get { return client != null && client.Connected && !closed; }
        }

        public bool SocketConnected()
        {
            return Connected;
        }

        /// <summary>
        /// Connect blocks and throws on failure before any thread starts; every call starts a new
        /// reader thread and a new Deliver coroutine.
        /// </summary>
        public void HostConnect(string address, int port)
        {
            client = new TcpClient();
            client.NoDelay = true;
            client.Connect(address, port);
            stream = client.GetStream();
            var reader = new Thread(ReadLoop);
            reader.IsBackground = true;
            reader.Start();
            SteadMonoBehaviour.StartSteadCoroutine(Deliver());
        }

        public void SetCloseEventAction(Action action)
        {
            closeAction = action;
        }

        public void SetSessionKey(string key)
        {
            // Null turns encryption off again.
            sessionKey = key == null ? null : Encoding.UTF8.GetBytes(key);
        }

        public void Send(byte[] data)
        {
            Write(sessionKey != null ? Crypt(data, sessionKey) : data);
        }

        public void SendWithoutCrypt(byte[] data)
        {
            Write(data);
        }

        public void SocketClose()
        {
            // closedByClient keeps Deliver from calling the close action. Closing the client also
            // ends the reader's blocked Read, and the reader then sets remoteClosed.
            closedByClient = true;
            closed = true;
            if (client != null)
            {
                client.Close();
            }
        }

        private void Write(byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 4];
            // The length is written big-endian: a 300-byte payload gets the header 00 00 01 2C.
            frame[0] = (byte)(payload.Length >> 24);
            frame[1] = (byte)(payload.Length >> 16);
            frame[2] = (byte)(payload.Length >> 8);
            frame[3] = (byte)payload.Length;
            Buffer.BlockCopy(payload, 0, frame, 4, payload.Length);
            try
            {
                // The lock keeps frames written from different threads from interleaving on the
                // stream.
                lock (stream)
                {
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception e)
            {
                Debug.Log("GSSocket: send failed " + e.Message);
                // Deliver sees this on its next pass and reports the close.
                closed = true;
            }
        }

        /// <summary>
        /// SHA-256(キー + ブロック番号)の鍵ストリームでXORする
        /// </summary>
        public static byte[] Crypt(byte[] data, byte[] key)
        {
            byte[] result = new byte[data.Length];
            byte[] block = null;
            using (var sha = SHA256.Create())
            {
                for (int i = 0; i < data.Length; i++)
                {
                    // A new 32-byte block is hashed every 32 bytes, so byte 40 uses byte 8 of
                    // SHA-256 over the key bytes followed by the UTF-8 text "1". XOR is its own
                    // inverse, so the same call both encrypts and decrypts; empty data hashes
                    // nothing.
                    if (i % 32 == 0)
                    {
                        byte[] number = Encoding.UTF8.GetBytes((i / 32).ToString());
                        byte[] input = new byte[key.Length + number.Length];
                        Buffer.BlockCopy(key, 0, input, 0, key.Length);
                        Buffer.BlockCopy(number, 0, input, key.Length, number.Length);
                        block = sha.ComputeHash(input);
                    }
                    result[i] = (byte)(data[i] ^ block[i % 32]);
                }
            }
            return result;
        }

        private void ReadLoop()
        {
            try
            {
                byte[] head = new byte[4];
                while (ReadFully(head))
                {
                    // A length with its top bit set comes out negative; the allocation then
                    // throws, and the catch ends the loop as if the peer had closed. A zero length
                    // queues an empty payload.
                    int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                    byte[] payload = new byte[length];
                    if (!ReadFully(payload))
                    {
                        break;
                    }
                    // The key is read only once the whole frame is in, so any frame completed
                    // after SetSessionKey uses the new key.
                    byte[] key = sessionKey;
                    lock (sync)
                    {
                        received.Add(key != null ? Crypt(payload, key) : payload);
                    }
                }
            }
            catch (Exception)
            {
            }
            remoteClosed = true;
        }

        private bool ReadFully(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                // Read returns 0 once the peer has shut down, and a partly filled buffer then
                // counts as a failure.
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        /// <summary>
        /// 受信データと切断をメインスレッドで通知する
        /// </summary>
        private IEnumerator Deliver()
        {
            while (true)
            {
                // The flags are sampled before the queue is drained, so frames queued before the
                // close are still delivered. The close is reported only on a pass that finds the
                // queue empty.
                bool wasClosed = closed || remoteClosed;
                List<byte[]> list = null;
                lock (sync)
                {
                    if (received.Count > 0)
                    {
                        // The batch is copied under the lock and handled outside it, so the reader
                        // can keep queueing while the handler runs.
                        list = new List<byte[]>(received);
                        received.Clear();
                    }
                }
                if (list != null && receiveEventFunc != null)
                {
                    try
                    {
                        receiveEventFunc(list);
                    }
                    catch (Exception e)
                    {
                        // A handler exception is logged, and delivery carries on in the next
                        // frame.
                        Debug.LogException(e);
                    }
                }
                if (wasClosed && list == null)
                {
                    closed = true;
                    if (!closedByClient && closeAction != null)
                    {
                        closeAction();
                    }
                    yield break;
                }
                yield return null;
            }
        }
    }
}
