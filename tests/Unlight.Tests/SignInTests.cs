/*
 * Covers sign-up and sign-in. The cases are a first start, registering an avatar with the name
 * rule, retaking candidates, transfer codes entered at registration, a second start from saved
 * prefs, re-registering an account the server lacks, and the restart screen after a lost
 * connection. SignedIn waits for a PlayerState. OpenRegister waits for AvatarRegister and opens
 * the register scene. Register picks candidate 1, types a name, confirms, and waits for
 * AvatarReady. Tests that span several clients share one TestServer and carry the account over
 * through a copied prefs file or a transfer code.
 */
using System.Linq;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Unlight.Tests
{
    public class SignInTests
    {
        static void SignedIn(TestClient client, PlayerState state)
        {
            client.Until(() => Player.Instance.GetState() == state, "state " + state);
        }

        static RegisterController OpenRegister(TestClient client)
        {
            SignedIn(client, PlayerState.AvatarRegister);
            MainController.Instance.SwitchState(MainController.SceneState.Register);
            client.Until(() => TestClient.Find<RegisterController>() != null, "the register scene");
            client.Run(1f);
            return TestClient.Find<RegisterController>();
        }

        static void Register(TestClient client, string name)
        {
            var register = OpenRegister(client);
            register.SelectAvatar(1);
            EngineHost.TypeInto(GameObject.Find("Register/InputNameField"), name);
            register.OKAvatarName();
            SignedIn(client, PlayerState.AvatarReady);
        }

        [Fact]
        public void FirstStartSignsUpAndWaitsForTheAvatarRegistration()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                SignedIn(client, PlayerState.AvatarRegister);
                client.Until(() => DataServer.Instance.IsLogin, "the data server");
                Assert.True(server.Logged("CsRegister"));
                Assert.True(server.Logged("ScAuthCert"));
                // A fresh sign-up offers three avatar candidates, and both the data and lobby
                // servers are logged in.
                Assert.Equal(3, Player.Instance.ResistrationInfo.Length);
                Assert.True(LobbyServer.Instance.IsLogin);
            }
        }

        [Fact]
        public void RegisteringAnAvatarNeedsThreeLettersAndLeadsToTheLobby()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                var register = OpenRegister(client);
                var ok = GameObject.Find("Register/RegistButtonOk").GetComponent<Button>();
                // A candidate is a comma-separated list of part IDs. After registering, the sorted
                // IDs must equal the sorted IDs of the equipped parts.
                string candidate = Player.Instance.ResistrationInfo[1];
                register.SelectAvatar(1);
                // Two letters leave OK disabled. Typing c! then gives abc, so typing appends and
                // the exclamation mark is dropped, and three letters enable OK.
                EngineHost.TypeInto(GameObject.Find("Register/InputNameField"), "ab");
                Assert.False(ok.interactable);
                EngineHost.TypeInto(GameObject.Find("Register/InputNameField"), "c!");
                Assert.Equal("abc", GameObject.Find("Register/InputNameField").GetComponent<InputField>().text);
                Assert.True(ok.interactable);
                register.OKAvatarName();
                SignedIn(client, PlayerState.AvatarReady);
                client.Until(() => MainController.Instance.State == MainController.SceneState.Lobby, "the lobby");
                Assert.Equal("abc", Player.Instance.Avatar.Name);
                Assert.Equal(candidate.Split(',').Select(int.Parse).OrderBy(i => i),
                    Player.Instance.Avatar.GetEquipedParts().Select(p => p.PartsID).OrderBy(i => i));
                // A new avatar starts with exactly one supply deck.
                Assert.Single(Player.Instance.Avatar.SupplyCardDecks);
            }
        }

        [Fact]
        public void RetakeAsksTheServerForNewCandidates()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                var register = OpenRegister(client);
                var first = Player.Instance.ResistrationInfo;
                client.Until(() => register.retakeButton.interactable, "retake to be offered");
                register.RetakeRegistrationParts();
                // Compares by reference: the new candidates count as arrived once a different
                // array object is stored, and the selection resets to -1.
                client.Until(() => Player.Instance.ResistrationInfo != first, "new candidates");
                Assert.Equal(-1, register.SelectNum);
            }
        }

        [Fact]
        public void AWrongTransferCodeIsReportedAsFailed()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                var register = OpenRegister(client);
                // The wrong code has the same 10-character length as a real one, so only the
                // server check can reject it; the button stays enabled afterwards for a retry.
                EngineHost.TypeInto(GameObject.Find("Register/transCode"), "WRONGCODE1");
                Assert.True(register.transButton.interactable);
                register.OKTransCode();
                client.Until(() => client.Logged("同期コード認証に失敗しました"), "the failure alert");
                Assert.True(register.transButton.interactable);
            }
        }

        [Fact]
        public void ATransferCodeAcceptedInRegisterSignsInAsThatAccountBackOnTheTitle()
        {
            using (var server = new TestServer())
            {
                string code;
                using (var first = new TestClient(server))
                {
                    first.RegisterAvatar("alpha");
                    var option = TestClient.Find<OptionManager>();
                    option.OpenOption();
                    option.GetTransCode();
                    first.Until(() => option.TransCode.Length == 10, "the transfer code");
                    code = option.TransCode;
                }
                using (var client = new TestClient(server))
                {
                    var register = OpenRegister(client);
                    EngineHost.TypeInto(GameObject.Find("Register/transCode"), code);
                    register.OKTransCode();
                    client.Until(() => client.Logged("同期コード認証しました"), "the accepted code");
                    // Confirming the success alert returns to the title, where the client must
                    // already be signed in as the code's account before the touch.
                    TestClient.Find<Alerter>().OnOK();
                    client.Until(() => TestClient.Find<TitleController>() != null && Player.Instance.GetState() == PlayerState.AvatarReady, "the title, signed in as the code's account");
                    TestClient.Find<TitleController>().Touch();
                    client.Until(() => MainController.Instance.State == MainController.SceneState.Lobby, "the lobby");
                    Assert.Equal("alpha", Player.Instance.Avatar.Name);
                }
            }
        }

        [Fact]
        public void TheSecondStartGoesFromTheTitleToTheLobby()
        {
            using (var server = new TestServer())
            {
                string prefs;
                using (var first = new TestClient(server))
                {
                    Register(first, "second");
                    prefs = TestClient.NewPrefsFile();
                    // The first client's prefs file is copied into a new one (overwriting it) so
                    // the next client starts with the saved credentials of avatar second.
                    System.IO.File.Copy(first.PrefsFile, prefs, true);
                }
                using (var client = new TestClient(server, prefs))
                {
                    SignedIn(client, PlayerState.AvatarReady);
                    client.Until(() => TestClient.Find<TitleController>() != null, "the title");
                    TestClient.Find<TitleController>().Touch();
                    client.Until(() => MainController.Instance.State == MainController.SceneState.Lobby, "the lobby");
                    Assert.Equal("second", Player.Instance.Avatar.Name);
                }
            }
        }

        [Fact]
        public void AnAccountTheServerDoesNotKnowIsRegisteredAgain()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server, beforeStart: assets =>
            {
                // Saved credentials the server has no account for make it request re-registration,
                // and the client answers with CsReregister.
                PlayerPrefs.SetString("PlayerName", "lost");
                PlayerPrefs.SetString("PlayerPassword", "secret");
            }))
            {
                SignedIn(client, PlayerState.AvatarRegister);
                Assert.True(server.Logged("ScRequestReregister"));
                Assert.True(server.Logged("CsReregister"));
            }
        }

        [Fact]
        public void ALostConnectionLeadsToTheRestartScreenOnce()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                client.RegisterAvatar("lost");
                // Disposing the server drops the client's connections while the client keeps
                // running.
                server.Dispose();
                client.Until(() => TestClient.Find<RestartController>() != null, "the restart screen");
                // Runs two more seconds so a second restart load, caused by the other closed
                // connection, would have time to appear in the log.
                client.Run(2f);
                Assert.True(client.Logged("SocketClose,Data"));
                Assert.False(client.Logged("SwitchState,Restart,->,Restart"), "the restart screen loaded once for the lobby's and the data server's close");
            }
        }
    }
}
