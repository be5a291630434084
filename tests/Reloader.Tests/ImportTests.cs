/*
 * Drives import, listing, counting and tree building from start to finish against the course
 * database, then checks the rows left in the package, knowledge point, chapter, website and
 * document tables. WriteScormPackage lays out a small package with two chapters and a nested
 * section. ImportScorm replays the import sequence: find the manifest, parse it, check it is not
 * already stored, add the package row, then hand the row to the background importer. ListItems and
 * Tree wrap the asynchronous binders and block in ReloaderDb.WaitFor until a completion signal or
 * an error arrives, so every assertion runs after the worker has finished.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using DevComponents.AdvTree;
using Reloader.Common;
using Reloader.DAL;
using Reloader.Model;
using Reloader.Service;
using Xunit;

namespace Reloader.Tests
{
    /// <summary>
    /// Import, list, count and delete as MainForm runs them, on a temp copy of the template database.
    /// </summary>
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own database, because xUnit builds a new instance of the class for
        /// every test, so rows never carry from one test to the next.
        /// </summary>
        private readonly ReloaderDb _db = new ReloaderDb();

        public ImportTests()
        {
            // A course must be chosen before anything is imported: the imports file their rows
            // under it, and the listings filter by ReloaderDb.CourseId.
            _db.SelectCourse();
        }

        public void Dispose()
        {
            _db.Dispose();
        }

        /// <summary>
        /// The organization holds chapter ITEM1, whose section ITEM11 points at RES1, and chapter
        /// ITEM2, which points straight at RES2. An import therefore yields three chapter rows and
        /// two knowledge points. The returned manifest path is what later appears as
        /// LOCAL_SCORM_PATH.
        /// </summary>
        internal static string WriteScormPackage(string folder)
        {
            File.WriteAllText(Path.Combine(folder, "imsmanifest.xml"),
@"<?xml version=""1.0"" encoding=""utf-8""?>
<manifest identifier=""MANIFEST1"" version=""1.0"" xmlns=""http://www.imsproject.org/xsd/imscp_rootv1p1p2"" xmlns:adlcp=""http://www.adlnet.org/xsd/adlcp_rootv1p2"">
  <organizations default=""ORG1"">
    <organization identifier=""ORG1"">
      <title>安全用电</title>
      <item identifier=""ITEM1"">
        <title>第一章</title>
        <item identifier=""ITEM11"" identifierref=""RES1""><title>第一节</title></item>
      </item>
      <item identifier=""ITEM2"" identifierref=""RES2""><title>第二章</title></item>
    </organization>
  </organizations>
  <resources>
    <resource identifier=""RES1"" type=""webcontent"" adlcp:scormtype=""sco"" href=""sco1.html""><file href=""sco1.html""/></resource>
    <resource identifier=""RES2"" type=""webcontent"" adlcp:scormtype=""sco"" href=""sco2.html""><file href=""sco2.html""/></resource>
  </resources>
</manifest>");
            // Both pages exist on disk so each resource href resolves to a real file.
            File.WriteAllText(Path.Combine(folder, "sco1.html"), "<html><head><title>第一节</title></head><body>1</body></html>");
            File.WriteAllText(Path.Combine(folder, "sco2.html"), "<html><head><title>第二章</title></head><body>2</body></html>");
            return Path.Combine(folder, "imsmanifest.xml");
        }

        /// <summary>
        /// MainForm.importScorm: the package row first, then its knowledge points and chapters on
        /// the import thread.
        /// </summary>
        internal static LMS_SCORM_COURSE ImportScorm(string manifest)
        {
            var libBase = new CommonLib.LibBase();
            // The search covers only the manifest's own folder, and exactly one manifest must be
            // found there.
            List<string> manifests = libBase.getFileFormPathListByFileName("imsmanifest.xml", new[] { Path.GetDirectoryName(manifest) }, 1);
            Assert.Single(manifests);
            XmlDocument doc = ImsManifestHelper.parseXML(manifests[0]);
            XmlNamespaceManager ns = ImsManifestHelper.parseImsmanifestXMLNamespace(doc);
            LMS_SCORM_COURSE course = ImsManifestHelper.getImsmanifestCourseInfo(doc, ns);
            var dal = new dLMS_SCORM_COURSE();
            // An empty string means no stored package matches this identifier and path for the
            // course and user; a match returns the stored id instead, as the re-import test
            // checks.
            Assert.Equal("", dal.CourseInfo_ExistByScormPath(course.LOCAL_ID, course.LOCAL_SCORM_PATH, ReloaderDb.CourseId, ReloaderDb.UserId));
            course.LOCAL_USER_ID = CONSTANT.currentUser.M_ID;
            // A fresh GUID per import keys the upload's temporary folder, which UploadTests later
            // reads through UploadFileEx.GetUploadTempDir.
            course.LOCAL_THUMB_PICTURE_PATH = Guid.NewGuid().ToString();
            // The stored row's id replaces the model's id, so the importer can hang knowledge
            // points and chapters under it; the first test expects this id as the parent of the
            // top-level chapters.
            course.ID = dal.Add(course);

            var import = new ImportSource();
            bool over = false;
            // Progress can arrive many times. The |= makes over stay true once a report marks the
            // import finished. The error callback ends the wait early, so a failure shows up in
            // Assert.Null rather than as a timeout.
            string error = null;
            import.M_Action_Progress = (progress, max, msg, importOver) => over |= importOver;
            import.importImsmanifest(new List<LMS_SCORM_COURSE> { course }, (id, done) => { }, (msg, id) => error = msg);
            ReloaderDb.WaitFor(() => over || error != null, "the SCORM import");
            Assert.Null(error);
            return course;
        }

        /// <summary>
        /// The tests use tab "0" for packages, "1" for loose knowledge points and "2" for websites;
        /// onlyNotUploaded narrows the list to items not yet uploaded.
        /// </summary>
        private static List<LISTVIEW_ITEM> ListItems(string tab, bool onlyNotUploaded = false)
        {
            var items = new List<LISTVIEW_ITEM>();
            bool end = false;
            string error = null;
            new BindSourceServer().listViewBind(ReloaderDb.CourseId, "1", tab, onlyNotUploaded, item =>
            {
                // A null item marks the end of the list, and it is not added.
                if (item == null)
                {
                    end = true;
                    return;
                }
                // Only the fields the tests read are copied; the item handed in is not kept.
                items.Add(new LISTVIEW_ITEM { id = item.id, text = item.text, sourcepath = item.sourcepath, imgPath = item.imgPath, indexurl = item.indexurl });
            }, msg => error = msg);
            ReloaderDb.WaitFor(() => end || error != null, "the list");
            Assert.Null(error);
            return items;
        }

        private static List<Node> Tree(string tab)
        {
            // Stays null until the binder delivers the whole node list in one call, which is the
            // condition the wait polls for.
            List<Node> nodes = null;
            string error = null;
            new BindSourceServer().advTreeBind(tab, list => nodes = list, msg => error = msg);
            ReloaderDb.WaitFor(() => nodes != null || error != null, "the tree");
            Assert.Null(error);
            return nodes;
        }

        [Fact]
        public void ScormPackageImportedUnderACourseFillsItsTablesAndIsListedWithItsCount()
        {
            string manifest = WriteScormPackage(_db.NewFolder("scorm"));

            LMS_SCORM_COURSE course = ImportScorm(manifest);

            // The package row must carry the organization title, the selected course and the
            // manifest path it came from.
            DataRow row = new dLMS_SCORM_COURSE().SelectByLocalId(course.ID).Rows[0];
            Assert.Equal("安全用电", row["TITLE"]);
            Assert.Equal(ReloaderDb.CourseId, row["LMS_SPECIALTY_COURSE_ID"]);
            Assert.Equal(manifest, row["LOCAL_SCORM_PATH"]);
            DataTable los = new dLMS_SCORM_KNOWLEAGE().SelectByScormId(course.ID);
            // Sorted, because the tests do not fix the order of insertion.
            Assert.Equal(new[] { "RES1", "RES2" }, los.AsEnumerable().Select(r => r["LOCAL_ID"].ToString()).OrderBy(s => s));
            Assert.Equal(new[] { "sco1.html", "sco2.html" }, los.AsEnumerable().Select(r => r["INDEX_URL"].ToString()).OrderBy(s => s));
            DataTable chapters = new dLMS_SCORM_CHAPTER().CourseOrgnize_SelectByCourseID(course.ID);
            // Three rows: ITEM1, its section ITEM11 and ITEM2. The organization itself becomes the
            // package row, not a chapter.
            Assert.Equal(3, chapters.Rows.Count);
            // Top-level chapters hang under the stored package, the section under its chapter.
            Assert.Equal(course.ID.ToString(), chapters.AsEnumerable().Single(r => (string)r["CHAPTER_ID"] == "ITEM1")["CHAPTER_PAREN_ID"]);
            Assert.Equal("ITEM1", chapters.AsEnumerable().Single(r => (string)r["CHAPTER_ID"] == "ITEM11")["CHAPTER_PAREN_ID"]);

            // The package tab shows the title wrapped in book-title brackets.
            LISTVIEW_ITEM item = Assert.Single(ListItems("0"));
            Assert.Equal(course.ID, item.id);
            Assert.Equal("《安全用电》", item.text);
            // Specialty and course nodes show their name followed by the number of packages under
            // them in brackets, here 1.
            Node specialty = Assert.Single(Tree("0"));
            Assert.Equal("电气[1]", specialty.Text);
            Assert.Equal("电工基础[1]", specialty.Nodes[0].Text);
            // The package's knowledge points are not loose knowledge points of the course.
            Assert.Empty(ListItems("1"));
        }

        [Fact]
        public void LearningTimesInAKnowledgePointsMetadataAreReadInWholeMinutes()
        {
            string manifest = WriteScormPackage(_db.NewFolder("scorm"));
            // Adds a LOM namespace and a metadata block to RES1, with a typical learning time of
            // PT1H30M0S and a technical duration of PT0H45M0S.
            File.WriteAllText(manifest, File.ReadAllText(manifest)
                .Replace("xmlns:adlcp=", "xmlns:imsmd=\"http://ltsc.ieee.org/xsd/LOM\" xmlns:adlcp=")
                .Replace("<file href=\"sco1.html\"/>", "<metadata><imsmd:lom><imsmd:general><imsmd:title><imsmd:string>第一节</imsmd:string></imsmd:title>"
                    + "<imsmd:description><imsmd:string>Description:电流</imsmd:string></imsmd:description></imsmd:general>"
                    + "<imsmd:educational><imsmd:typicalLearningTime><imsmd:duration>PT1H30M0S</imsmd:duration></imsmd:typicalLearningTime></imsmd:educational>"
                    + "<imsmd:technical><imsmd:duration><imsmd:duration>PT0H45M0S</imsmd:duration></imsmd:duration></imsmd:technical>"
                    + "</imsmd:lom></metadata><file href=\"sco1.html\"/>"));

            LMS_SCORM_COURSE course = ImportScorm(manifest);

            DataRow lo = new dLMS_SCORM_KNOWLEAGE().SelectByScormId(course.ID).AsEnumerable().Single(r => (string)r["LOCAL_ID"] == "RES1");
            // Durations are stored in whole minutes: PT1H30M0S gives 60 + 30 = 90, and PT0H45M0S
            // gives 0 + 45 = 45.
            Assert.Equal("90", lo["TYPICAL_LEARNING_TIME"].ToString());
            Assert.Equal("45", lo["DURATION_LEARNING_TIME"].ToString());
        }

        [Fact]
        public void ImportingTheSamePackageAgainIsFoundAsAlreadyImported()
        {
            string manifest = WriteScormPackage(_db.NewFolder("scorm"));
            LMS_SCORM_COURSE course = ImportScorm(manifest);

            // Parsing the same manifest again gives the same LOCAL_ID and LOCAL_SCORM_PATH, so the
            // existence check now returns the stored id as a string instead of an empty string.
            XmlDocument doc = ImsManifestHelper.parseXML(manifest);
            LMS_SCORM_COURSE again = ImsManifestHelper.getImsmanifestCourseInfo(doc, ImsManifestHelper.parseImsmanifestXMLNamespace(doc));
            Assert.Equal(course.ID.ToString(), new dLMS_SCORM_COURSE().CourseInfo_ExistByScormPath(again.LOCAL_ID, again.LOCAL_SCORM_PATH, ReloaderDb.CourseId, ReloaderDb.UserId));
        }

        [Fact]
        public void KnowledgePointFolderImportTakesItsIndexPageTitle()
        {
            string folder = _db.NewFolder("lo");
            File.WriteAllText(Path.Combine(folder, "index.html"), "<html><head><title>欧姆定律</title></head><body>U=IR</body></html>");
            // This folder holds no HTML page, so it must be passed over without reporting an
            // error.
            string empty = _db.NewFolder("nohtml");
            File.WriteAllText(Path.Combine(empty, "a.txt"), "x");
            var import = new ImportSource();
            var imported = new List<LMS_SCORM_KNOWLEAGE>();
            string error = null;

            import.importSco(new List<string> { folder, empty }, lo => imported.Add(lo), msg => error = msg);
            // Waiting for the import thread to end ensures both folders have been handled before
            // the checks run.
            ReloaderDb.WaitFor(() => !import.IsThreadRun(), "the knowledge point import");

            Assert.Null(error);
            Assert.Single(imported);
            LISTVIEW_ITEM item = Assert.Single(ListItems("1"));
            // Loose knowledge points are listed on tab "1", with the index page's title in
            // quotation marks.
            Assert.Equal("“欧姆定律”", item.text);
            DataRow row = new dLMS_SCORM_KNOWLEAGE().SelectByLocalId(item.id).Rows[0];
            Assert.Equal(folder, row["LOCAL_SCO_PATH"]);
            Assert.Equal("index.html", row["INDEX_URL"]);
            // A LOCAL_SCORM_ID of 0 is how a knowledge point that belongs to no package is stored.
            Assert.Equal("0", row["LOCAL_SCORM_ID"].ToString());
        }

        [Fact]
        public void WebSiteFolderImportTakesTheCourseNameAndEntryPage()
        {
            string folder = _db.NewFolder("site");
            File.WriteAllText(Path.Combine(folder, "index.htm"), "<html><head><title>首页</title></head><body>site</body></html>");
            var import = new ImportSource();
            string error = null;

            import.importWeb(new List<string> { folder }, web => { }, msg => error = msg);
            ReloaderDb.WaitFor(() => !import.IsThreadRun(), "the web site import");

            Assert.Null(error);
            LISTVIEW_ITEM item = Assert.Single(ListItems("2"));
            DataRow row = new dLMS_RESOURCE_WEBSITE().SelectByLocalId(item.id).Rows[0];
            // The site's title comes from the selected course's name, not from the page's own
            // title.
            Assert.Equal("电工基础", row["TITLE"]);
            // The entry page is recorded as index.htm, the only page in the folder, and is stored
            // relative to the site folder.
            Assert.Equal("index.htm", row["ENTRY_PATH"]);
            Assert.Equal(folder, row["LOCAL_WEBSITE_PATH"]);
        }

        [Fact]
        public void DocumentImportAddsEachFileOnceUnderTheCourse()
        {
            string file = Path.Combine(_db.NewFolder("docs"), "电路图.pdf");
            File.WriteAllBytes(file, new byte[1500]);
            var import = new ImportSource();
            var imported = new List<LMS_RESOURCE_DOC>();

            import.importDoc(new[] { file }, doc => imported.Add(doc), msg => Assert.Null(msg));
            // After this first import finishes, the same file is imported again below.
            ReloaderDb.WaitFor(() => !import.IsThreadRun(), "the document import");
            import.importDoc(new[] { file }, doc => imported.Add(doc), msg => Assert.Null(msg));
            ReloaderDb.WaitFor(() => !import.IsThreadRun(), "the second document import");

            // ConvertDocs turns the course's document rows into models; Single shows that the
            // second import added no row.
            LMS_RESOURCE_DOC stored = Assert.Single(new dLMS_RESOURCE_DOC().ConvertDocs(new dLMS_RESOURCE_DOC().SelectByCourseId(ReloaderDb.CourseId, "1", false)).ToList());
            // The title is the file name without its extension, and FILE_SIZE holds the byte
            // count, 1500, as a string.
            Assert.Equal("电路图", stored.TITLE);
            Assert.Equal("1500", stored.FILE_SIZE);
            Assert.Equal(file, stored.LOCAL_RESOURCE_PATH);
        }

        [Fact]
        public void TheCountsSplitUploadedFromNotUploaded()
        {
            LMS_SCORM_COURSE first = ImportScorm(WriteScormPackage(_db.NewFolder("a")));
            ImportScorm(WriteScormPackage(_db.NewFolder("b")));
            // Only the first package is marked uploaded, which leaves one package in each state.
            new dLMS_SCORM_COURSE().CourseInfo_UpdateStatusById(first.ID);

            // Both counts start at -1, so the wait can tell a missing answer apart from a real
            // count of zero.
            int uploaded = -1, notUploaded = -1;
            string error = null;
            new BindSourceServer().updateUploadStatusText(ReloaderDb.CourseId, "1", "0", (has, un) => { uploaded = has; notUploaded = un; }, msg => error = msg);
            ReloaderDb.WaitFor(() => uploaded >= 0 || error != null, "the counts");

            Assert.Null(error);
            Assert.Equal(1, uploaded);
            Assert.Equal(1, notUploaded);
            // The course node counts both packages whatever their upload state: [2].
            Assert.Equal("电工基础[2]", Tree("0")[0].Nodes[0].Text);
            // The not-uploaded filter leaves only the second package.
            LISTVIEW_ITEM waiting = Assert.Single(ListItems("0", onlyNotUploaded: true));
            Assert.NotEqual(first.ID, waiting.id);
        }
    }
}
