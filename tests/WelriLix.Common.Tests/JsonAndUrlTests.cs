/*
 * Checks the common library's address and JSON builders against exact expected strings. One test
 * covers the upload, download and header-download URLs built from host, port and user credentials.
 * The other covers the file-send JSON built from a JsonFileSendInfo. Both compare against the
 * token that RequestJsonFileSend.GetUserTokenValue makes for the same user, password and version,
 * so a change to that token shows up in both.
 */
using System.Collections.Generic;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.Common.Request;
using WelriLix.PlainObject.Enum;
using Xunit;

namespace WelriLix.Common.Tests
{
    public class JsonAndUrlTests
    {
        [Fact]
        public void GetFileUrlBuildsUploadAndDownloadAddresses()
        {
            // The host is passed with surrounding spaces and the expected URL has none, so the
            // trimming is part of what is asserted.
            Assert.Equal("http://127.0.0.1:9090/plugins/orgmanager/welrilix/upload",
                GetFileURL.getUploadFileURL(" 127.0.0.1 ", "9090", FileUserType.P2P));
            // No port, or port 0, leaves the http default.
            Assert.Equal("http://127.0.0.1/plugins/orgmanager/welrilix/upload",
                GetFileURL.getUploadFileURL("127.0.0.1", "0", FileUserType.P2P));

            // userNo and fileId carry spaces, yet the expected URL has fileId=f1 and the token
            // made from u1, pw and 100.
            var arg = new imgUrlArg { ip = "127.0.0.1", port = "9090", userNo = " u1 ", password = "pw", fileId = " f1 " };
            string token = RequestJsonFileSend.GetUserTokenValue("u1", "pw", "100");
            Assert.False(string.IsNullOrEmpty(token));
            Assert.Equal("http://127.0.0.1:9090/plugins/orgmanager/welrilix/download?token=" + token + "&fileId=f1&code=c",
                GetFileURL.getDownFileURL(arg, "c"));

            // The header URL embeds a JSON params object, which must hold the listed user and the
            // same token as the download URL above.
            string header = GetFileURL.GetDownloadHeaderUrl("u1", "pw", new List<string> { "u2" }, 100, "127.0.0.1", "9090", "t");
            Assert.StartsWith("http://127.0.0.1:9090/plugins/orgmanager/welrilix/headdownload?params={", header);
            Assert.Contains("\"u2\"", header);
            Assert.Contains(token, header);
        }

        [Fact]
        public void FileSendJsonCarriesTheTokenAndOneFileEntry()
        {
            var info = new WelriLix.PlainObject.File.JsonFileSendInfo
            {
                UserNo = "u1", Password = "secret-pw", Cversion = "100", Licensee = "u2",
                FileUserType = FileUserType.P2P, FilePath = "/tmp/a.txt", FileType = WelriLix.PlainObject.Enum.FileType.Office
            };
            string json = RequestJsonFileSend.GetJsonValue(info);
            Assert.Contains(RequestJsonFileSend.GetUserTokenValue("u1", "secret-pw", "100"), json);
            Assert.Contains("\"fieldName\":\"a.txt\"", json);
            // The token stands in for the password, so the plain password must not appear anywhere
            // in the JSON. The file entry carries only the file name taken from FilePath.
            Assert.DoesNotContain("secret-pw", json);
        }
    }
}
