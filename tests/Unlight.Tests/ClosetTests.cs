using System.Linq;
using Unlight.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Unlight.Tests
{
    public class ClosetTests
    {
        static AvatarClosetParts Cell(int i) { return (AvatarClosetParts)EngineHost.ActiveComponents("AvatarClosetParts").ElementAt(i); }

        static string[] Worn() { return GameObject.Find("AvatarCloset/avatarImage/avatarView").GetComponentsInChildren<SpriteRenderer>(true).Select(r => r.sprite.name).ToArray(); }

        [Fact]
        public void AOnepieceTakesTheTopsAndBottomsOffAndComesOffAgain()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server))
            {
                client.RegisterAvatar("dresser");
                var closet = client.Open<AvatarClosetController>(MainController.SceneState.AvatarCloset);
                Assert.Contains(Worn(), n => n.StartsWith("tops"));
                closet.OnTouchContents(AvatarClosetController.PartsKind.Onepiece);
                client.Run(0.5f);
                Assert.StartsWith("Onepiece", GameObject.Find("AvatarCloset/closetInfo").GetComponent<Text>().text);
                Cell(0).OnTap();
                client.Run(0.5f);
                Assert.Contains("onepiece01", Worn());
                Assert.DoesNotContain(Worn(), n => n.StartsWith("tops") || n.StartsWith("bottoms"));
                Assert.True(GameObject.Find("AvatarCloset/avatarClosetParts[0]/wearMark").activeSelf);
                Cell(0).OnTap();
                client.Run(0.5f);
                Assert.DoesNotContain("onepiece01", Worn());
                Assert.Equal(Player.Instance.Avatar.GetEquipedParts().Count - 2, Worn().Length);
            }
        }
    }
}
