/*
 * Reads base data through CommonV8Service and project files through two services, after the
 * fixture's login has registered the client. The data comes from the fixture's platform file, so
 * the expected grades, classes and names follow that file.
 */
using System.Linq;
using WelriLix.Services;
using WelriLix.Services.Helper;
using Xunit;

namespace WelriLix.Services.Tests
{
    public class BaseDataTests : IClassFixture<Platform>
    {
        private readonly Platform _platform;
        private readonly ServiceClient _client;

        public BaseDataTests(Platform platform)
        {
            _platform = platform;
            _client = platform.Login();
        }

        [Fact]
        public void GradesClassesAndStudentsPageByPage()
        {
            var service = new CommonV8Service(_client);

            Assert.Equal(new[] { "g1", "g2" }, service.GetAllGradeInfo().Select(g => g.GetId()).ToArray());
            Assert.Equal("一年级1班", service.GetAllAdmingClassInfo(new[] { "g1" }).Single().AdminClassInfo.Single().GetName());

            // Page size 1 with page indexes 0 and 1, so each page must hold exactly one g1
            // student.
            var first = service.GetAllStudentPageInfo(1, 0, new[] { "g1" });
            var second = service.GetAllStudentPageInfo(1, 1, new[] { "g1" });
            Assert.Equal(1, first.Status);
            Assert.Equal("李明", first.Result.Content.Single().BaseInfo.Name);
            Assert.Equal("王芳", second.Result.Content.Single().BaseInfo.Name);
        }

        [Fact]
        public void ProjectFilesAreReadFromTheSmesisAddress()
        {
            // CommonService is built with no client argument, yet must give the same text as
            // ProjectService over the logged-in client. Only p1's file may appear.
            string viaCommon = new CommonService().GetProjectFiles("p1", "u-1001");
            string viaProject = new ProjectService(new ServiceClientSmesis(_client)).GetProjectFiles("p1", "u-1001");

            Assert.Contains("方案.docx", viaCommon);
            Assert.DoesNotContain("预算.xlsx", viaCommon);
            Assert.Equal(viaCommon, viaProject);
            // The server log is shared by all tests using this fixture, so the exact count of two
            // holds only while no other test here posts to this path.
            Assert.Equal(2, _platform.Server.Log.Count(l => l == "POST /smesis/third/msg/queryMessageMobileProjectFile"));
        }
    }
}
