// Part of the stand-in for the game's servers: the auth server (sign-up, SRP-6a sign-in, the lobby's address). Never crypted.
namespace Unlight.StandIn
{
    /// <summary>Speaks the client's AuthCommand.</summary>
    public sealed class AuthServer : ServerBase
    {
        static readonly string[] CsNames =
        {
            "CsRegister", "CsAuthStart", "CsAuthGetMatcher", "CsLogout", "CsKeepAlive", "CsReregister", "CsUpdateTutoPlay",
        };

        static readonly string[] ScNames =
        {
            "ScRegisterResult", "ScAuthReturn", "ScAuthCert", "ScAuthFail", "ScKeepAlive", "ScErrorNo",
            "ScRequestReregister", "ScLobbyServerInfo", "ScVersionInfo", "ScMentenanceInfo",
        };

        /// <summary>The sign-in under way on a connection.</summary>
        sealed class SignIn
        {
            public Account Account;
            public SrpServer Srp;
        }

        public AuthServer(GameServer game) : base(game, "auth", CsNames, ScNames)
        {
            On("CsRegister", "s:name s:email s:salt s:verifier", Register);
            On("CsAuthStart", "s:name s:A", AuthStart);
            On("CsAuthGetMatcher", "s:M1", AuthGetMatcher);
            On("CsLogout", "", (c, a) => c.Close());
            On("CsKeepAlive", "", (c, a) => Send(c, Sc("ScKeepAlive")));
            On("CsReregister", "s:name s:salt s:verifier", Reregister);
            On("CsUpdateTutoPlay", "b:type", (c, a) => Log("tutorial played: type " + a.Int("type")));
        }

        void Register(Connection c, Args a)
        {
            string name = a.Str("name");
            if (string.IsNullOrEmpty(name) || Game.Accounts.ByName(name) != null ||
                !Srp.TryParseHex(a.Str("salt"), out _) || !Srp.TryParseHex(a.Str("verifier"), out _))
            {
                Send(c, Sc("ScRegisterResult").Int(1));
                return;
            }
            var account = Game.Accounts.Create(name, a.Str("email"), a.Str("salt"), a.Str("verifier"));
            Game.Accounts.Save();
            Log("account " + account.Uid + " registered: " + name);
            Send(c, Sc("ScRegisterResult").Int(0));
        }

        void AuthStart(Connection c, Args a)
        {
            c.State = null;
            var account = Game.Accounts.ByName(a.Str("name"));
            if (account == null || !Srp.TryParseHex(account.Verifier, out var v))
            {
                Send(c, Sc("ScRequestReregister"));
                return;
            }
            if (!Srp.TryParseHex(a.Str("A"), out var bigA) || bigA % Srp.N == 0)
            {
                Send(c, Sc("ScAuthFail"));
                return;
            }
            var srp = new SrpServer(v, bigA);
            c.State = new SignIn { Account = account, Srp = srp };
            // The first field (userId in the client's class) carries the salt.
            Send(c, Sc("ScAuthReturn").String(account.Salt).String(Srp.Hex(srp.B)));
        }

        void AuthGetMatcher(Connection c, Args a)
        {
            var signIn = c.State as SignIn;
            c.State = null;
            if (signIn == null || !signIn.Srp.Check(a.Str("M1")))
            {
                Send(c, Sc("ScRequestReregister"));
                return;
            }
            string key = Srp.Hex(signIn.Srp.SessionKey);
            Game.Sessions[signIn.Account.Uid] = key;
            Log("account " + signIn.Account.Uid + " signed in: " + signIn.Account.Name);
            Send(c, Sc("ScAuthCert").String(Srp.Hex(signIn.Srp.M2)).Int(signIn.Account.Uid));
            Send(c, Sc("ScLobbyServerInfo").String(Game.Host).Int(Game.LobbyPort));
        }

        void Reregister(Connection c, Args a)
        {
            string name = a.Str("name");
            if (string.IsNullOrEmpty(name) || !Srp.TryParseHex(a.Str("salt"), out _) || !Srp.TryParseHex(a.Str("verifier"), out _))
            {
                Send(c, Sc("ScRegisterResult").Int(1));
                return;
            }
            var account = Game.Accounts.ByName(name) ?? Game.Accounts.Create(name, "", null, null);
            account.Salt = a.Str("salt");
            account.Verifier = a.Str("verifier");
            Game.Accounts.Save();
            Log("account " + account.Uid + " re-registered: " + name);
            Send(c, Sc("ScRegisterResult").Int(0));
        }
    }
}
