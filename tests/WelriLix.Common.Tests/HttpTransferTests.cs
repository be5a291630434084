/*
 * Tests the IM file-transfer helpers against a local server and against a hand-written TCP server:
 * an offline file sent and received again, a missing file, and a download cut short. Download and
 * Upload attach a completion handler, start the transfer and block on a ManualResetEventSlim for
 * at most 20 seconds, then return the event arguments for the assertions. The content is 200 KB of
 * seeded random bytes, so the round trip compares the same data on every run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
    /// <summary>Uploads and downloads through the IM server's file routes of the PlatformServer stand-in.</summary>
    public class HttpTransferTests : IDisposable
    {
        /// <summary>
        /// Shared across tests, but refilled in every constructor with seed 1, so it always holds
        /// the same bytes.
        /// </summary>
        private static readonly byte[] content = new byte[200 * 1024];
        /// <summary>
        /// Port 0 lets the operating system pick a free port, which is read back through
        /// server.Port.
        /// </summary>
        private readonly PlatformServer.Server server = new PlatformServer.Server(0, null).Start();
        /// <summary>
        /// A new folder per test keeps downloaded files apart; Dispose removes it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public HttpTransferTests()
        {
            new Random(1).NextBytes(content);
            Directory.CreateDirectory(dir);
        }

        /// <summary>The receiver's download, by the id the chat message carries (ChatProcess2.GetImageDownloadUrlArg).</summary>
        private DownloadCompletedEventArgs Download(string fileId, string fileName)
        {
            var helper = new HttpDownloadHelper();
            var done = new ManualResetEventSlim();
            DownloadCompletedEventArgs completed = null;
            helper.DownloadCompleted += (s, e) => { completed = e; done.Set(); };
            // The download URL is built from the id the message carries plus the receiver's user
            // number and password.
            var arg = new imgUrlArg { ip = "127.0.0.1", port = server.Port.ToString(), userNo = "teacher2", password = "p", cversion = "100", fileId = fileId };
            helper.StartDownload(0, fileName, GetFileURL.getDownFileURL(arg, "1001"), fileId);
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no DownloadCompleted");
            return completed;
        }

        [Fact]
        public void AMissingFileIsReportedAsFailedWithTheServersReply()
        {
            var missing = Download("nothing", Path.Combine(dir, "b.bin"));
            Assert.Equal(DownloadStatus.Fail, missing.Status);
            // Hint carries the server's JSON reply body, and no file may be left behind for a
            // failed download.
            Assert.Equal("{\"code\":\"702\"}", missing.Hint);
            Assert.False(File.Exists(Path.Combine(dir, "b.bin")));
        }

        [Fact]
        public void ADownloadCutShortIsReportedAsFailed()
        {
            // A server that announces 1000 bytes and closes the connection after 100.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var serve = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream);
                    // Reads and discards the request line and headers up to the blank line before
                    // answering.
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    // Announces 1000 bytes but writes only 100 before the using blocks close the
                    // connection.
                    var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: 1000\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, 100);
                }
            });

            var helper = new HttpDownloadHelper();
            var done = new ManualResetEventSlim();
            DownloadCompletedEventArgs completed = null;
            helper.DownloadCompleted += (s, e) => { completed = e; done.Set(); };
            helper.StartDownload(0, Path.Combine(dir, "cut.bin"), "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/cut.bin");
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no DownloadCompleted");
            // Waiting on the server task surfaces its exceptions, and it ensures the listener is
            // stopped only after the reply has been written.
            serve.Wait();
            listener.Stop();

            Assert.Equal(DownloadStatus.Fail, completed.Status);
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
            // The JSON describes the file, the sender and the receiver; the URL picks the upload
            // route.
            helper.StartUpload(fileName, fileId, json, url);
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no UploadCompleted");
            return completed;
        }

        [Fact]
        public void AnOfflineFileSentToTheImServerIsDownloadedWholeByItsId()
        {
            string file = Path.Combine(dir, "作业.bin");
            File.WriteAllBytes(file, content);
            string url = GetFileURL.getUploadFileURL("127.0.0.1", server.Port.ToString(), FileUserType.P2P);
            var completed = Upload(file, "key1", url);
            Assert.Equal(UploadStatus.Success, completed.Status);
            Assert.Equal("key1", completed.FileId);
            // A path that does not exist still raises UploadCompleted, with the status
            // FileNotExists.
            Assert.Equal(UploadStatus.FileNotExists, Upload(Path.Combine(dir, "none.txt"), "key2", url).Status);

            string received = Path.Combine(dir, "received.bin");
            Assert.Equal(DownloadStatus.Success, Download("key1", received).Status);
            // The downloaded bytes must equal the uploaded 200 KB exactly.
            Assert.Equal(content, File.ReadAllBytes(received));
        }

        public void Dispose()
        {
            server.Dispose();
            // Failure to delete the temp folder is ignored, because it may still be held briefly
            // after the transfers.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
