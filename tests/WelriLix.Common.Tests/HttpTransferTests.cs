using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using WelriLix.Common.Http;
using WelriLix.Common.Receive;
using WelriLix.Common.Request;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.File;
using Xunit;

namespace WelriLix.Common.Tests
{
    /// <summary>
    /// A loopback HttpListener serves /file (in two parts, a second apart, so progress is reported),
    /// /text (a text reply, which the client takes as an error) and answers 404 for anything else;
    /// uploads go to the IM server's file routes of the PlatformServer stand-in.
    /// </summary>
    public class HttpTransferTests : IDisposable
    {
        private static readonly byte[] content = new byte[200 * 1024];
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public HttpTransferTests()
        {
            new Random(1).NextBytes(content);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Task.Run(() => Serve());
            Directory.CreateDirectory(dir);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    var response = context.Response;
                    switch (context.Request.Url.AbsolutePath)
                    {
                        case "/file":
                            response.ContentType = "application/octet-stream";
                            response.ContentLength64 = content.Length;
                            response.OutputStream.Write(content, 0, content.Length / 2);
                            response.OutputStream.Flush();
                            Thread.Sleep(1500);
                            response.OutputStream.Write(content, content.Length / 2, content.Length - content.Length / 2);
                            break;
                        case "/text":
                            byte[] text = System.Text.Encoding.UTF8.GetBytes("{\"code\":\"404\"}");
                            response.ContentType = "text/plain";
                            response.OutputStream.Write(text, 0, text.Length);
                            break;
                        default:
                            response.StatusCode = 404;
                            break;
                    }
                    response.Close();
                }
                catch (Exception) { }
            }
        }

        private DownloadCompletedEventArgs Download(string path, string fileName, List<DownloadProgressEventArgs> progress)
        {
            var helper = new HttpDownloadHelper();
            var done = new ManualResetEventSlim();
            DownloadCompletedEventArgs completed = null;
            helper.DownloadProgress += (s, e) => { lock (progress) progress.Add(e); };
            helper.DownloadCompleted += (s, e) => { completed = e; done.Set(); };
            helper.StartDownload(0, fileName, baseUrl + path, "id1");
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no DownloadCompleted");
            return completed;
        }

        [Fact]
        public void DownloadsTheFileWithProgressAndCompletedEvents()
        {
            string file = Path.Combine(dir, "a.bin");
            var progress = new List<DownloadProgressEventArgs>();
            var completed = Download("file", file, progress);

            Assert.Equal(DownloadStatus.Success, completed.Status);
            Assert.Equal("id1", completed.FileId);
            Assert.Equal(content.Length, completed.FileSize);
            Assert.Equal(content, File.ReadAllBytes(file));
            lock (progress)
            {
                // Once the reply's length is known, progress reports it with the bytes so far.
                Assert.Contains(progress, p => p.FileSize == content.Length && p.DownloadSize > 0 && p.DownloadSize < content.Length
                    && p.DownloadPercent == (int)(p.DownloadSize * 100 / content.Length) && p.FileId == "id1");
            }
        }

        [Fact]
        public void ReportsAMissingFileOrATextReplyAsFailed()
        {
            var missing = Download("nothing", Path.Combine(dir, "b.bin"), new List<DownloadProgressEventArgs>());
            Assert.Equal(DownloadStatus.Fail, missing.Status);
            Assert.False(File.Exists(Path.Combine(dir, "b.bin")));

            var text = Download("text", Path.Combine(dir, "c.bin"), new List<DownloadProgressEventArgs>());
            Assert.Equal(DownloadStatus.Fail, text.Status);
            Assert.Equal("{\"code\":\"404\"}", text.Hint);
        }

        private static UploadCompletedEventArgs Upload(string fileName, string fileId, string url)
        {
            var helper = new HttpUploadHelper();
            var done = new ManualResetEventSlim();
            UploadCompletedEventArgs completed = null;
            helper.UploadCompleted += (s, e) => { completed = e; done.Set(); };
            // As the chat window's offline send (FileSendControlModel.OffLineSend) builds them.
            string json = RequestJsonFileSend.GetJsonValue(new JsonFileSendInfo
            {
                Cversion = "100", UserNo = "teacher1", Password = "p", Licensee = "teacher2",
                FileUserType = FileUserType.P2P, FileId = fileId, FilePath = fileName, FileType = WelriLix.PlainObject.Enum.FileType.Default
            });
            helper.StartUpload(fileName, fileId, json, url);
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no UploadCompleted");
            return completed;
        }

        [Fact]
        public void AnOfflineFileSentToTheImServerIsDownloadedWholeByItsId()
        {
            string file = Path.Combine(dir, "作业.bin");
            File.WriteAllBytes(file, content);
            using (var server = new PlatformServer.Server(0, null).Start())
            {
                string url = GetFileURL.getUploadFileURL("127.0.0.1", server.Port.ToString(), FileUserType.P2P);
                var completed = Upload(file, "key1", url);
                Assert.Equal(UploadStatus.Success, completed.Status);
                Assert.Equal("key1", completed.FileId);
                Assert.Equal(UploadStatus.FileNotExists, Upload(Path.Combine(dir, "none.txt"), "key2", url).Status);

                // The receiver's download, by the id the chat message carries (ChatProcess2.GetImageDownloadUrlArg).
                var helper = new HttpDownloadHelper();
                var done = new ManualResetEventSlim();
                DownloadCompletedEventArgs downloaded = null;
                helper.DownloadCompleted += (s, e) => { downloaded = e; done.Set(); };
                string received = Path.Combine(dir, "received.bin");
                var arg = new imgUrlArg { ip = "127.0.0.1", port = server.Port.ToString(), userNo = "teacher2", password = "p", cversion = "100", fileId = "key1" };
                helper.StartDownload(0, received, GetFileURL.getDownFileURL(arg, "1001"), "key1");
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no DownloadCompleted");
                Assert.Equal(DownloadStatus.Success, downloaded.Status);
                Assert.Equal(content, File.ReadAllBytes(received));
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
