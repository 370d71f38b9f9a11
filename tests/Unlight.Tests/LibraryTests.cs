/*
 * Registers a fresh avatar per test and drives the character library through a TestClient against
 * an in-process TestServer, checking story episodes. One test reads an unlocked episode and keeps
 * its font size; the other buys locked episodes with red gems until the balance runs out.
 * OpenStories opens the library scene, waits for the three character windows and moves to the
 * chosen window's story page. It then runs one more second and returns the story controller.
 * Episode picks an active episode button by position, so both tests depend on the order
 * ActiveComponents yields.
 */
using System.Linq;
using TMPro;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Unlight.Tests
{
    public class LibraryTests
    {
        /// <summary>The library, then the story page of the n-th character window.</summary>
        static CharaStoryController OpenStories(TestClient client, int window)
        {
            client.Open<CharaLibraryController>(MainController.SceneState.CharaLibrary);
            // The count inside the message string is read once, when Until is called, so on a
            // timeout it shows how many windows existed at the start of the wait, not at the end.
            client.Until(() => EngineHost.ActiveComponents("CharaWindow").Count() == 3, "the character windows (" + EngineHost.ActiveComponents("CharaWindow").Count() + ")");
            ((CharaWindow)EngineHost.ActiveComponents("CharaWindow").ElementAt(window)).GoToCharaStory();
            client.Until(() => TestClient.Find<CharaStoryController>() != null, "the story page");
            client.Run(1f);
            return TestClient.Find<CharaStoryController>();
        }

        /// <summary>
        /// ElementAt throws when fewer than i + 1 episode buttons are active, so a page that has
        /// not finished building fails here instead of returning a wrong button.
        /// </summary>
        static EpisodeButton Episode(int i) { return (EpisodeButton)EngineHost.ActiveComponents("EpisodeButton").ElementAt(i); }

        [Fact]
        public void AnUnlockedEpisodeIsReadAndTheFontSizeIsKept()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                client.RegisterAvatar("reader");
                OpenStories(client, 0);
                Assert.StartsWith("Lv.1", GameObject.Find("CharaStory/NameAndLV").GetComponent<Text>().text);
                Episode(0).OpenStory();
                client.Until(() => TestClient.Active("StoryPanel"), "the story panel");
                var text = GameObject.Find("StoryPanel/StoryText").GetComponent<TextMeshProUGUI>();
                client.Until(() => text.text.Length > 0, "the story text");
                Assert.Equal("はじまりの剣", GameObject.Find("StoryPanel/StoryTitle").GetComponent<Text>().text);
                // The slider's value is set directly; the next two asserts expect the label's size
                // and the saved PanelOptionInfo preference to change at once, with no further
                // frames run.
                GameObject.Find("StoryPanel/FontSlider").GetComponent<Slider>().value = 44;
                Assert.Equal(44, text.fontSize);
                Assert.Contains("44", PlayerPrefs.GetString("PanelOptionInfo"));
            }
        }

        [Fact]
        public void ALockedEpisodeIsBoughtWithRedGemsWhileThereAreEnough()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                client.RegisterAvatar("buyer");
                // Buys episode 1 of windows 0 and 1 in turn; after both purchases the balance must
                // be exactly 0, so these two buys use up the whole red-gem balance of the new
                // avatar.
                for (int chara = 0; chara < 2; chara++)
                {
                    OpenStories(client, chara);
                    Episode(1).OpenStory();
                    client.Run(0.5f);
                    TestClient.Find<BuyStoryPanel>().Buy();
                    client.Until(() => Episode(1).BookImage.activeSelf, "the episode to unlock");
                }
                Assert.Equal(0, Player.Instance.Avatar.RGems);

                // The third window's locked episode now has to be refused: the buy button is
                // disabled.
                OpenStories(client, 2);
                Episode(1).OpenStory();
                client.Run(0.5f);
                Assert.False(TestClient.Find<BuyStoryPanel>().BuyButton.interactable);
                // Sends the purchase request straight to the server, past the disabled button, so
                // the server's own gem check is tested. The pair (3, 2) is the same one
                // IsEnableStory checks below.
                LobbyServer.Instance.CsBuyStory(3, 2);
                client.Until(() => server.Logged("not enough red gems"), "the refusal");
                Assert.False(Player.Instance.Avatar.IsEnableStory(3, 2));
            }
        }
    }
}
