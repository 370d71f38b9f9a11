/*
 * Runs the lobby end to end for a newly registered avatar. It checks the header, presents,
 * missions, news, profile, options (volume, language, transfer code), promo codes, FAQ and rules,
 * and the buttons that leave for other scenes. ToLobby repeats a first start: it forces
 * NoticeManager's private static firstView back to true, registers through the register scene with
 * the first candidate, and waits until the lobby exists and achievements have arrived. The Text
 * helpers read a label from either a UI Text or a TextMeshPro component. Each test builds its own
 * TestServer and TestClient in using blocks, so both are disposed when it ends.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Unlight.Tests
{
    public class LobbyTests
    {
        /// <summary>A new player registers an avatar and lands in the lobby (as on a fresh start of the app).</summary>
        static LobbyController ToLobby(TestClient client, string name)
        {
            // A static field keeps its value between tests in the same process; setting it back to
            // true makes every test start as a first view, which the news test relies on when it
            // expects the notices to be open already.
            typeof(NoticeManager).GetField("firstView", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            client.Until(() => Player.Instance.GetState() == PlayerState.AvatarRegister, "the avatar registration");
            MainController.Instance.SwitchState(MainController.SceneState.Register);
            client.Until(() => TestClient.Find<RegisterController>() != null, "the register scene");
            client.Run(1f);
            var register = TestClient.Find<RegisterController>();
            register.SelectAvatar(0);
            EngineHost.TypeInto(GameObject.Find("Register/InputNameField"), name);
            register.OKAvatarName();
            // The achievement count is waited for too, so the mission test finds its data loaded
            // when ToLobby returns.
            client.Until(() => TestClient.Find<LobbyController>() != null && Player.Instance.AchievementInventoriesCount > 0, "the lobby");
            client.Run(1f);
            return TestClient.Find<LobbyController>();
        }

        static string Text(string path)
        {
            var g = GameObject.Find(path);
            // Prefers a UI Text and falls back to TMP_Text; if the path finds no object, or the
            // object has neither component, this throws NullReferenceException.
            return g.GetComponent<Text>() != null ? g.GetComponent<Text>().text : g.GetComponent<TMP_Text>().text;
        }

        static string Text(Component part, string child)
        {
            // Same lookup as above, but for a named child under a component's transform, as used
            // for list entries such as PresentParts.
            return part.transform.Find(child).GetComponent<Text>()?.text ?? part.transform.Find(child).GetComponent<TMP_Text>().text;
        }

        static string Alert()
        {
            // Reads the message label of the shared alert dialog; the promo-code test polls it to
            // tell success from refusal.
            return Text("Alerter/messageText");
        }

        [Fact]
        public void TheHeaderShowsTheAvatarItsTopCharactersAndThePresentBadge()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                ToLobby(client, "alpha");
                Assert.Equal("alpha", Text("Lobby/avatarInfo/Name"));
                // Expected starting values of a fresh avatar on TestServer: rank 16, 100 gems, 10
                // red gems, and 3 waiting presents on the badge.
                Assert.Equal("16", Text("Lobby/avatarInfo/RankNum"));
                Assert.Equal("100", Text("Lobby/avatarInfo/Gems"));
                Assert.Equal("10", Text("Lobby/avatarInfo/Rgems"));
                Assert.Equal("リーゼ   Lv.1", Text("Lobby/charaLevels[0]"));
                Assert.Equal("battle_piece_ch_001", GameObject.Find("Lobby/figures[0]/figureImg").GetComponent<SpriteRenderer>().sprite.name);
                Assert.Equal("3", Text("Lobby/badge/badgeNum"));
                // The client log records sound playback, so the lobby's BGM is checked through
                // that log.
                Assert.True(client.Logged("Sound: BGM,Lobby"));
                Assert.Empty(EngineHost.Exceptions);
            }
        }

        [Fact]
        public void APresentIsReceivedOneByOneOrAllAtOnce()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                ToLobby(client, "alpha");
                TestClient.Find<PresentManager>().OpenPresent();
                client.Run(0.5f);
                var parts = Object.FindObjectsOfType<PresentParts>();
                // Three present entries, matching the badge count of 3 in the header test.
                Assert.Equal(3, parts.Length);
                // Single throws unless exactly one entry has this title. Taking it moves the gems
                // from 100 to 150, so this present is worth 50 gems, and the badge and list both
                // drop from 3 to 2.
                parts.Single(p => Text(p, "Title") == "ようこそUnlightへ").OnButton();
                client.Until(() => Text("Lobby/avatarInfo/Gems") == "150", "the gems of the present");
                Assert.Equal("2", Text("Lobby/badge/badgeNum"));
                Assert.Equal(2, Object.FindObjectsOfType<PresentParts>().Length);

                // Takes the remaining two presents together; they bring card 106 and part 8, and
                // the gems stay at 150, so neither carries gems.
                TestClient.Find<PresentManager>().RecieveAll();
                client.Until(() => Player.Instance.Avatar.Cards.ContainsKey(106), "the card of the present");
                client.Until(() => AvatarPartInventory.GetAllItemInvs().Any(p => p.AvatarPart.PartsID == 8), "the part of the present");
                // The badge is hidden once the present count reaches 0.
                client.Until(() => !TestClient.Active("Lobby/badge"), "the badge to go");
                Assert.Equal(0, Player.Instance.PresentNoticeCount);
                Assert.Equal(150, Player.Instance.Avatar.Gems);
            }
        }

        [Fact]
        public void AFinishedMissionPaysItsRewardOnce()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                ToLobby(client, "alpha");
                TestClient.Find<MissionManager>().OpenMission();
                var parts = Object.FindObjectsOfType<MissionParts>();
                // Exactly one mission must show 1/1; only the finished one has an enabled receive
                // button, while the 0/3 mission's button stays disabled.
                var finished = parts.Single(p => Text(p, "Progress") == "1/1");
                Assert.True(finished.transform.Find("ReceiveButton").GetComponent<Button>().interactable);
                Assert.False(parts.Single(p => Text(p, "Progress") == "0/3").transform.Find("ReceiveButton").GetComponent<Button>().interactable);
                finished.OnButton();
                // The reward lifts the gems from 100 to 130, so this mission pays 30.
                client.Until(() => Text("Lobby/avatarInfo/Gems") == "130", "the reward");
                Assert.Equal(1, Player.Instance.AchievementInventoriesCount);

                // Receive-all presses the received one again: the server refuses to pay twice
                TestClient.Find<MissionManager>().RecieveAll();
                client.Until(() => client.Logged("ScUpdateAchievementProgress,1,refused"), "the refusal");
                // Runs one more second after the refusal so a late second payment would still show
                // up in the gem count, which must stay at 130.
                client.Run(1f);
                Assert.Equal(130, Player.Instance.Avatar.Gems);
            }
        }

        [Fact]
        public void UnreadNewsOpensByItselfAndReadingMarksItRead()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                ToLobby(client, "alpha");
                // Because ToLobby set firstView, the notice selection is already open on arrival,
                // with a news badge of 1.
                Assert.True(TestClient.Active("Lobby/News/noticeSelect"));
                Assert.Equal("1", Text("Lobby/News/newsBadge/newsBadgeNum"));
                var news = TestClient.Find<NoticeParts>();
                Assert.True(news.transform.Find("New").gameObject.activeSelf);
                news.OnButton();
                Assert.Equal("メンテナンスのお知らせ", Text("Lobby/News/noticeSelect/readNotice/readTitle"));
                // Opening the notice is enough for the client to send CsReadNotice; the test waits
                // for the server log before pressing the read button.
                client.Until(() => server.Logged("CsReadNotice"), "the server to hear of it");
                TestClient.Find<NoticeManager>().OnReadedButton();
                client.Run(0.5f);
                Assert.False(TestClient.Active("Lobby/News/newsBadge"));
                Assert.False(TestClient.Find<NoticeParts>().transform.Find("New").gameObject.activeSelf);
                // Reads the server-side account under the server's Sync lock; notice 4 of avatar
                // alpha must now have Readed equal to 1.
                lock (server.Server.Sync) Assert.Equal(1, server.Server.Accounts.ByAvatarName("alpha").Avatar.Notices.Single(n => n.NoticeId == 4).Readed);
            }
        }

        [Fact]
        public void TheProfileShowsTheAvatarAndEachCharacter()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                ToLobby(client, "alpha");
                var profile = GameObject.Find("Lobby").transform.Find("Profile").GetComponent<ProfileManager>();
                profile.Open();
                Assert.Equal("alpha", Text("Lobby/Profile/avatarName"));
                var parts = Object.FindObjectsOfType<ProfileParts>();
                // FindObjectsOfType gives no fixed order, so the names are sorted before being
                // compared with the sorted expected list.
                Assert.Equal(new[] { "グラム", "ミナ", "リーゼ" }, parts.Select(p => Text(p, "charaName")).OrderBy(n => n));
                profile.Close();
                Assert.False(TestClient.Active("Lobby/Profile"));
            }
        }

        [Fact]
        public void TheBgmSliderChangesAndSavesTheVolume()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                ToLobby(client, "alpha");
                TestClient.Find<OptionManager>().OpenOption();
                GameObject.Find("Lobby/optMan/optionSelect/BGMTuner").GetComponent<Slider>().value = 0.25f;
                // The first AudioSource on the Sound object is the one this test treats as the BGM
                // channel; the slider must set its volume immediately.
                Assert.Equal(0.25f, Sound.GetInstance().GetComponents<AudioSource>()[0].volume);
                // The volume is also saved to the test_OptionInfo preference as a JSON-like field.
                Assert.Contains("\"VolumeBGM\":0.25", PlayerPrefs.GetString("test_OptionInfo"));
            }
        }

        [Fact]
        public void ChangingTheLanguageGoesBackToTheTitleInThatLanguage()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                ToLobby(client, "alpha");
                var option = TestClient.Find<OptionManager>();
                option.OpenOption();
                GameObject.Find("Lobby/optMan/optionSelect/LangDropdown").GetComponent<Dropdown>().value = 1;
                // The chosen language is applied when the option panel closes (Lang is 1 right
                // after), and confirming the alert goes back to the title.
                option.CloseOption();
                Assert.Equal(1, Player.Instance.Lang);
                TestClient.Find<Alerter>().OnOK();
                client.Until(() => TestClient.Find<TitleController>() != null, "the title");
                // The title scene shows the title object for the new language index (1) and hides
                // index 0.
                Assert.True(TestClient.Active("Title/title[1]"));
                Assert.False(TestClient.Active("Title/title[0]"));
            }
        }

        [Fact]
        public void ATransferCodeMadeInTheLobbyMovesTheAccountToASecondClient()
        {
            using (var server = new TestServer())
            {
                string code;
                using (var first = new TestClient(server))
                {
                    ToLobby(first, "alpha");
                    var option = TestClient.Find<OptionManager>();
                    option.OpenOption();
                    option.GetTransCode();
                    // A transfer code is 10 characters long; the button label must begin with it.
                    first.Until(() => option.TransCode.Length == 10, "the transfer code");
                    code = option.TransCode;
                    Assert.StartsWith(code, Text("Lobby/optMan/optionSelect/TransCodeButton/TransCodeText"));
                }
                // A fresh prefs file gives the second client its own identity, so it registers its
                // own avatar, beta, before using the code.
                string prefs = TestClient.NewPrefsFile();
                using (var second = new TestClient(server, prefs))
                {
                    ToLobby(second, "beta");
                    var option = TestClient.Find<OptionManager>();
                    option.OpenOption();
                    EngineHost.TypeInto(GameObject.Find("Lobby/optMan/optionSelect/TransCodeInput"), code);
                    option.TransButton();
                    second.Until(() => second.Logged("データ移行のためアプリを再起動してください"), "the restart request");
                    // After the restart request the server must log the code as used up.
                    second.Until(() => server.Logged("used up"), "the code to be used up");
                }
                // A third client reuses the second's prefs file and, once signed in, lands in the
                // lobby as alpha, so the transfer replaced beta's saved identity with alpha's
                // account.
                using (var again = new TestClient(server, prefs))
                {
                    again.Until(() => TestClient.Find<TitleController>() != null && Player.Instance.GetState() == PlayerState.AvatarReady, "the title");
                    TestClient.Find<TitleController>().Touch();
                    again.Until(() => TestClient.Find<LobbyController>() != null, "the lobby");
                    Assert.Equal("alpha", Player.Instance.Avatar.Name);
                }
            }
        }

        [Fact]
        public void OnlyTheServersPromoCodeIsAcceptedAndOnlyOnce()
        {
            // The TestServer is given SPRING as its only promo code.
            using (var server = new TestServer("SPRING"))
            using (var client = new TestClient(server))
            {
                var lobby = ToLobby(client, "alpha");
                var url = TestClient.Find<UrlReceiver>();
                // The code arrives through a URL, as from a link; SendPromoCode then submits
                // whatever code UrlReceiver last received.
                url.ReceiveURL("unlight://promo?code=SPRING");
                lobby.SendPromoCode();
                client.Until(() => Alert() == "プロモコードの受取に成功しました", "the success");
                TestClient.Find<Alerter>().OnOK();
                url.ReceiveURL("unlight://promo?code=AUTUMN");
                lobby.SendPromoCode();
                // An unknown code such as AUTUMN gets the same refusal text as a used one.
                client.Until(() => Alert() == "プロモコードはすでに消費されたか、存在しません", "the refusal");
                TestClient.Find<Alerter>().OnOK();
                url.ReceiveURL("unlight://promo?code=SPRING");
                lobby.SendPromoCode();
                // The second SPRING refusal has the same text as the previous one, so the text
                // alone could already match; the server's error 25 and the open alert window show
                // that this refusal is a new one.
                client.Until(() => server.Logged("ScErrorNo 25") && Alert() == "プロモコードはすでに消費されたか、存在しません" && TestClient.Active("Alerter/window"), "the second refusal");
            }
        }

        [Fact]
        public void FaqAndRulesShowTheTextsOfTheLanguage()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                var lobby = ToLobby(client, "alpha");
                lobby.OnFAQButton();
                Assert.StartsWith("よくある質問", Text("Lobby/FAQandRule/FAQandRuleScroll/FAQandRuleText"));
                // The FAQ fills only the first text block and hides the second; the rules fill
                // both.
                Assert.False(TestClient.Active("Lobby/FAQandRule/FAQandRuleScroll/FAQandRule2Text"));
                lobby.OnRuleButton();
                Assert.StartsWith("ルール説明", Text("Lobby/FAQandRule/FAQandRuleScroll/FAQandRuleText"));
                Assert.StartsWith("移動・攻撃・防御", Text("Lobby/FAQandRule/FAQandRuleScroll/FAQandRule2Text"));
                lobby.OnFAQandRuleClose();
                Assert.False(TestClient.Active("Lobby/FAQandRule"));
            }
        }

        [Fact]
        public void EachGoToButtonLeavesTheLobbyForItsScene()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                ToLobby(client, "alpha");
                // Pairs each public LobbyController method with the scene it must reach; both
                // library buttons lead to CharaLibrary.
                var buttons = new (string, MainController.SceneState)[]
                {
                    ("GoToBattle", MainController.SceneState.Match), ("GoToDeckSelect", MainController.SceneState.DeckSelect),
                    ("GoToDarkRoom", MainController.SceneState.Darkroom), ("GoToAvatarCloset", MainController.SceneState.AvatarCloset),
                    ("GoToLibrary", MainController.SceneState.CharaLibrary), ("GoToCharaLibrary", MainController.SceneState.CharaLibrary),
                };
                foreach (var (method, state) in buttons)
                {
                    // The method is looked up by name; if it is renamed, GetMethod returns null
                    // and Invoke throws NullReferenceException.
                    typeof(LobbyController).GetMethod(method).Invoke(TestClient.Find<LobbyController>(), null);
                    // Requires the scene state and also that the lobby controller is gone, so the
                    // lobby was actually left; each round switches back and waits for the lobby
                    // before the next button.
                    client.Until(() => MainController.Instance.State == state && TestClient.Find<LobbyController>() == null, method);
                    MainController.Instance.SwitchState(MainController.SceneState.Lobby);
                    client.Until(() => TestClient.Find<LobbyController>() != null, "the lobby again");
                }
            }
        }
    }
}
