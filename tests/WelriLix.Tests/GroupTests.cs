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
using Xunit;

namespace WelriLix.Tests
{
    /// <summary>
    /// The group file share: a file shared to a group goes up through the upload queue to the
    /// platform stand-in and comes back down through the download queue, each recorded in the
    /// user's database. The program runs in a domain of its own (its services are process-wide).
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

        /// <summary>The platform stand-in and the program's domain, logged in to it.</summary>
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

                Run = Im.InProgramDomain<ShareRun>("groupshare");
                Run.Init(Server.Port, Path.Combine(Dir, "WelriLix.db"));
            }

            public string Dir { get; }

            public PlatformServer.Server Server { get; }

            public ShareRun Run { get; }

            public void Dispose()
            {
                // The program's domain ends with the test process: unloading it under Mono while its
                // threads run crashes the runtime.
                Server.Dispose();
                try { Directory.Delete(Dir, true); } catch { }
            }
        }

        /// <summary>The program's side, in its own domain.</summary>
        public class ShareRun : MarshalByRefObject
        {
            /// <summary>The user's database from the shipped schema and the file services registered as the login does.</summary>
            public void Init(int platformPort, string database)
            {
                SqliteConnectionDataSource.DataSource = database;
                SQLiteHelper.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite", "WelriLix.db.sql")));
                DataService.Instance.Init("127.0.0.1:" + platformPort + "/");
                new Login().InitServices(DataService.Instance.ServerUrl, "teacher1", "p@ss-1");
            }

            /// <summary>Shares a file as the share window does; its final status and the file id.</summary>
            public Tuple<FileUploadStatus, string> Upload(string fileName, long size)
            {
                var statuses = new BlockingCollection<UploadArg>();
                string id = Guid.NewGuid().ToString("N");
                FileUploadProxy.FileUploadStatusChangedHandel onUpload = (s, a) => { if (a.Id == id) statuses.Add(a); };
                FileUploadProxy.Instance.FileUploadStatusChanged += onUpload;
                try
                {
                    FileUploadProxy.Instance.StartUploadFile(fileName, GroupId, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), id, size);
                    UploadArg arg = Take(statuses, a => a.FileUploadStatus != FileUploadStatus.StartUpload && a.FileUploadStatus != FileUploadStatus.Uploading);
                    return Tuple.Create(arg.FileUploadStatus, arg.FileId);
                }
                finally
                {
                    FileUploadProxy.Instance.FileUploadStatusChanged -= onUpload;
                }
            }

            /// <summary>
            /// Downloads a shared file as the share window does; what a cancel threw (null for
            /// nothing) and the final status. With cancelAtStart it is cancelled the moment the
            /// queue marks it Downloading, as a click on the window's cancel button can.
            /// </summary>
            public Tuple<string, FileDownloadStatus> Download(string fileId, string showName, string target, long size, bool cancelAtStart = false)
            {
                var statuses = new BlockingCollection<FileDownloadStatus>();
                string id = Guid.NewGuid().ToString("N");
                string thrown = null;
                FileDownloadProxy.FileDownloadStatusChangedHandel onDownload = (s, a) =>
                {
                    if (a.Id != id)
                    {
                        return;
                    }
                    if (cancelAtStart && a.FileDownloadStatus == FileDownloadStatus.Downloading)
                    {
                        try
                        {
                            FileDownloadProxy.Instance.CancelDownload(id);
                        }
                        catch (Exception ex)
                        {
                            thrown = ex.GetType().Name;
                        }
                    }
                    statuses.Add(a.FileDownloadStatus);
                };
                FileDownloadProxy.Instance.FileDownloadStatusChanged += onDownload;
                try
                {
                    FileDownloadProxy.Instance.DownloadFile(id, fileId, showName, FileDownloadProxy.Instance.GetFileName(target, true), size, GroupId);
                    FileDownloadStatus last = Take(statuses, st => st != FileDownloadStatus.StartDownload && st != FileDownloadStatus.Downloading);
                    return Tuple.Create(thrown, last);
                }
                finally
                {
                    FileDownloadProxy.Instance.FileDownloadStatusChanged -= onDownload;
                }
            }

            /// <summary>The file's records: "status|key|path" each.</summary>
            public string[] Records(string fileId)
            {
                return new fileInfoDAL().GetFileInfo(fileId).Select(r => r.status + "|" + r.key + "|" + r.sourceUrl).ToArray();
            }

            /// <summary>How the download queue sees the file when it is asked again.</summary>
            public FileDownloadStatus StatusOf(string fileId)
            {
                return FileDownloadProxy.Instance.GetFileDownloadStatus(Guid.NewGuid().ToString("N"), fileId).FileDownloadStatus;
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
        }

        [Fact]
        public void ASharedFileUploadsAndDownloadsBackWhole()
        {
            var data = new byte[300 * 1024 + 5];
            new Random(7).NextBytes(data);
            string source = Path.Combine(_platform.Dir, "方案.bin");
            File.WriteAllBytes(source, data);

            var upload = _platform.Run.Upload(source, data.Length);
            Assert.Equal(FileUploadStatus.UploadSuccess, upload.Item1);
            Assert.False(string.IsNullOrEmpty(upload.Item2));

            string target = Path.Combine(_platform.Dir, "down.bin");
            Assert.Equal(FileDownloadStatus.DownloadCompleted, _platform.Run.Download(upload.Item2, "方案.bin", target, data.Length).Item2);
            Assert.Equal(data, File.ReadAllBytes(target));

            // Both ends are in the user's file records; a later look at the file finds it downloaded.
            string[] records = _platform.Run.Records(upload.Item2);
            Assert.Contains("100|" + GroupId + "|" + source, records);
            Assert.Contains("101|" + GroupId + "|" + target, records);
            Assert.Equal(FileDownloadStatus.DownloadCompleted, _platform.Run.StatusOf(upload.Item2));
        }

        [Fact]
        public void ACancelAsTheDownloadStartsThrowsNothingAndTheDownloadRunsOn()
        {
            var data = new byte[64 * 1024 + 3];
            new Random(11).NextBytes(data);
            string source = Path.Combine(_platform.Dir, "课表.bin");
            File.WriteAllBytes(source, data);
            var upload = _platform.Run.Upload(source, data.Length);
            Assert.Equal(FileUploadStatus.UploadSuccess, upload.Item1);

            // The queue has marked the download Downloading but has not yet given it its service.
            string target = Path.Combine(_platform.Dir, "课表-down.bin");
            var result = _platform.Run.Download(upload.Item2, "课表.bin", target, data.Length, cancelAtStart: true);
            Assert.Null(result.Item1);
            Assert.Equal(FileDownloadStatus.DownloadCompleted, result.Item2);
            Assert.Equal(data, File.ReadAllBytes(target));
        }

        [Fact]
        public void AMissingFileFailsToUpload()
        {
            Assert.Equal(FileUploadStatus.UploadFail, _platform.Run.Upload(Path.Combine(_platform.Dir, "missing.bin"), 10).Item1);
        }
    }
}
