/*
 * Owns one GSSocket connection on behalf of a Command object. Init stores the address, port and
 * command and opens the socket. Incoming data lists are handed to the command's ReceiveCommand,
 * and the send methods write only while the socket reports connected. Close notification is
 * opt-in: SetCloseHandler stores a callback and EnableCloseAction wires the socket to GetClose,
 * which calls it. EnableCloseAction and SetSession need Init to have created a socket first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Unlight.Network
{
    /// <summary>
    /// 通信の初期化担当
    /// </summary>
    public class Host
    {
        private GSSocket socket;
        private const float RECONECT_TIME = 180f;
        private const float HEAET_BEAT_TIME = 60f;
        private string sessionKey;
        private Command command;
        private Action closeHandler;
        /// <summary>
        /// These defaults are overwritten by every Init call.
        /// </summary>
        private int port = 13001;
        private string address = "127.0.0.1";
        /// <summary>
        /// ホストクラスのコンストラクタ
        /// </summary>
        public Host()
        {
        }

        public void Init(string a, int p, Command c)
        {
            address = a;
            port = p;
            command = c;
            createSocket();
        }

        private void createSocket()
        {
            try
            {
                Debugger.LogRed("address", address, "port", port);
                // Unhooks the old socket's receive and close callbacks before replacing it, so
                // data or a close from the previous connection can no longer reach this Host.
                if (socket != null)
                {
                    socket.receiveEventFunc = null;
                    socket.SetCloseEventAction(null);
                }
                socket = new GSSocket();
                socket.HostConnect(address, port);
                socket.receiveEventFunc = GetDataHandler;
            }
            catch (System.Exception e)
            {
                // Errors are only logged. If HostConnect throws, socket already holds the new
                // GSSocket with no receive handler, and Init still returns normally.
                Debug.Log("Host:SocketError" + e.Message);
            }
        }

        public void EnableCloseAction()
        {
            socket.SetCloseEventAction(GetClose);
        }
        /// <summary>
        /// ホストへの接続が正常に行われているか
        /// </summary>
        /// <returns>正常かどうか</returns>
        public bool Connected
        {
            get { return socket != null ? socket.SocketConnected() : false; }
        }

        private void GetDataHandler(List<Byte[]> list)
        {
            this.command.ReceiveCommand(list);
        }

        public void SendCommand(Byte[] data)
        {
            // Data is dropped without notice when there is no socket or it is not connected.
            if (socket != null && socket.Connected)
            {
                socket.Send(data);
            }
        }
        public void SendCommandWithoutCrypt(Byte[] data)
        {
            if (socket != null && socket.Connected)
            {
                socket.SendWithoutCrypt(data);
            }
        }

        /// <summary>
        /// ホストとの接続を解除する
        /// </summary>
        public void Close()
        {
            if (socket != null && socket.Connected)
            {
                socket.SocketClose();
            }
        }
        public void SetSession(string key)
        {
            socket.SetSessionKey(key);
        }
        public void SetCloseHandler(Action a)
        {
            closeHandler = a;
        }
        public void GetClose()
        {
            Debugger.Log();
            // closeHandler must already be set through SetCloseHandler; if it is still null, this
            // call throws NullReferenceException.
            closeHandler();
        }
    }
}
