/*
 * Tests for the avatar closet scene. A freshly registered avatar opens the closet, a parts
 * category is chosen, its cells are tapped, and the sprite names under the avatar view are read
 * back. One test puts a onepiece on and takes it off again and checks which other sprites
 * disappear and return. The other leaves for the lobby after a change: answering No keeps the old
 * parts, and answering Yes sends the change to the server, where the account's matching part is
 * marked as used.
 */
using System.Linq;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Unlight.Tests
{
    public class ClosetTests
    {
        /// <summary>
        /// The i-th active AvatarClosetParts, in the order EngineHost.ActiveComponents yields them;
        /// cell 0 is the first part of the chosen category.
        /// </summary>
        static AvatarClosetParts Cell(int i) { return (AvatarClosetParts)EngineHost.ActiveComponents("AvatarClosetParts").ElementAt(i); }

        /// <summary>
        /// Sprite names of every SpriteRenderer under avatarView, inactive children included (the
        /// true argument).
        /// </summary>
        static string[] Worn() { return GameObject.Find("AvatarCloset/avatarImage/avatarView").GetComponentsInChildren<SpriteRenderer>(true).Select(r => r.sprite.name).ToArray(); }

        [Fact]
        public void AOnepieceTakesTheTopsAndBottomsOffAndComesOffAgain()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                client.RegisterAvatar("dresser");
                // Open switches the main scene to the closet state and returns its controller.
                var closet = client.Open<AvatarClosetController>(MainController.SceneState.AvatarCloset);
                Assert.Contains(Worn(), n => n.StartsWith("tops"));
                // Choosing the Onepiece category; after half a second the info text must start
                // with "Onepiece".
                closet.OnTouchContents(AvatarClosetController.PartsKind.Onepiece);
                client.Run(0.5f);
                Assert.StartsWith("Onepiece", GameObject.Find("AvatarCloset/closetInfo").GetComponent<Text>().text);
                // The first tap puts onepiece01 on, and every sprite whose name starts with tops
                // or bottoms must go. The same cell's wearMark must show.
                Cell(0).OnTap();
                client.Run(0.5f);
                Assert.Contains("onepiece01", Worn());
                Assert.DoesNotContain(Worn(), n => n.StartsWith("tops") || n.StartsWith("bottoms"));
                Assert.True(GameObject.Find("AvatarCloset/avatarClosetParts[0]/wearMark").activeSelf);
                // A second tap on the same cell takes it off again.
                Cell(0).OnTap();
                client.Run(0.5f);
                Assert.DoesNotContain("onepiece01", Worn());
                // Once it is off, the view must show exactly two fewer sprites than the avatar has
                // equipped parts.
                Assert.Equal(Player.Instance.Avatar.GetEquipedParts().Count - 2, Worn().Length);
            }
        }

        [Fact]
        public void AChangeIsSavedOnTheWayBackToTheLobbyWhenTheAnswerIsYes()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                client.RegisterAvatar("saver");
                var closet = client.Open<AvatarClosetController>(MainController.SceneState.AvatarCloset);
                closet.OnTouchContents(AvatarClosetController.PartsKind.Onepiece);
                client.Run(0.5f);
                Cell(0).OnTap();
                client.Run(0.5f);
                closet.GoToLobby();
                client.Run(0.5f);
                // No leaves for the lobby without saving, so the avatar has no equipped part of
                // type 12.
                Alerter.Instance.OnNo();
                client.Until(() => MainController.Instance.State == MainController.SceneState.Lobby, "the lobby unsaved");
                Assert.DoesNotContain(Player.Instance.Avatar.GetEquipedParts(), p => p.Type == 12);

                // The same change is made a second time, this time to be kept.
                closet = client.Open<AvatarClosetController>(MainController.SceneState.AvatarCloset);
                closet.OnTouchContents(AvatarClosetController.PartsKind.Onepiece);
                client.Run(0.5f);
                Cell(0).OnTap();
                client.Run(0.5f);
                closet.GoToLobby();
                client.Run(0.5f);
                // Yes saves. The test waits for the server's success log line, then dismisses the
                // follow-up alert with OK before the lobby appears.
                Alerter.Instance.OnYes();
                client.Until(() => server.Logged("ScChangeAvatarPartSucc"), "the saved parts");
                client.Run(0.5f);
                Alerter.Instance.OnOK();
                client.Until(() => MainController.Instance.State == MainController.SceneState.Lobby, "the lobby");
                Assert.Contains(Player.Instance.Avatar.GetEquipedParts(), p => p.Type == 12);
                // The server's accounts are read while holding its Sync lock. The only account's
                // avatar must hold the equipped type-12 part with Used == 1.
                lock (server.Server.Sync)
                    Assert.Contains(server.Server.Accounts.List.Single().Avatar.Parts, p => p.Used == 1 && p.PartId == Player.Instance.Avatar.GetEquipedParts().First(e => e.Type == 12).PartsID);
            }
        }
    }
}
