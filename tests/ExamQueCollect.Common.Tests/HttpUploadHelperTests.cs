/*
 * Tests HttpUploadHelper against an in-process PlatformServer.Server, giving each test its own
 * temporary directory that Dispose deletes. Run starts an upload and blocks until UploadCompleted
 * fires. Each test then checks the completed event's status, hint and argument, along with what
 * the server stored.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using ExamQueCollect.Common.Upload;
using ExamQueCollect.Model.Upload;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ExamQueCollect.Common.Tests
{
    /// <summary>The file upload against the platform stand-in's third/file/upload.htm, with the token in the URL as ServiceV8 puts it.</summary>
    public class HttpUploadHelperTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "eqc-up-" + Guid.NewGuid().ToString("N"));
        private readonly PlatformServer.Server server = new PlatformServer.Server(0, null).Start();

        public HttpUploadHelperTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(dir, true);
        }

        private string MakeFile(int size)
        {
            var file = Path.Combine(dir, "image.png");
            var bytes = new byte[size];
            // The fixed seed gives the same bytes on every run, so a failed byte comparison can be
            // reproduced.
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);
            return file;
        }

        private string IssuedUrl()
        {
            // The token goes in the query string and is issued by the server's own data. The
            // server accepts it until ExpireTokens is called.
            return server.BaseAddress + "third/file/upload.htm?version=V8&access_token=" + server.Data.IssueToken("t1001");
        }

        private static UploadCompletedEventArgs Run(HttpUploadHelper helper, string url, string file, object param)
        {
            UploadCompletedEventArgs completed = null;
            var done = new ManualResetEventSlim();
            helper.UploadCompleted += (s, e) => { completed = e; done.Set(); };
            helper.StartUpload(url, "local-1", file, "company-7", param);
            // The handler stores the event before signalling, so completed is set whenever Wait
            // returns true. The 60-second limit turns a hung upload into a failure.
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "upload did not finish");
            return completed;
        }

        [Fact]
        public void UploadsTheFileAsMultipartAndReportsProgress()
        {
            var file = MakeFile(4000000);
            var param = new object();
            var progress = new ConcurrentQueue<UploadProgressEventArgs>();
            var helper = new HttpUploadHelper();
            // A copy of each event's fields is queued, so the checks below see the values as they
            // were reported. The concurrent queue accepts reports from another thread.
            helper.UploadProgress += (s, e) => progress.Enqueue(new UploadProgressEventArgs { FileId = e.FileId, FileSize = e.FileSize, UploadSize = e.UploadSize, Argment = e.Argment });

            var completed = Run(helper, IssuedUrl(), file, param);

            Assert.Equal(UploadStatus.Success, completed.Status);
            Assert.Equal(4000000, completed.FileSize);
            Assert.Same(param, completed.Argment);
            // Hint carries the server's JSON reply, whose result holds the stored file name and
            // fileId.
            var result = JObject.Parse(completed.Hint)["result"];
            Assert.Equal("image.png", (string)result["fileName"]);
            Assert.Equal(File.ReadAllBytes(file), server.Data.GetFile((string)result["fileId"]));

            Assert.NotEmpty(progress);
            Assert.All(progress, p =>
            {
                Assert.Equal("local-1", p.FileId);
                Assert.Equal(4000000, p.FileSize);
                // Only the range 0 to 4000000 is checked for each report, not their order.
                Assert.InRange(p.UploadSize, 0, 4000000);
                Assert.Same(param, p.Argment);
            });
        }

        [Fact]
        public void ExpiredTokenAndMissingFileEndTheUploadWithTheirStatus()
        {
            var file = MakeFile(1000);
            string url = IssuedUrl();
            // Expiring the tokens after building the URL makes its token stale. The server's 401
            // then shows up in the Hint of an Exception status.
            server.Data.ExpireTokens();
            var failed = Run(new HttpUploadHelper(), url, file, null);
            Assert.Equal(UploadStatus.Exception, failed.Status);
            Assert.Contains("401", failed.Hint);

            // The URL's token is still stale, yet a missing file gives FileNotFound rather than
            // Exception.
            var missing = Run(new HttpUploadHelper(), url, Path.Combine(dir, "none.png"), null);
            Assert.Equal(UploadStatus.FileNotFound, missing.Status);
        }

        [Fact]
        public void AnUnreachableServerLeavesTheFileFreeAgain()
        {
            var file = MakeFile(1000);
            // Binding to port 0 and stopping at once gives a port nothing listens on, so the
            // upload's connection is refused.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var failed = Run(new HttpUploadHelper(), "http://127.0.0.1:" + port + "/third/file/upload.htm", file, null);

            Assert.Equal(UploadStatus.Exception, failed.Status);
            // Opening with FileShare.None throws if the helper still holds the file. This empty
            // using therefore checks that the file was released.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }
    }
}
