using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using WelriLix.Common.Http;
using Xunit;

namespace WelriLix.Common.Tests
{
    /// <summary>
    /// A loopback HttpListener serves /file (in two parts, a second apart, so progress is reported),
    /// /text (a text reply, which the client takes as an error), takes uploads on /upload and
    /// answers 404 for anything else.
    /// </summary>
    public class HttpTransferTests : IDisposable
    {
        private static readonly byte[] content = new byte[200 * 1024];
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        private string uploadBody;
        private string uploadContentType;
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
                        case "/upload":
                            using (var reader = new StreamReader(context.Request.InputStream, System.Text.Encoding.UTF8))
                                uploadBody = reader.ReadToEnd();
                            uploadContentType = context.Request.ContentType;
                            byte[] reply = System.Text.Encoding.UTF8.GetBytes("{\"fileId\":\"srv1\"}");
                            response.ContentType = "application/json";
                            response.OutputStream.Write(reply, 0, reply.Length);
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

        private UploadCompletedEventArgs Upload(string fileName)
        {
            var helper = new HttpUploadHelper();
            var done = new ManualResetEventSlim();
            UploadCompletedEventArgs completed = null;
            helper.UploadCompleted += (s, e) => { completed = e; done.Set(); };
            helper.StartUpload(fileName, "id2", "{\"token\":\"t\"}", baseUrl + "upload");
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no UploadCompleted");
            return completed;
        }

        [Fact]
        public void UploadsTheFileWithItsJsonAndHandsOnTheReply()
        {
            string file = Path.Combine(dir, "note.txt");
            File.WriteAllText(file, "file body");
            var completed = Upload(file);

            Assert.Equal(UploadStatus.Success, completed.Status);
            Assert.Equal("{\"fileId\":\"srv1\"}", completed.Hint);
            Assert.Equal("id2", completed.FileId);
            Assert.Equal(9, completed.FileSize);
            Assert.StartsWith("multipart/form-data; boundary=", uploadContentType);
            Assert.Contains("name=\"params\"\r\n\r\n{\"token\":\"t\"}\r\n", uploadBody);
            Assert.Contains("name=\"note.txt\"; filename=\"note.txt\"", uploadBody);
            Assert.Contains("\r\n\r\nfile body\r\n--", uploadBody);

            Assert.Equal(UploadStatus.FileNotExists, Upload(Path.Combine(dir, "none.txt")).Status);
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
