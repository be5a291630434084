/*
 * Runs the login-background update end to end. A picture is uploaded, and the server's
 * rotateImages entry is pointed at the returned file id. The test replaces the FileDownloadService
 * registered in SimpleIoc with one over its own factory, then constructs LoginBackgroundService
 * with no arguments. The update must report true. The saved file is named from the entry Id, img/1
 * becoming img_1.png, lies under the application data folder, and holds the uploaded bytes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json.Linq;
using WelriLix.Common.Http;
using WelriLix.Services;
using WelriLix.Services.FileService;
using Xunit;

namespace WelriLix.Services.Tests
{
    public class LoginBackgroundTests : IClassFixture<Platform>
    {
        private readonly Platform _platform;

        public LoginBackgroundTests(Platform platform)
        {
            _platform = platform;
        }

        [Fact]
        public async Task ThePushedPictureIsDownloadedAsTheLoginBackground()
        {
            var client = _platform.Login();
            var factory = new FileServiceFactory(client);
            string picture = Path.Combine(_platform.Dir, "bg.png");
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            UploadCompletedEventArgs uploaded = null;
            var upload = new FileUploadService(factory);
            upload.UploadCompleted += (s, e) => uploaded = e;
            await upload.StartUpload(picture);
            // filePath is the uploaded file id, so the service downloads exactly the bytes just
            // uploaded.
            _platform.Server.Data.Add("rotateImages", new JObject { ["number"] = "P0001", ["Id"] = "img/1", ["filePath"] = uploaded.FileId });
            // Unregister comes first, so a registration left by an earlier test is replaced by one
            // using this test's factory.
            SimpleIoc.Default.Unregister<FileDownloadService>();
            SimpleIoc.Default.Register(() => new FileDownloadService(factory));
            var service = new LoginBackgroundService();

            Assert.True(await service.CheckAndUpdateLoginBackgroundPath());

            string path = service.GetLoginBackgroundPath();
            Assert.Equal("img_1.png", Path.GetFileName(path));
            Assert.StartsWith(Platform.AppData, path);
            Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(path));
        }
    }
}
