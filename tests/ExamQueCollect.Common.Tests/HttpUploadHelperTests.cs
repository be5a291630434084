using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ExamQueCollect.Common.Upload;
using ExamQueCollect.Model.Upload;
using Xunit;

namespace ExamQueCollect.Common.Tests
{
    public class HttpUploadHelperTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "eqc-up-" + Guid.NewGuid().ToString("N"));

        public HttpUploadHelperTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string MakeFile(int size)
        {
            var file = Path.Combine(dir, "image.png");
            var bytes = new byte[size];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);
            return file;
        }

        private static UploadCompletedEventArgs Run(HttpUploadHelper helper, string url, string file, object param)
        {
            UploadCompletedEventArgs completed = null;
            var done = new ManualResetEventSlim();
            helper.UploadCompleted += (s, e) => { completed = e; done.Set(); };
            helper.StartUpload(url, "local-1", file, "company-7", param);
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "upload did not finish");
            return completed;
        }

        [Fact]
        public void UploadsTheFileAsMultipartAndReportsProgress()
        {
            const string reply = "{\"status\":1,\"message\":\"ok\",\"result\":{\"fileName\":\"image.png\",\"size\":4000000,\"fileId\":\"srv-9\"}}";
            var file = MakeFile(4000000);
            var param = new object();
            var progress = new ConcurrentQueue<UploadProgressEventArgs>();
            using (var server = new UploadServer(200, reply))
            {
                var helper = new HttpUploadHelper();
                helper.UploadProgress += (s, e) => progress.Enqueue(new UploadProgressEventArgs { FileId = e.FileId, FileSize = e.FileSize, UploadSize = e.UploadSize, Argment = e.Argment });

                var completed = Run(helper, server.Url, file, param);

                Assert.Equal(UploadStatus.Success, completed.Status);
                Assert.Equal(reply, completed.Hint);
                Assert.Equal(4000000, completed.FileSize);
                Assert.Same(param, completed.Argment);

                var body = server.Body;
                var text = Encoding.UTF8.GetString(body);
                var boundary = server.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1];
                Assert.Contains("filename=\"image.png\";companyCode=\"company-7\"", text);
                Assert.EndsWith("\r\n--" + boundary + "--\r\n", text);
                int start = IndexOf(body, Encoding.UTF8.GetBytes("\r\n\r\n")) + 4;
                Assert.Equal(File.ReadAllBytes(file), body.Skip(start).Take(4000000).ToArray());
            }

            Assert.NotEmpty(progress);
            Assert.All(progress, p =>
            {
                Assert.Equal("local-1", p.FileId);
                Assert.Equal(4000000, p.FileSize);
                Assert.InRange(p.UploadSize, 0, 4000000);
                Assert.Same(param, p.Argment);
            });
        }

        [Fact]
        public void ServerErrorAndMissingFileEndTheUploadWithTheirStatus()
        {
            var file = MakeFile(1000);
            using (var server = new UploadServer(500, "broken"))
            {
                var failed = Run(new HttpUploadHelper(), server.Url, file, null);
                Assert.Equal(UploadStatus.Exception, failed.Status);
                Assert.Contains("500", failed.Hint);
            }

            var missing = Run(new HttpUploadHelper(), "http://127.0.0.1:9/", Path.Combine(dir, "none.png"), null);
            Assert.Equal(UploadStatus.FileNotFound, missing.Status);
        }

        private static int IndexOf(byte[] data, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                if (!pattern.Where((b, j) => data[i + j] != b).Any())
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
