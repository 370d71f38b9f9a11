// Part of the stand-in for the game's servers: the options and the object that starts auth, lobby, data and HTTP together.
using System;
using System.Collections.Generic;
using System.IO;

namespace Unlight.StandIn
{
    /// <summary>Where the stand-in listens and what it reads. A port of 0 means "pick a free port".</summary>
    public class ServerOptions
    {
        /// <summary>The host the servers listen on and tell the client for its other servers.</summary>
        public string Host { get; set; } = "localhost";
        public int AuthPort { get; set; } = 12001;
        public int LobbyPort { get; set; } = 12002;
        public int DataPort { get; set; } = 12003;
        public int MatchPort { get; set; } = 12004;
        public int BattlePort { get; set; } = 12005;
        public int HttpPort { get; set; } = 12080;
        /// <summary>A JSON file that keeps the accounts across restarts; null keeps them in memory only.</summary>
        public string AccountsFile { get; set; }
        /// <summary>The promotion code the lobby accepts (once per avatar); null accepts none.</summary>
        public string PromoCode { get; set; }
        /// <summary>How long (seconds) the battle server waits for the player's play before the AI takes over.</summary>
        public int PlaySeconds { get; set; } = 60;
        /// <summary>How fast the client's animations run (its time scale): the battle server paces the resolution to them.</summary>
        public double BattleSpeed { get; set; } = 1;
        /// <summary>Not 0: the bots and battles draw from a random sequence of this seed (the same plays give the same battle).</summary>
        public int Seed { get; set; }
        public string MasterDataPath { get; set; } = Beside("MasterData");
        public string WwwPath { get; set; } = Beside("www");
        public string DataPath { get; set; } = Beside("data");

        static string Beside(string folder) => Path.Combine(AppContext.BaseDirectory, folder);
    }

    /// <summary>The stand-in game server: new GameServer(options), Start(), Stop(). After Start the ports in use are
    /// in the properties below (and written back to the options).</summary>
    public sealed class GameServer : IDisposable
    {
        AuthServer auth;
        LobbyServer lobby;
        DataServer data;
        MatchServer match;
        BattleServer battle;
        HttpServer http;

        public GameServer(ServerOptions options)
        {
            Options = options ?? new ServerOptions();
            MasterData = new MasterData(Options.MasterDataPath, Log);
        }

        /// <summary>One line per event: "[lobby] <- CsCreateAvatar name=abc", "[lobby] -> ScCreateAvatarSuccess true".</summary>
        public event Action<string> Logged;

        public ServerOptions Options { get; }
        Random random;
        /// <summary>The random numbers of the bots and battles (of Options.Seed when set before the first use).</summary>
        public Random Random => random ??= Options.Seed != 0 ? new Random(Options.Seed) : Random.Shared;
        public string Host => Options.Host;
        public int AuthPort => Options.AuthPort;
        public int LobbyPort => Options.LobbyPort;
        public int DataPort => Options.DataPort;
        public int MatchPort => Options.MatchPort;
        public int BattlePort => Options.BattlePort;
        public int HttpPort => Options.HttpPort;
        public bool IsRunning { get; private set; }

        /// <summary>The lock every handler holds; take it to read or change the accounts from outside.</summary>
        public object Sync { get; } = new object();
        public Accounts Accounts { get; private set; }
        public MasterData MasterData { get; }
        public List<StarterDeck> StarterDecks { get; private set; }
        /// <summary>Signed-in sessions: uid to the session key string (lowercase hex of K).</summary>
        public Dictionary<int, string> Sessions { get; } = new Dictionary<int, string>();
        /// <summary>The rooms the match server made and the battle server plays, and their bots.</summary>
        public Rooms Rooms { get; } = new Rooms();

        public void Start()
        {
            if (IsRunning) return;
            Accounts = Accounts.Load(Options.AccountsFile);
            StarterDecks = StarterDeck.Load(Options.DataPath);
            auth = new AuthServer(this);
            lobby = new LobbyServer(this);
            data = new DataServer(this);
            match = new MatchServer(this);
            battle = new BattleServer(this);
            http = new HttpServer(this, Options.WwwPath);
            try
            {
                auth.Start(Options.AuthPort);
                Options.AuthPort = auth.Port;
                lobby.Start(Options.LobbyPort);
                Options.LobbyPort = lobby.Port;
                data.Start(Options.DataPort);
                Options.DataPort = data.Port;
                http.Start(Options.HttpPort);
                Options.HttpPort = http.Port;
                match.Start(Options.MatchPort);
                Options.MatchPort = match.Port;
                battle.Start(Options.BattlePort);
                Options.BattlePort = battle.Port;
            }
            catch
            {
                StopServers();
                throw;
            }
            IsRunning = true;
            Log("[server] started: auth " + AuthPort + ", lobby " + LobbyPort + ", data " + DataPort + ", match " + MatchPort + ", battle " + BattlePort +
                ", http " + HttpPort + "; " +
                Accounts.List.Count + " accounts" + (Options.AccountsFile != null ? " in " + Options.AccountsFile : " in memory"));
        }

        public void Stop()
        {
            if (!IsRunning) return;
            IsRunning = false;
            StopServers();
            Log("[server] stopped");
        }

        void StopServers()
        {
            auth?.Stop();
            lobby?.Stop();
            data?.Stop();
            match?.Stop();
            battle?.Stop();
            http?.Stop();
        }

        public void Dispose() => Stop();

        public void Log(string line)
        {
            try { Logged?.Invoke(line); } catch (Exception) { }
        }
    }
}
