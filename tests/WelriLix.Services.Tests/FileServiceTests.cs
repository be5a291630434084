/*
 * Round-trips files through FileUploadService and FileDownloadService, both built from a
 * FileServiceFactory over the logged-in client. The helpers await the Start methods and then
 * return what the completion handlers captured. They therefore rely on UploadCompleted and
 * DownloadCompleted being raised before the awaited task finishes; otherwise they return null.
 * Test files are random bytes under the fixture's folder with unique names, so tests never
 * overwrite each other's files.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using WelriLix.Common.Http;
using WelriLix.Services.FileService;
using Xunit;

namespace WelriLix.Services.Tests
{
    public class FileServiceTests : IClassFixture<Platform>
    {
        private readonly Platform _platform;
        private readonly FileServiceFactory _factory;

        public FileServiceTests(Platform platform)
        {
            _platform = platform;
            _factory = new FileServiceFactory(_platform.Login());
        }

        private string WriteFile(int size)
        {
            var data = new byte[size];
            // Seeding Random with the size makes the content the same for a given size, so a
            // failed comparison can be reproduced.
            new Random(size).NextBytes(data);
            string path = Path.Combine(_platform.Dir, Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, data);
            return path;
        }

        private async Task<UploadCompletedEventArgs> Upload(string path)
        {
            UploadCompletedEventArgs completed = null;
            var upload = new FileUploadService(_factory);
            upload.UploadCompleted += (s, e) => completed = e;
            // The second argument is a key handed back on the completion event, asserted as k1
            // below.
            await upload.StartUpload(path, "k1").ConfigureAwait(false);
            return completed;
        }

        private async Task<byte[]> Download(string fileId, long size)
        {
            string target = Path.Combine(_platform.Dir, Guid.NewGuid().ToString("N") + ".down");
            DownloadCompletedEventArgs completed = null;
            var download = new FileDownloadService(_factory);
            download.DownloadCompleted += (s, e) => completed = e;
            // StartDownload reports success as a bool, and the event must name exactly the target
            // path given here.
            Assert.True(await download.StartDownload(size, target, fileId, "k2").ConfigureAwait(false));
            Assert.Equal(target, completed.FileName);
            return File.ReadAllBytes(target);
        }

        [Fact]
        public async Task AFileUploadedDownloadsBackByteForByte()
        {
            // The size is used three times: as the Random seed, as the expected FileSize, and as
            // the length passed to the download.
            const int size = 200 * 1024;
            string path = WriteFile(size);

            var completed = await Upload(path);

            Assert.Equal("k1", completed.Key);
            Assert.Equal(size, completed.FileSize);
            Assert.Equal(File.ReadAllBytes(path), await Download(completed.FileId, size));
        }

        [Fact]
        public async Task AMissingFileIsReportedWithoutARequest()
        {
            // Reading the log count first lets the test prove that no request went out. A missing
            // path still raises UploadCompleted, with a null FileId.
            int requests = _platform.Server.Log.Count;

            var completed = await Upload(Path.Combine(_platform.Dir, "missing.bin"));

            Assert.NotNull(completed);
            Assert.Null(completed.FileId);
            Assert.Equal(requests, _platform.Server.Log.Count);
        }

        [Fact]
        public async Task AnUnknownFileFailsToDownload()
        {
            var download = new FileDownloadService(_factory);

            // No handler is attached; only the false return is checked for an id the server does
            // not know.
            Assert.False(await download.StartDownload(10, Path.Combine(_platform.Dir, "x.bin"), "no-such-file"));
        }
    }
}
