// Part of the stand-in for the game's servers: the console program (arguments, log to the console, runs until killed).
using System;
using System.Threading;

namespace Unlight.StandIn
{
    public static class Program
    {
        const string Usage = "usage: GameServer [--host H] [--auth N] [--lobby N] [--data N] [--match N] [--battle N] [--http N] [--accounts FILE] [--promo CODE] [--play SECONDS] [--battle-speed N] [--seed N]";

        public static int Main(string[] args)
        {
            var options = new ServerOptions();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string name = args[i];
                    if (name == "--help" || name == "-h") { Console.WriteLine(Usage); return 0; }
                    if (i + 1 >= args.Length) throw new ArgumentException("missing value for " + name);
                    string value = args[++i];
                    switch (name)
                    {
                        case "--host": options.Host = value; break;
                        case "--auth": options.AuthPort = Port(value); break;
                        case "--lobby": options.LobbyPort = Port(value); break;
                        case "--data": options.DataPort = Port(value); break;
                        case "--match": options.MatchPort = Port(value); break;
                        case "--battle": options.BattlePort = Port(value); break;
                        case "--http": options.HttpPort = Port(value); break;
                        case "--accounts": options.AccountsFile = value; break;
                        case "--promo": options.PromoCode = value; break;
                        case "--play": options.PlaySeconds = Port(value); break;
                        case "--seed": options.Seed = int.Parse(value); break;
                        case "--battle-speed": options.BattleSpeed = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                        default: throw new ArgumentException("unknown option " + name);
                    }
                }
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }

            var server = new GameServer(options);
            server.Logged += Console.WriteLine;
            server.Start();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Stop();
            Thread.Sleep(Timeout.Infinite); // until the process is killed (stdin is not read)
            return 0;
        }

        static int Port(string value)
        {
            if (!int.TryParse(value, out int p) || p < 0 || p > 65535) throw new ArgumentException("bad port " + value);
            return p;
        }
    }
}
