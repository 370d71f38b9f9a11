// Part of the stand-in for the game's servers: a TCP server with a dispatch table, and the negotiation/login shared by lobby, data, match and battle.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace Unlight.StandIn
{
    /// <summary>A TCP server speaking one command class. Command ids: a client command's id is its index in
    /// <c>csNames</c> (the order of the Cs methods in the client's command class), a server command's id is its
    /// index in <c>scNames</c> (the order of the client's receiveCommands). Handlers run one at a time under the
    /// game's lock.</summary>
    public abstract class ServerBase
    {
        sealed class Handler
        {
            public string Name, Layout;
            public bool Open;
            public Action<Connection, Args> Run;
        }

        protected readonly GameServer Game;
        readonly string[] csNames, scNames;
        readonly Dictionary<int, Handler> handlers = new Dictionary<int, Handler>();
        readonly List<Connection> connections = new List<Connection>();
        List<TcpListener> listeners = new List<TcpListener>();

        protected ServerBase(GameServer game, string tag, string[] csNames, string[] scNames)
        {
            Game = game;
            Tag = tag;
            this.csNames = csNames;
            this.scNames = scNames;
        }

        public string Tag { get; }
        public int Port { get; private set; }
        /// <summary>Whether commands other than those registered with open=true need a logged-in connection.</summary>
        protected virtual bool LoginRequired => false;

        /// <summary>Registers the handler of a client command. The layout names its fields in order
        /// ("s:name" string, "i:n" int, "h:n" short, "b:n" byte, "?:f" bool); they are read and logged before it runs.</summary>
        protected void On(string cs, string layout, Action<Connection, Args> run, bool open = false)
        {
            int id = Array.IndexOf(csNames, cs);
            if (id < 0) throw new ArgumentException("unknown client command " + cs);
            handlers[id] = new Handler { Name = cs, Layout = layout, Run = run, Open = open };
        }

        /// <summary>A message to the client, by the name of its handler in the client's receiveCommands.</summary>
        protected MessageWriter Sc(string name)
        {
            int id = Array.IndexOf(scNames, name);
            if (id < 0) throw new ArgumentException("unknown server command " + name);
            return new MessageWriter(id, name);
        }

        protected void Send(Connection c, MessageWriter message)
        {
            Log("-> " + message + (c.IsCrypted ? "" : " (plain)"));
            c.Send(message.ToPayload());
        }

        protected void Log(string line) => Game.Log("[" + Tag + "] " + line);

        public void Start(int port)
        {
            listeners = Net.Listen(Game.Host, port, out int actual);
            Port = actual;
            foreach (var l in listeners) Net.AcceptLoop(l, Tag, Accept);
            Log("listening on " + Game.Host + ":" + Port);
        }

        public void Stop()
        {
            foreach (var l in listeners) l.Stop();
            listeners.Clear();
            Connection[] all;
            lock (connections) all = connections.ToArray();
            foreach (var c in all) c.Abort();
        }

        void Accept(Socket s)
        {
            var c = new Connection(s, Received, Closed);
            lock (connections) connections.Add(c);
            Log("connected " + c.Peer);
            c.Start();
        }

        void Closed(Connection c)
        {
            lock (connections) connections.Remove(c);
            Log("closed " + c.Peer);
            lock (Game.Sync) OnClosed(c);
        }

        protected virtual void OnClosed(Connection c) { }

        void Received(Connection c, byte[] payload)
        {
            lock (Game.Sync)
            {
                string name = "?";
                try
                {
                    var r = new MessageReader(payload);
                    name = r.Id >= 0 && r.Id < csNames.Length ? csNames[r.Id] : "command " + r.Id;
                    if (!handlers.TryGetValue(r.Id, out var h)) { Log("<- " + name + " (not handled yet)"); return; }
                    if (LoginRequired && !h.Open && c.Account == null) { Log("<- " + name + " (ignored: not logged in)"); return; }
                    var args = r.Read(h.Layout);
                    Log("<- " + name + args);
                    h.Run(c, args);
                }
                catch (Exception e)
                {
                    Log("error in " + name + ": " + e.Message + " (closing)");
                    c.Close();
                }
            }
        }
    }

    /// <summary>A server that the client reaches with the session key of its sign-in: CsNegotiation(uid) comes plain,
    /// then both ways are crypted; CsLogin proves the key and binds the connection to the account.</summary>
    public abstract class SessionServer : ServerBase
    {
        protected SessionServer(GameServer game, string tag, string[] csNames, string[] scNames)
            : base(game, tag, csNames, scNames)
        {
            On("CsNegotiation", "i:uid", Negotiate, true);
            On("CsLogin", "s:ok s:sign", Login, true);
            On("CsKeepAlive", "", (c, a) => Send(c, Sc("ScKeepAlive")), true);
            On("CsLogout", "", (c, a) => c.Close(), true);
        }

        protected override bool LoginRequired => true;

        /// <summary>Called once the connection is logged in (c.Account is set).</summary>
        protected abstract void OnLogin(Connection c);

        void Negotiate(Connection c, Args a)
        {
            int uid = a.Int("uid");
            if (!Game.Sessions.TryGetValue(uid, out var key))
            {
                Log("no session for uid " + uid + " (closing)");
                c.Close();
                return;
            }
            c.SetKey(key);
            c.Uid = uid;
            c.Cert = Srp.RandomHex(16);
            Send(c, Sc("ScNegoCert").String(c.Cert).String("ok"));
        }

        void Login(Connection c, Args a)
        {
            var account = c.Cert == null ? null : Game.Accounts.ByUid(c.Uid);
            // sign = hex(H(UTF8(key + cert))), compared as a value (any case, leading zeros optional)
            bool right = account != null && Srp.TryParseHex(a.Str("sign"), out var sign) &&
                         sign == Srp.ToInt(Srp.H(Encoding.UTF8.GetBytes(c.SessionKey + c.Cert)));
            if (!right)
            {
                Send(c, Sc("ScLoginFail"));
                return;
            }
            c.Account = account;
            Send(c, Sc("ScLoginCert").String(Srp.Hex(Srp.H(Encoding.UTF8.GetBytes(c.Cert + c.SessionKey)))).String("ok"));
            OnLogin(c);
        }
    }
}
