/*
 * Tests that GarmeNix events reach a local PlatformServer.Server as gzip-compressed,
 * Base64-encoded batches posted by ServerConsumer. They also test that a batch that could not be
 * sent stays as a .cache file under the data directory until a later instance sends it. The
 * constructor points the static GarmeNixManager settings at this test's server and temp directory,
 * so every instance the test builds shares them. Posted polls the server's recorded analytics list
 * and unzips the chosen post, and Dispose stops the server and removes the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlreRa.Tests
{
    /// <summary>
    /// GarmeNix with its batched gzip+Base64 sender, posting to the analytics route of the PlatformServer stand-in.
    /// </summary>
    public class ServerConsumerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own directory and never sees
        /// another test's cache files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The server is created here but not started; each test starts it, which lets the failure
        /// test track events while nothing answers.
        /// </summary>
        private readonly PlatformServer.Server _server = new PlatformServer.Server(0, null);

        public ServerConsumerTests()
        {
            // Batches go to the sa/ route; Posted reads them back from the server's analytics
            // list.
            GarmeNixManager.ServiceUrl = _server.BaseAddress + "sa/";
            GarmeNixManager.DataDirectory = _dir;
            // The tests parse the batches back with the same JavaScriptSerializer.
            GarmeNixManager.JsonSerializer = new JavaScriptSerializer().Serialize;
        }

        public void Dispose()
        {
            _server.Dispose();
            // An IOException, such as from a file still held open, is ignored so that cleanup
            // never fails a test.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>The batch of the index-th post, unzipped, once it has arrived.</summary>
        private string Posted(int index, int seconds)
        {
            JArray posts = _server.Data.List("analytics");
            JObject post = null;
            // Posts are added by the server on another thread, so the list is read under the lock
            // on _server.Data.Data. The index counts posts from 0 in arrival order, so Posted(1,
            // …) waits for the second post. The test fails with "nothing posted" once the given
            // number of seconds has passed.
            Assert.True(SpinWait.SpinUntil(() => { lock (_server.Data.Data) { post = posts.Count > index ? (JObject)posts[index] : null; } return post != null; },
                TimeSpan.FromSeconds(seconds)), "nothing posted");
            // Every post must be marked gzip "1", and its data_list holds Base64 text of gzipped
            // UTF-8 JSON, undone here in reverse order.
            Assert.Equal("1", (string)post["gzip"]);
            using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String((string)post["data_list"])), CompressionMode.Decompress))
            {
                return new StreamReader(gzip, Encoding.UTF8).ReadToEnd();
            }
        }

        private static GarmeNix NewGarmeNix()
        {
            return new GarmeNix(new SensorsAnalytics(new ServerConsumer(5)));
        }

        private string[] CacheFiles()
        {
            string dir = Path.Combine(_dir, "Cache");
            // A missing Cache directory counts as no cache files, so the empty check holds whether
            // or not the directory was ever made.
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.cache") : new string[0];
        }

        [Fact]
        public void TrackedEventsArePostedAsOneBatch()
        {
            _server.Start();
            GarmeNix garmeNix = NewGarmeNix().RegisterOrgCode("org1");
            garmeNix.TrackButtonClick("MainWindow", "Main", "btnSend", "Send");
            garmeNix.RegisterUserId("u1");

            // The click and the $SignUp that RegisterUserId raises must both be in post 0, that
            // is, in one batch. $SignUp's original_id equals the click's distinct_id, which links
            // the earlier id to u1.
            string json = Posted(0, 20);
            var events = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(json);
            var click = events.Single(e => (string)e["event"] == "$ClientClick");
            var properties = (Dictionary<string, object>)click["properties"];
            Assert.Equal("btnSend", properties["$element_path"]);
            Assert.Equal("org1", properties["orgCode"]);
            var signUp = events.Single(e => (string)e["event"] == "$SignUp");
            Assert.Equal("u1", signUp["distinct_id"]);
            Assert.Equal(click["distinct_id"], signUp["original_id"]);

            // ShutDown sends a second batch holding $ClientEnd, and the test expects no cache file
            // left once it has gone.
            garmeNix.ShutDown();
            Assert.Contains("$ClientEnd", Posted(1, 20));
            Assert.Empty(CacheFiles());
        }

        [Fact]
        public void BatchThatFailsIsKeptOnDiskAndSentNextTime()
        {
            GarmeNix first = NewGarmeNix();
            first.TrackViewShow("LoginWindow", "Login");
            first.ShutDown();

            // With the server not yet started, the failed batch must leave exactly one cache file
            // after ShutDown.
            string cache = Assert.Single(CacheFiles());

            _server.Start();
            GarmeNix next = NewGarmeNix();
            // The new instance tracks nothing itself, so post 0 can only be the cached batch; the
            // test waits up to 90 seconds for it.
            string json = Posted(0, 90);
            Assert.Contains("$ClientViewScreen", json);
            Assert.Contains("LoginWindow", json);
            // The file may be deleted only after the post arrives, so the test polls for up to 50
            // × 100 ms = 5 s.
            for (int i = 0; i < 50 && File.Exists(cache); i++)
            {
                Thread.Sleep(100);
            }
            Assert.False(File.Exists(cache));
            next.ShutDown();
        }
    }
}
