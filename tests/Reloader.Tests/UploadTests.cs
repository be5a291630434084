/*
 * Runs the document and package uploaders against a local platform server after a real login, then
 * checks both what the server stored and the local upload state. RunUpload subscribes to the
 * progress and error events before starting, waits until the upload completes or fails, then stops
 * the uploader, so each test sees exactly one finished run. FileRequests counts hits on the file
 * route in the server's request log, which shows how the content was split into requests. The
 * resume test builds the same plan and parts the uploader would, and sends some of them by hand
 * before the uploader runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Reloader.Common;
using Reloader.DAL;
using Reloader.Model;
using Reloader.Service;
using Xunit;

namespace Reloader.Tests
{
    /// <summary>
    /// Uploads as MainForm starts them (UploadScorm / UploadDocument over UploadServerBase), against
    /// the platform stand-in after a login.
    /// </summary>
    public class UploadTests : IDisposable
    {
        private readonly ReloaderDb _db = new ReloaderDb();
        private readonly PlatformFixture _platform;

        public UploadTests()
        {
            // The server is given the test database's folder, so it is created after the database
            // and disposed before it.
            _platform = new PlatformFixture(_db.Folder);
            string error;
            // The test expects -1 from a successful login with these credentials; any other value
            // fails here, before any upload is tried.
            Assert.Equal(-1, new LoginServer().Login(PlatformFixture.UserName, PlatformFixture.Password, _platform.Server.BaseAddress, false, null, null, out error));
            // Must follow the login, because the course is chosen from what the login brought
            // back.
            _db.SelectCourseFromLogin();
        }

        public void Dispose()
        {
            _platform.Dispose();
            _db.Dispose();
        }

        private int FileRequests()
        {
            // The log is counted under a lock on the log itself, since the server may still be
            // adding entries from its request threads.
            lock (_platform.Server.Log)
            {
                // Only requests ending in the file upload route count; plan and metadata calls are
                // left out.
                return _platform.Server.Log.Count(l => l.EndsWith("reloader/upload/file.htm"));
            }
        }

        /// <summary>
        /// Runs an upload to its end; returns the error remark, or null.
        /// </summary>
        private static string RunUpload(UploadServerBase upload, params int[] ids)
        {
            bool completed = false;
            string error = null;
            // Progress can be reported many times, and completed stays true once any report marks
            // the upload finished.
            upload.UploadProgressChanged += (s, e) => completed |= e.IsCompleted;
            upload.UploadError += (s, e) => error = e.Remark;
            upload.Upload(ids);
            // An error event ends the wait as well, and its remark is returned so the caller's
            // Assert.Null shows it.
            ReloaderDb.WaitFor(() => completed || error != null, "the upload");
            // The uploader is stopped even after success, so its worker does not carry on into the
            // next call.
            upload.StopUpload();
            return error;
        }

        private static string WriteScormWithFolders(string folder)
        {
            string manifest = ImportTests.WriteScormPackage(folder);
            // Each SCO in its own folder, with a few files and a subfolder, as packages come.
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("href=\"sco1.html\"", "href=\"sco1/index.html\"").Replace("href=\"sco2.html\"", "href=\"sco2/index.html\""));
            foreach (string sco in new[] { "sco1", "sco2" })
            {
                string dir = Path.Combine(folder, sco);
                Directory.CreateDirectory(dir);
                // Padding brings each of the three files in a folder to about 200 bytes, which
                // forces several zip batches under the request size limit.
                File.WriteAllText(Path.Combine(dir, "index.html"), "<html><head><title>" + sco + "</title></head><body>" + new string('x', 150) + "</body></html>");
                File.WriteAllText(Path.Combine(dir, "style.css"), "body{}" + new string(' ', 180));
                Directory.CreateDirectory(Path.Combine(dir, "js"));
                File.WriteAllText(Path.Combine(dir, "js", "script.js"), "var a=1;" + new string(' ', 180));
            }
            return manifest;
        }

        [Fact]
        public void AScormPackageUploadsInZipBatchesAndItsMetadataReachesTheServer()
        {
            LMS_SCORM_COURSE course = ImportTests.ImportScorm(WriteScormWithFolders(_db.NewFolder("pkg")));

            Assert.Null(RunUpload(new UploadScorm(), course.ID));

            // 3 files of about 200 bytes a folder, at most 400 bytes a request: several zips.
            Assert.True(FileRequests() >= 4, "zip batches sent: " + FileRequests());
            // The server wraps each submission in a "data" object, and exactly one package record
            // must exist.
            JObject scorm = (JObject)Assert.Single(_platform.Server.Data.List("reloaderScorms"))["data"];
            Assert.Equal("安全用电", (string)scorm["scormVo"]["title"]);
            Assert.Equal(ReloaderDb.CourseId, (string)scorm["scormVo"]["lmsSpecialtyCourseId"]);
            // Each of the two SCOs becomes one knowledge point record and one directory tree on
            // the server.
            Assert.Equal(2, _platform.Server.Data.List("reloaderKnowledges").Count);
            JArray dirs = _platform.Server.Data.List("reloaderDirs");
            Assert.Equal(2, dirs.Count);
            // The JSONPath $..sourceVOList[*] collects files at any depth; the file stored under
            // its fileUrlMappingId must be the page itself.
            JToken index = dirs.SelectTokens("$..sourceVOList[*]").First(f => (string)f["fileName"] == "index.html");
            Assert.Contains("<title>sco", Encoding.UTF8.GetString(_platform.Server.Data.GetFile((string)index["fileUrlMappingId"])));
            // The js subfolder arrives as a nested dirVOList entry, which shows that subfolders
            // are walked and their files sent.
            JToken script = dirs.SelectTokens("$..dirVOList[*]").First(d => (string)d["dirName"] == "js")["sourceVOList"][0];
            Assert.StartsWith("var a=1;", Encoding.UTF8.GetString(_platform.Server.Data.GetFile((string)script["fileUrlMappingId"])));

            DataRow row = new dLMS_SCORM_COURSE().SelectByLocalId(course.ID).Rows[0];
            // After success the package and each of its knowledge points carry upload state 1, and
            // LMS_ID holds the id the server gave the package.
            Assert.Equal("1", row["LOCAL_UPLOAD_STATE"].ToString());
            Assert.Equal((string)_platform.Server.Data.List("reloaderScorms")[0]["id"], row["LMS_ID"]);
            Assert.All(new dLMS_SCORM_KNOWLEAGE().SelectByScormId(course.ID).AsEnumerable(), lo => Assert.Equal("1", lo["LOCAL_UPLOAD_STATE"].ToString()));

            // Uploading it again, as MainForm does: the client has dropped the finished upload's
            // files and plan, and its file records and the platform's copy go first.
            string temp = UploadFileEx.GetUploadTempDir(course.LOCAL_THUMB_PICTURE_PATH);
            // Waits until cleanup after the finished upload leaves at most one entry in the
            // temporary folder, before its resources are removed.
            ReloaderDb.WaitFor(() => Directory.GetFileSystemEntries(temp).Length <= 1, "the upload's temporary files to go");
            UploadFileEx.DeleteResource(course.LOCAL_THUMB_PICTURE_PATH);
            // Local file records for the package go first, so the second run plans its files
            // afresh.
            new dSourceFile().Delete(new SourceFile { SourceId = course.ID }, (int)SourceType.Scorm);
            ServiceV8Helper.DeleteLmsScorm(row["LMS_ID"].ToString(), "");
            Assert.Null(RunUpload(new UploadScorm(), course.ID));
            // Single shows the old server copy was deleted, and LMS_ID now points at the new copy.
            Assert.Equal((string)Assert.Single(_platform.Server.Data.List("reloaderScorms"))["id"], new dLMS_SCORM_COURSE().SelectByLocalId(course.ID).Rows[0]["LMS_ID"]);
        }

        private LMS_RESOURCE_DOC ImportDocument(byte[] content)
        {
            string file = Path.Combine(_db.NewFolder("docs"), "教案.pdf");
            File.WriteAllBytes(file, content);
            var import = new ImportSource();
            LMS_RESOURCE_DOC doc = null;
            import.importDoc(new[] { file }, d => doc = d ?? doc, msg => Assert.Null(msg));
            ReloaderDb.WaitFor(() => !import.IsThreadRun(), "the document import");
            return doc;
        }

        private JObject UploadedDocument()
        {
            return (JObject)Assert.Single(_platform.Server.Data.List("reloaderDocuments"))["data"];
        }

        [Fact]
        public void ADocumentUploadsAsOneFile()
        {
            byte[] content = Encoding.UTF8.GetBytes("%PDF-1.4 lesson plan");
            LMS_RESOURCE_DOC doc = ImportDocument(content);

            Assert.Null(RunUpload(new UploadDocument(), doc.ID));

            // A small document goes up in a single file request, with no slicing.
            Assert.Equal(1, FileRequests());
            JObject attachment = (JObject)UploadedDocument()["attachmentList"][0];
            Assert.Equal("pdf", (string)attachment["suffixName"]);
            Assert.Equal(content, _platform.Server.Data.GetFile((string)attachment["fsAttachId"]));
            Assert.Equal(1, new dLMS_RESOURCE_DOC().SelectByLocalId(doc.ID).LOCAL_UPLOAD_STATE);
        }

        /// <summary>
        /// An earlier run made the plan and sent part of a sliced file, then stopped: the next run
        /// reads the server's progress and sends only the parts it lacks.
        /// </summary>
        [Fact]
        public void AnInterruptedUploadResumesFromTheServersProgress()
        {
            // 2000 bytes whose values cycle through 0 to 250, so a part sent to the wrong place
            // would change the stored content.
            byte[] content = Enumerable.Range(0, 2000).Select(i => (byte)(i % 251)).ToArray();
            LMS_RESOURCE_DOC doc = ImportDocument(content);
            string key = doc.LOCAL_ID;

            // What the interrupted run left: its plan saved locally and on the server, and 2 of
            // the 5 parts sent.
            UploadFileProcessInfo process = ServiceV8Helper.GetUploadProcess(key);
            // A TotalNum of 0 means the server holds no progress for this key yet. The plan is
            // then sliced by process.InByte, which here gives five parts.
            Assert.Equal(0, process.TotalNum);
            List<FileMetaConfigInfo> plan = new[] { doc.LOCAL_RESOURCE_PATH }.CreateFileMetaInfos(UploadFileEx.GetUploadTempDir(key), process.InByte, false).ToList();
            Directory.CreateDirectory(UploadFileEx.GetUploadTempDir(key));
            // The plan is saved locally and also sent to the server, so both sides hold the same
            // plan when the uploader resumes.
            File.WriteAllText(UploadFileEx.GetUploadConfigFileName(key), JsonConvert.SerializeObject(plan));
            ServiceV8Helper.UploadConfig(key, true, plan);
            List<FileUploadParam> parts = plan.CreateUploadParams(key).ToList();
            Assert.Equal(5, parts.Count);
            foreach (FileUploadParam part in parts.Take(2))
            {
                // Sends the first two parts by hand, as the interrupted run would have.
                ServiceV8Helper.UploadFile(part, part.GetFileParamData());
            }
            int before = FileRequests();

            Assert.Null(RunUpload(new UploadDocument(), doc.ID));

            // Only the missing parts go out: 5 parts minus the 2 already sent gives 3 requests.
            Assert.Equal(3, FileRequests() - before);
            JObject attachment = (JObject)UploadedDocument()["attachmentList"][0];
            Assert.Equal(content, _platform.Server.Data.GetFile((string)attachment["fsAttachId"]));
            Assert.Equal(1, new dLMS_RESOURCE_DOC().SelectByLocalId(doc.ID).LOCAL_UPLOAD_STATE);
        }

        [Fact]
        public void AnItemWithNothingToSendDoesNotStopTheRestOfTheQueue()
        {
            LMS_RESOURCE_DOC removed = ImportDocument(Encoding.UTF8.GetBytes("%PDF-1.4 removed"));
            // With its row deleted, this id has nothing behind it and sits at the head of the
            // queue.
            Assert.True(new dLMS_RESOURCE_DOC().Delete(removed.ID));
            LMS_RESOURCE_DOC doc = ImportDocument(Encoding.UTF8.GetBytes("%PDF-1.4 kept"));

            // The queue holds the removed id first and the kept document second; the kept one must
            // still be uploaded.
            Assert.Null(RunUpload(new UploadDocument(), removed.ID, doc.ID));

            Assert.Equal(1, new dLMS_RESOURCE_DOC().SelectByLocalId(doc.ID).LOCAL_UPLOAD_STATE);
        }

        [Fact]
        public void AnExpiredAccessTokenIsRenewedFromTheLongToken()
        {
            LMS_RESOURCE_DOC doc = ImportDocument(Encoding.UTF8.GetBytes("%PDF-1.4"));
            // With expired tokens the first authenticated call fails, which forces the renewal
            // from the long token.
            _platform.Server.Data.ExpireTokens();

            Assert.Null(RunUpload(new UploadDocument(), doc.ID));

            Assert.Equal(1, new dLMS_RESOURCE_DOC().SelectByLocalId(doc.ID).LOCAL_UPLOAD_STATE);
        }
    }
}
