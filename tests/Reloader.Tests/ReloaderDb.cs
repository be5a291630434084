using System;
using System.IO;
using System.Threading;
using Reloader.DAL;
using Reloader.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Reloader.Tests
{
    /// <summary>
    /// A copy of the shipped CourseData template in a temp folder, a logged-in user and one course
    /// under one specialty, set in CONSTANT as MainForm and the tree selection set them.
    /// </summary>
    public sealed class ReloaderDb : IDisposable
    {
        public const string UserId = "u1";
        public const string CourseId = "c1";
        public const string SpecialtyId = "s1";

        public ReloaderDb()
        {
            Folder = Path.Combine(Path.GetTempPath(), "reloader-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string db = Path.Combine(Folder, "CourseData.mdb");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CourseData.mdb"), db);
            CONSTANT.connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + db;
            CONSTANT.userAppDirectory = AppDomain.CurrentDomain.BaseDirectory;
            CONSTANT.userAppDataDirectory = Folder;
            CONSTANT.currentUser = new User { M_ID = UserId, M_Name = "教师一" };
            CONSTANT.isDrareren = true;
            CONSTANT.isCloudResource = false;
            CONSTANT.IsMessageLogin = false;
            CONSTANT.DocumentConfigInfo = null;
            TypeDbHelper.ClearType("M_LearningResourceType");
        }

        public string Folder { get; }

        /// <summary>
        /// The course in MyCourse, selected in the tree.
        /// </summary>
        public void SelectCourse()
        {
            new dLMS_SPECIALTY_COURSE().MyCourse_Insert(new[]
            {
                new LMS_SPECIALTY_COURSE { courseId = CourseId, courseName = "电工基础", specialtyId = SpecialtyId, specialtyName = "电气", speParentId = "p1", speParentName = "工科", UserID = UserId }
            });
            CONSTANT.currentSelectCourseID = CourseId;
            CONSTANT.currentCourseName = "电工基础";
            CONSTANT.Specialty = SpecialtyId;
            CONSTANT.SpecialtyType = "p1";
        }

        /// <summary>
        /// The course the login loaded into MyCourse, selected in the tree.
        /// </summary>
        public void SelectCourseFromLogin()
        {
            CONSTANT.currentSelectCourseID = CourseId;
            CONSTANT.currentCourseName = "电工基础";
            CONSTANT.Specialty = SpecialtyId;
            CONSTANT.SpecialtyType = "p1";
        }

        public string NewFolder(string name)
        {
            string path = Path.Combine(Folder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Waits for a condition a worker thread makes true.
        /// </summary>
        public static void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
