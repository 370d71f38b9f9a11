/*
 * Checks the client's start-up download of asset bundles against a test server by counting the
 * bundle GET lines in the server's log. The first test starts twice on one prefs file to show that
 * the second start fetches nothing. The second edits one hash in the list between two starts, so
 * only that bundle is fetched again. The third adds an entry the server lacks, which is counted
 * and skipped. Www gives each test that edits the list its own copy of the asset folder, so the
 * shared folder is left unchanged.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Unlight.Tests
{
    public class AssetTests
    {
        /// <summary>
        /// The hash list's path under the www root, which the tests edit; Downloads leaves its own
        /// fetch out of the count.
        /// </summary>
        const string List = "1_00/Android/AssetBundles/AssetBundleHashs.txt";

        /// <summary>
        /// Counts the bundle GETs in the log and leaves out the hash list's fetch, so the number is
        /// bundles only; it reads the log under the same lock the tests take to clear it.
        /// </summary>
        static int Downloads(TestServer server)
        {
            lock (server.Log) return server.Log.Count(l => l.Contains("[http] GET /1_00/Android/AssetBundles/") && !l.Contains("AssetBundleHashs"));
        }

        static void ToTitle(TestClient client)
        {
            // Reaching the title means the download phase is over, so every count and asset check
            // is made after this returns.
            client.Until(() => TestClient.Find<TitleController>() != null, "the title");
        }

        /// <summary>A copy of the server's asset folder whose hash list the test may change.</summary>
        static string Www()
        {
            // A fresh GUID in the folder name keeps tests that run side by side from editing the
            // same list.
            string www = Path.Combine(Path.GetTempPath(), "unlight-www-" + System.Guid.NewGuid().ToString("N"));
            TestClient.Copy(Path.Combine(System.AppContext.BaseDirectory, "www"), www);
            return www;
        }

        [Fact]
        public void TheFirstStartDownloadsEveryBundleAndTheSecondNone()
        {
            using (var server = new TestServer())
            {
                string prefs = TestClient.NewPrefsFile();
                using (var client = new TestClient(server, prefs))
                {
                    ToTitle(client);
                    // The served list has seven bundles, so a first start on empty prefs fetches
                    // all seven.
                    Assert.Equal(7, Downloads(server));
                    // The counter text is read exactly as shown, with its space after the slash.
                    Assert.Equal("7/ 7", EngineHost.FindAny("DownLoadingCountText").GetComponent<UnityEngine.UI.Text>().text);
                    // The first AudioSource on "Sound" carries the title music; its clip can
                    // arrive after the title controller exists, hence the wait.
                    var bgm = GameObject.Find("Sound").GetComponents<AudioSource>()[0];
                    client.Until(() => bgm.clip != null, "the title's clip");
                    Assert.Equal("Title", bgm.clip.name);
                    Assert.True(bgm.isPlaying);
                    // One asset from each kind of content must resolve once the download is done.
                    Assert.NotNull(SpriteManager.Instance.GetSprite("001"));
                    Assert.NotNull(ULMaterial.GetInstance().GetData("chara001mat"));
                    Assert.NotNull(AvatarPartsManager.Instance.CreateAvatarParts("hair01"));
                }
                // A second client on the same prefs file finds its stored hashes equal to the
                // list, so no new GET is logged and the total stays at 7.
                using (var client = new TestClient(server, prefs))
                {
                    ToTitle(client);
                    Assert.Equal(7, Downloads(server));
                }
            }
        }

        [Fact]
        public void OnlyABundleWhoseHashChangedIsDownloadedAgain()
        {
            string www = Www();
            using (var server = new TestServer(wwwPath: www))
            {
                string prefs = TestClient.NewPrefsFile();
                // The first start fills the prefs with every bundle's hash.
                using (var client = new TestClient(server, prefs)) ToTitle(client);
                string list = Path.Combine(www, List);
                // Only the se/se entry's hash is changed; all other entries stay equal to what the
                // prefs hold.
                File.WriteAllText(list, File.ReadAllText(list).Replace("se/se,00000000000000000000000000000001", "se/se,00000000000000000000000000000002"));
                // Clearing the log makes the next count cover the second start alone.
                lock (server.Log) server.Log.Clear();
                using (var client = new TestClient(server, prefs)) ToTitle(client);
                Assert.Equal(1, Downloads(server));
                Assert.True(server.Logged("GET /1_00/Android/AssetBundles/se/se 200"));
            }
        }

        [Fact]
        public void AMissingBundleIsCountedAndSkipped()
        {
            string www = Www();
            // The appended entry names a bundle the server doesn't have, so its GET answers 404.
            File.AppendAllText(Path.Combine(www, List), "sprites/missing,00000000000000000000000000000001\n");
            using (var server = new TestServer(wwwPath: www))
            using (var client = new TestClient(server))
            {
                ToTitle(client);
                Assert.True(server.Logged("GET /1_00/Android/AssetBundles/sprites/missing 404"));
                // The missing bundle still counts toward the total: seven served plus one missing
                // gives "8/ 8".
                Assert.Equal("8/ 8", EngineHost.FindAny("DownLoadingCountText").GetComponent<UnityEngine.UI.Text>().text);
                // The failed fetch doesn't stop the other bundles from loading.
                Assert.NotNull(SpriteManager.Instance.GetSprite("001"));
            }
        }
    }
}
