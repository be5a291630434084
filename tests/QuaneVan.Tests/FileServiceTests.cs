/*
 * Tests FileService against an in-process PlatformServer.Server. Small files go up in one request,
 * large ones in parts that are merged. A file the server already holds is not sent again, and a
 * stale token calls the unauthorized callback once and then retries. CreateService builds each
 * service through the fluent setters, reading the token from a field that the unauthorized
 * callback replaces. Tests check the server's request Log and stored data as well as the bytes
 * that download back.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuaneVan;
using QuaneVan.Models;
using QuaneVan.Service;
using Xunit;

namespace QuaneVan.Tests
{
    public class FileServiceTests : IDisposable
    {
        private readonly PlatformServer.Server _server = new PlatformServer.Server(0, null).Start();
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "quanevan-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The sign-info callback reads this field afresh each time, so a token replaced by the
        /// unauthorized callback reaches the retry.
        /// </summary>
        private string _token;
        /// <summary>
        /// xUnit builds a new instance for each test, so this count starts at 0 every time.
        /// </summary>
        private int _unauthorizedCalls;

        public FileServiceTests()
        {
            Directory.CreateDirectory(_dir);
            _token = _server.Data.IssueToken("u1");
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_dir, true);
        }

        /// <summary>A service set up the way the suite's factories do it.</summary>
        private IFileService CreateService()
        {
            return new FileService()
                .SetSignInfo(() => Task.FromResult(new Hashtable { { "Authorization", _token } }))
                .SetHttpUrlFormat(_ => Task.FromResult(new Hashtable { { "version", "V1.0" } }))
                .SetOrgHttpUrl(_server.BaseAddress.TrimEnd('/') + "/api")
                .SetRequestMethodExtension(".htm")
                .SetSource("smesis")
                .SetRequestUnauthorizedFunc(() =>
                {
                    _unauthorizedCalls++;
                    // Issues a new valid token for the same user, so the retried request is
                    // accepted.
                    _token = _server.Data.IssueToken("u1");
                    return Task.FromResult(0);
                });
        }

        private string WriteFile(string name, int size, int seed)
        {
            var data = new byte[size];
            new Random(seed).NextBytes(data);
            string path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        private async Task<byte[]> Download(string fileId)
        {
            // Each download is saved to its own new path under the test directory, and the
            // returned path is read back.
            var (ok, path) = await CreateService().DownloadFile(fileId, Path.Combine(_dir, "down-" + Guid.NewGuid().ToString("N"))).ConfigureAwait(false);
            Assert.True(ok);
            return File.ReadAllBytes(path);
        }

        [Fact]
        public async Task SingleUploadDownloadsBackByteForByte()
        {
            string path = WriteFile("small.bin", 300 * 1024, 1);
            var service = CreateService();
            int lastProgress = 0;
            // Keeps only the last percentage reported, which must be 100 once the upload finishes.
            service.Progress = (p, s) => lastProgress = p;

            var (fileId, ok) = await service.FileUpload(path, UploadFileType.TXT);

            Assert.True(ok);
            Assert.Equal(100, lastProgress);
            Assert.Equal(File.ReadAllBytes(path), await Download(fileId));
            Assert.Contains(_server.Log, l => l.EndsWith("/api/file/sign/upload.htm"));
        }

        [Fact]
        public async Task MultipartUploadIsMergedAndDownloadsBack()
        {
            // This file is large enough to be split; the test expects three storage requests in
            // the log and a merge call.
            string path = WriteFile("big.bin", 11 * 1024 * 1024 + 123, 2);

            var (fileId, ok) = await CreateService().FileUpload(path, UploadFileType.Video);

            Assert.True(ok);
            Assert.Equal(3, _server.Log.Count(l => l.Contains("/quanevan/storage/")));
            Assert.Contains(_server.Log, l => l.EndsWith("/api/file/upload/merge.htm"));
            Assert.Equal(File.ReadAllBytes(path), await Download(fileId));
        }

        [Fact]
        public async Task AFileTheServerHoldsIsNotSentAgain()
        {
            string path = WriteFile("again.bin", 1000, 3);
            var (first, _) = await CreateService().FileUpload(path, UploadFileType.Normal);
            // The PUT count after the first upload; the second upload of the same file must add
            // none and return the same fileId.
            int puts = _server.Log.Count(l => l.StartsWith("PUT"));

            var (second, ok) = await CreateService().FileUpload(path, UploadFileType.Normal);

            Assert.True(ok);
            Assert.Equal(first, second);
            Assert.Equal(puts, _server.Log.Count(l => l.StartsWith("PUT")));
        }

        [Fact]
        public async Task AStaleTokenCallsTheUnauthorizedHandlerOnceAndRetries()
        {
            string path = WriteFile("stale.bin", 2000, 4);
            // The token from the constructor is now stale, so the first request is refused and the
            // callback must run exactly once before the retry succeeds.
            _server.Data.ExpireTokens();

            var (fileId, ok) = await CreateService().FileUpload(path, UploadFileType.Normal);

            Assert.True(ok);
            Assert.Equal(1, _unauthorizedCalls);
            Assert.Equal(File.ReadAllBytes(path), await Download(fileId));
        }

        [Fact]
        public async Task UploadFailsWhenTheTokenStaysStale()
        {
            string path = WriteFile("refused.bin", 2000, 5);
            // Built without CreateService, with a fixed token the unauthorized callback never
            // replaces, so the retry is refused again.
            var service = new FileService()
                .SetSignInfo(() => Task.FromResult(new Hashtable { { "Authorization", "stale" } }))
                .SetOrgHttpUrl(_server.BaseAddress.TrimEnd('/') + "/api")
                .SetRequestMethodExtension(".htm")
                .SetRequestUnauthorizedFunc(() => { _unauthorizedCalls++; return Task.FromResult(0); });

            var (fileId, ok) = await service.FileUpload(path, UploadFileType.Normal);

            Assert.False(ok);
            Assert.Null(fileId);
            // A second refusal ends the upload instead of calling the callback again.
            Assert.Equal(1, _unauthorizedCalls);
        }

        [Fact]
        public async Task ADownloadAfterACancelledOneRunsToTheEnd()
        {
            string path = WriteFile("twice.bin", 2000, 7);
            var (fileId, _) = await CreateService().FileUpload(path, UploadFileType.Normal);
            IFileService service = CreateService();
            // A cancel issued before any download must not stop a later download on the same
            // service.
            await service.SetCancel();

            var (ok, saved) = await service.DownloadFile(fileId, Path.Combine(_dir, "after-cancel"));

            Assert.True(ok);
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(saved));
        }

        [Fact]
        public async Task SaveTagOnUploadAndDeleteTagRemovesTheFile()
        {
            string path = WriteFile("tag.bin", 500, 6);
            var (fileId, ok) = await CreateService().SetIsSaveTag(true).FileUpload(path, UploadFileType.Normal);
            Assert.True(ok);
            Assert.True((bool)_server.Data.Find("files", "fileId", fileId)["saved"]);
            // A new service that has uploaded nothing gets false from SaveTag.
            Assert.False(await CreateService().SaveTag());

            Assert.True(await CreateService().DeleteTag(fileId));

            // After DeleteTag the file is gone: the download reports not found, and no download
            // URL comes back.
            var (found, _) = await CreateService().DownloadFile(fileId, _dir);
            Assert.False(found);
            Assert.Null(await CreateService().GetFileDownloadUrl(fileId));
        }
    }
}
