/*
 * xUnit tests that run the game client in-process through TestClient, with a TestServer where one
 * is needed, advance time with Run and Until, and then check scene objects, log lines and player
 * state. One test drives BaseController's command queue directly, with no server at all. One
 * starts the client with a stored language preference and reads the title screen. One boots
 * against a server that has already been disposed, so the client reaches the restart screen, and
 * then starts a server on the same options to check that a touch signs in again and reaches the
 * title.
 */
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using Unlight.Models;
using UnityEngine;
using Xunit;

namespace Unlight.Tests
{
    public class BootTests
    {
        [Fact]
        public void BaseControllerRunsQueuedCommandsInOrderThroughItsSequence()
        {
            using (var client = new TestClient(null))
            {
                // A bare BaseController on its own GameObject; the client was given a null server,
                // so nothing here depends on a connection.
                var c = new GameObject("queue").AddComponent<BaseController>();
                var order = new List<string>();
                c.Commands += () => order.Add("a");
                // Commands added with += run one after another. This command queues a half-second
                // tween and then a function while it runs. The assertion below expects "after b's
                // tween" before "c", so work queued inside a command finishes, tween included,
                // before the next queued command starts.
                c.Commands += () =>
                {
                    order.Add("b");
                    c.AddTween(DOTween.Sequence().AppendInterval(0.5f));
                    c.AddFunc(() => order.Add("after b's tween"));
                };
                c.Commands += () => order.Add("c");
                // Until keeps advancing the client until the predicate holds; the string names
                // what is being waited for.
                client.Until(() => order.Count == 4, "the queued commands");
                Assert.Equal(new[] { "a", "b", "after b's tween", "c" }, order);

                // While the controller is paused, a newly added command must not run: after half a
                // second the count is still 4. It runs as soon as the pause is lifted.
                c.SetPause(true);
                c.Commands += () => order.Add("while paused");
                client.Run(0.5f);
                Assert.Equal(4, order.Count);
                c.SetPause(false);
                client.Until(() => order.Count == 5, "the command held by the pause");
                // The callback queued behind the tween must not have produced a DOTween callback
                // error in the log.
                Assert.False(client.Logged("DOTween callback error"));
            }
        }

        [Fact]
        public void TheTitleShowsTheBuildVersionAndThePlayersLanguage()
        {
            using (var server = new TestServer())
            using (var client = new TestClient(server, beforeStart: assets => PlayerPrefs.SetInt("PlayerLang", 1)))
            {
                client.Until(() => TestClient.Find<TitleController>() != null, "the title");
                // One extra second lets the title finish showing before its objects are read.
                client.Run(1f);
                Assert.Equal("1.0.0", GameObject.Find("Title/version").GetComponent<TMPro.TextMeshProUGUI>().text);
                Assert.False(TestClient.Active("Title/title[0]"));
                Assert.True(TestClient.Active("Title/title[1]"));
                Assert.True(client.Logged("Sound: BGM,Title"));
                Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
            }
        }

        [Fact]
        public void TheRestartScreenSignsInAgainAndReturnsToTheTitle()
        {
            // The server is created and disposed at once, so its options describe an endpoint
            // where nothing answers and the boot falls through to the restart screen.
            var ports = new TestServer();
            ports.Dispose();
            // Declared outside the using block because it is only created partway through and must
            // outlive the client; it is disposed after the client.
            TestServer server = null;
            using (var client = new TestClient(ports))
            {
                client.Until(() => TestClient.Find<RestartController>() != null, "the restart screen when no server answers");
                var first = TestClient.Find<RestartController>();
                first.Touch();
                // A touch while the server is still down must produce a new RestartController
                // instance, which is why the wait compares it against the first one.
                client.Until(() => TestClient.Find<RestartController>() != null && TestClient.Find<RestartController>() != first, "the restart screen again while the server is still down");
                // Reusing the disposed server's options puts the new server where the client is
                // already looking for one.
                server = new TestServer(ports.Server.Options);
                client.Run(1f);
                TestClient.Find<RestartController>().Touch();
                // AvatarRegister is expected because the fresh server holds no avatar for this
                // client.
                client.Until(() => TestClient.Find<TitleController>() != null && Player.Instance.GetState() == PlayerState.AvatarRegister, "the title after signing in again");
                Assert.Null(TestClient.Find<RestartController>());
                // The title music is still expected to start, from bundles fetched after the
                // reconnect.
                client.Until(() => client.Logged("Sound: BGM,Title,playing"), "the title's music from the bundles the boot could not fetch");
            }
            server.Dispose();
        }
    }
}
