using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using WelriLix.Common;
using WelriLix.DataAccess.Sqlite;
using WelriLix.mvc.proxys.FileProxy;
using WelriLix.PlainObject.Enum;
using WelriLix.Service;
using WelriLix.SQLite;
using WelriLix.ViewModels.Login;
using Xunit;

namespace WelriLix.Tests
{
    /// <summary>
    /// The group file share: a file shared to a group goes up through the upload queue to the
    /// platform stand-in and comes back down through the download queue, each recorded in the
    /// user's database.
    /// </summary>
    public class GroupTests : IClassFixture<GroupTests.Platform>
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(40);
        private const string GroupId = "group_1001";
        private readonly Platform _platform;

        public GroupTests(Platform platform)
        {
            _platform = platform;
        }

        /// <summary>The platform stand-in, the user's database made from the shipped schema, and the file services registered as the login does.</summary>
        public class Platform : IDisposable
        {
            public Platform()
            {
                Dir = Path.Combine(Path.GetTempPath(), "welrilix-group-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Dir);
                string dataFile = Path.Combine(Dir, "platform.json");
                File.WriteAllText(dataFile, new JObject
                {
                    ["accounts"] = new JArray(new JObject { ["userName"] = "teacher1", ["password"] = "p@ss-1", ["userId"] = "teacher1" }),
                    ["companyCodes"] = new JArray(new JObject { ["code"] = "1001", ["companyCode"] = "1001", ["companyName"] = "School" }),
                }.ToString());
                Server = new PlatformServer.Server(0, dataFile).Start();

                SqliteConnectionDataSource.DataSource = Path.Combine(Dir, "WelriLix.db");
                SQLiteHelper.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite", "WelriLix.db.sql")));

                DataService.Instance.Init("127.0.0.1:" + Server.Port + "/");
                new Login().InitServices(DataService.Instance.ServerUrl, "teacher1", "p@ss-1");
            }

            public string Dir { get; }

            public PlatformServer.Server Server { get; }

            public void Dispose()
            {
                Server.Dispose();
                try { Directory.Delete(Dir, true); } catch { }
            }
        }

        /// <summary>The login page's model, for the service registration it makes after a login.</summary>
        private class Login : AccountLoginControlModel
        {
            public void InitServices(string server, string userNo, string password)
            {
                InitServiceClient(server, userNo, password);
            }
        }

        private static T Take<T>(BlockingCollection<T> items, Func<T, bool> done)
        {
            T item;
            while (items.TryTake(out item, Wait))
            {
                if (done(item))
                {
                    return item;
                }
            }
            throw new TimeoutException();
        }

        [Fact]
        public void ASharedFileUploadsAndDownloadsBackWhole()
        {
            var data = new byte[300 * 1024 + 5];
            new Random(7).NextBytes(data);
            string source = Path.Combine(_platform.Dir, "方案.bin");
            File.WriteAllBytes(source, data);

            var uploads = new BlockingCollection<FileUploadStatus>();
            string uploadId = Guid.NewGuid().ToString("N");
            FileUploadProxy.FileUploadStatusChangedHandel onUpload = (s, a) => { if (a.Id == uploadId) uploads.Add(a.FileUploadStatus); };
            FileUploadProxy.Instance.FileUploadStatusChanged += onUpload;
            UploadArg upload;
            try
            {
                upload = FileUploadProxy.Instance.StartUploadFile(source, GroupId, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), uploadId, data.Length);
                Assert.Equal(FileUploadStatus.UploadSuccess, Take(uploads, st => st != FileUploadStatus.StartUpload && st != FileUploadStatus.Uploading));
            }
            finally
            {
                FileUploadProxy.Instance.FileUploadStatusChanged -= onUpload;
            }
            Assert.False(string.IsNullOrEmpty(upload.FileId));

            var downloads = new BlockingCollection<FileDownloadStatus>();
            string downloadId = Guid.NewGuid().ToString("N");
            string target = FileDownloadProxy.Instance.GetFileName(Path.Combine(_platform.Dir, "down.bin"), true);
            FileDownloadProxy.FileDownloadStatusChangedHandel onDownload = (s, a) => { if (a.Id == downloadId) downloads.Add(a.FileDownloadStatus); };
            FileDownloadProxy.Instance.FileDownloadStatusChanged += onDownload;
            try
            {
                FileDownloadProxy.Instance.DownloadFile(downloadId, upload.FileId, "方案.bin", target, data.Length, GroupId);
                Assert.Equal(FileDownloadStatus.DownloadCompleted, Take(downloads, st => st != FileDownloadStatus.StartDownload && st != FileDownloadStatus.Downloading));
            }
            finally
            {
                FileDownloadProxy.Instance.FileDownloadStatusChanged -= onDownload;
            }
            Assert.Equal(data, File.ReadAllBytes(target));

            // Both ends are in the user's file records; a later look at the file finds it downloaded.
            var records = new fileInfoDAL().GetFileInfo(upload.FileId);
            Assert.Contains(records, r => r.status == "100" && r.key == GroupId);
            Assert.Contains(records, r => r.status == "101" && r.sourceUrl == target);
            Assert.Equal(FileDownloadStatus.DownloadCompleted, FileDownloadProxy.Instance.GetFileDownloadStatus(Guid.NewGuid().ToString("N"), upload.FileId).FileDownloadStatus);
        }

        [Fact]
        public void AMissingFileFailsToUpload()
        {
            var uploads = new BlockingCollection<FileUploadStatus>();
            string uploadId = Guid.NewGuid().ToString("N");
            FileUploadProxy.FileUploadStatusChangedHandel onUpload = (s, a) => { if (a.Id == uploadId) uploads.Add(a.FileUploadStatus); };
            FileUploadProxy.Instance.FileUploadStatusChanged += onUpload;
            try
            {
                FileUploadProxy.Instance.StartUploadFile(Path.Combine(_platform.Dir, "missing.bin"), GroupId, "2026-01-01 08:00:00", uploadId, 10);
                Assert.Equal(FileUploadStatus.UploadFail, Take(uploads, st => st != FileUploadStatus.StartUpload && st != FileUploadStatus.Uploading));
            }
            finally
            {
                FileUploadProxy.Instance.FileUploadStatusChanged -= onUpload;
            }
        }
    }
}
