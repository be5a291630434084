using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using Xunit;

namespace AlreRa.Tests
{
    /// <summary>
    /// GarmeNix with its batched gzip+Base64 sender, posting to a loopback sink.
    /// </summary>
    public class ServerConsumerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly int _port;
        private HttpListener _sink;
        private readonly BlockingCollection<string> _received = new BlockingCollection<string>();

        public ServerConsumerTests()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            _port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            GarmeNixManager.ServiceUrl = "http://127.0.0.1:" + _port + "/sa/";
            GarmeNixManager.DataDirectory = _dir;
            GarmeNixManager.JsonSerializer = new JavaScriptSerializer().Serialize;
        }

        public void Dispose()
        {
            StopSink();
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        private void StartSink()
        {
            _sink = new HttpListener();
            _sink.Prefixes.Add(GarmeNixManager.ServiceUrl);
            _sink.Start();
            var listener = _sink;
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    var form = HttpUtility.ParseQueryString(body);
                    Assert.Equal("1", form["gzip"]);
                    using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(form["data_list"])), CompressionMode.Decompress))
                    {
                        _received.Add(new StreamReader(gzip, Encoding.UTF8).ReadToEnd());
                    }
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        private void StopSink()
        {
            if (_sink != null)
            {
                _sink.Close();
                _sink = null;
            }
        }

        private static GarmeNix NewGarmeNix()
        {
            return new GarmeNix(new SensorsAnalytics(new ServerConsumer(5)));
        }

        private string[] CacheFiles()
        {
            string dir = Path.Combine(_dir, "Cache");
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.cache") : new string[0];
        }

        [Fact]
        public void TrackedEventsArePostedAsOneBatch()
        {
            StartSink();
            GarmeNix garmeNix = NewGarmeNix().RegisterOrgCode("org1");
            garmeNix.TrackButtonClick("MainWindow", "Main", "btnSend", "Send");
            garmeNix.RegisterUserId("u1");

            Assert.True(_received.TryTake(out string json, TimeSpan.FromSeconds(20)), "nothing posted");
            var events = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(json);
            var click = events.Single(e => (string)e["event"] == "$ClientClick");
            var properties = (Dictionary<string, object>)click["properties"];
            Assert.Equal("btnSend", properties["$element_path"]);
            Assert.Equal("org1", properties["orgCode"]);
            var signUp = events.Single(e => (string)e["event"] == "$SignUp");
            Assert.Equal("u1", signUp["distinct_id"]);
            Assert.Equal(click["distinct_id"], signUp["original_id"]);

            garmeNix.ShutDown();
            Assert.True(_received.TryTake(out json, TimeSpan.FromSeconds(20)), "end not posted");
            Assert.Contains("$ClientEnd", json);
            Assert.Empty(CacheFiles());
        }

        [Fact]
        public void BatchThatFailsIsKeptOnDiskAndSentNextTime()
        {
            GarmeNix first = NewGarmeNix();
            first.TrackViewShow("LoginWindow", "Login");
            first.ShutDown();

            string cache = Assert.Single(CacheFiles());

            StartSink();
            GarmeNix next = NewGarmeNix();
            Assert.True(_received.TryTake(out string json, TimeSpan.FromSeconds(90)), "kept batch not sent");
            Assert.Contains("$ClientViewScreen", json);
            Assert.Contains("LoginWindow", json);
            for (int i = 0; i < 50 && File.Exists(cache); i++)
            {
                Thread.Sleep(100);
            }
            Assert.False(File.Exists(cache));
            next.ShutDown();
        }
    }
}
