using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Unlight.StandIn;
using UnityEngine;
using Xunit;

namespace Unlight.Tests
{
    /// <summary>The stand-in game server in this process, on free ports.</summary>
    public sealed class TestServer : IDisposable
    {
        public readonly GameServer Server;
        public readonly List<string> Log = new List<string>();

        public TestServer(string promoCode = null, string wwwPath = null)
            : this(Ports(new ServerOptions { AuthPort = 0, LobbyPort = 0, DataPort = 0, MatchPort = 0, BattlePort = 0, HttpPort = 0, PromoCode = promoCode, BattleSpeed = 4 }, wwwPath))
        {
        }

        static ServerOptions Ports(ServerOptions o, string wwwPath)
        {
            // WwwPath keeps the ServerOptions default unless one is given.
            if (wwwPath != null) o.WwwPath = wwwPath;
            return o;
        }

        /// <summary>A server on the ports of an earlier one (as when it comes back up).</summary>
        public TestServer(ServerOptions options)
        {
            Server = new GameServer(options);
            // Server lines can arrive from other threads, so every reader of Log locks it as well.
            Server.Logged += line => { lock (Log) Log.Add(line); };
            Server.Start();
        }

        public bool Logged(string part)
        {
            lock (Log) return Log.Any(l => l.Contains(part));
        }

        public void Dispose() { Server.Stop(); }
    }

    /// <summary>The game started as the host starts it (scene "Start"), with its own PlayerPrefs and a
    /// Settings.json pointing at the given server (or at a port where nothing listens).</summary>
    public sealed class TestClient : IDisposable
    {
        readonly string assets;
        public readonly string PrefsFile;
        public readonly List<string> Log = new List<string>();

        public TestClient(TestServer server, string prefsFile = null, Action<string> beforeStart = null)
        {
            // Each client gets its own copy of Assets, so writing Settings.json and prefs touches
            // neither the build output nor another client.
            assets = Path.Combine(Path.GetTempPath(), "unlight-assets-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(AppContext.BaseDirectory, "Assets"), assets);
            // Without a server, both addresses point at ports just freed, where nothing listens.
            int authPort = server != null ? server.Server.AuthPort : FreePort();
            string url = server != null ? "http://localhost:" + server.Server.HttpPort + "/" : "http://localhost:" + FreePort() + "/";
            File.WriteAllText(Path.Combine(assets, "Resources", "Settings.json"),
                "{\"AuthHost\":\"localhost\",\"AuthPort\":" + authPort + ",\"ServerInfoURL\":\"" + url + "\"}");
            PrefsFile = prefsFile ?? Path.Combine(assets, "prefs.json");
            // Set before beforeStart, so any prefs it writes land in this file.
            PlayerPrefs.FilePath = PrefsFile;
            if (beforeStart != null) beforeStart(assets);
            EngineHost.DataPath = assets;
            EngineHost.FrameInterval = 0.004f;
            // Removed in Dispose; otherwise a later client's lines would also land in this list.
            EngineHost.Logged += OnLog;
            // Set before Start, so the first scene already runs at this speed.
            Time.timeScale = 4f;
            EngineHost.Start("Start");
            Until(() => MainController.Instance != null, "the main scene");
        }

        /// <summary>A PlayerPrefs file in a folder of its own (the asset cache lives beside it).</summary>
        public static string NewPrefsFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "unlight-player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "prefs.json");
        }

        void OnLog(LogType type, string line) { lock (Log) Log.Add(line); }

        public bool Logged(string part)
        {
            lock (Log) return Log.Any(l => l.Contains(part));
        }

        static int FreePort()
        {
            // The port is released before it is returned, so it is only likely to be free when
            // used.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            // The target starts empty; File.Copy without overwrite throws on an existing file.
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>Runs the game until the condition holds; fails the test after the game-time limit.</summary>
        public void Until(Func<bool> condition, string what, float seconds = 40f)
        {
            if (EngineHost.RunUntil(condition, seconds)) return;
            string tail;
            // Keeps the last 25 lines; Math.Max avoids a negative count when fewer were logged.
            lock (Log) tail = string.Join("\n", Log.Skip(Math.Max(0, Log.Count - 25)));
            string errors = string.Join("\n", EngineHost.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace));
            string roots = string.Join(",", EngineHost.Roots.Select(r => r.name + (r.activeInHierarchy ? "" : "(off)")));
            Assert.Fail("timed out waiting for " + what + " (scene objects: " + roots + "); the last lines logged:\n" + tail + "\nexceptions:\n" + errors);
        }

        public void Run(float seconds) { EngineHost.RunFor(seconds); }

        /// <summary>As a new player: signed up, the Register scene, candidate 2 once the pictures are made, a name, OK; ends in the lobby with the avatar made and its picture.</summary>
        public void RegisterAvatar(string name)
        {
            Until(() => Unlight.Models.Player.Instance.GetState() == Unlight.Models.PlayerState.AvatarRegister, "the sign-up");
            MainController.Instance.SwitchState(MainController.SceneState.Register);
            Until(() => Find<RegisterController>() != null, "the register scene");
            var register = Find<RegisterController>();
            Until(() => register.avatarImage.All(a => a.OK), "the candidates' pictures"); // a picture left half made keeps MergeUI busy
            register.SelectAvatar(1);
            EngineHost.TypeInto(GameObject.Find("Register/InputNameField"), name);
            register.OKAvatarName();
            Until(() => Unlight.Models.Player.Instance.GetState() == Unlight.Models.PlayerState.AvatarReady, "the avatar");
            Until(() => MainController.Instance.State == MainController.SceneState.Lobby, "the lobby");
            Run(1f);
            // The picture is composed after the lobby appears; waiting for MergeUI keeps the next
            // steps from starting while it is busy.
            Until(() => !MergeUI.Instance.IsBusy, "the lobby's avatar picture");
        }

        /// <summary>Switches scenes as a GoTo button does and waits for the scene's controller.</summary>
        public T Open<T>(MainController.SceneState state) where T : Component
        {
            MainController.Instance.SwitchState(state);
            // Both conditions are needed, so a controller lingering from the previous scene cannot
            // satisfy the wait.
            Until(() => Find<T>() != null && MainController.Instance.State == state, "the scene " + state);
            Run(1f);
            return Find<T>();
        }

        public static T Find<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

        /// <summary>
        /// GameObject.Find returns only active objects, so an inactive one counts as absent.
        /// </summary>
        public static bool Active(string name) { return GameObject.Find(name) != null; }

        public void Dispose()
        {
            EngineHost.Quit();
            // Unsubscribed after Quit, so lines logged during shutdown are still collected.
            EngineHost.Logged -= OnLog;
            // An IOException leaves the folder in place rather than failing the test.
            try { Directory.Delete(assets, true); } catch (IOException) { }
        }
    }
}
