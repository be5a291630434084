using System.Collections.Generic;
using System.Linq;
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
        public void JsonToObjectReadsEachKindOfServerReply()
        {
            var org = JsonToObject.GetOrganizaionData(
                "{\"orgList\":[{\"id\":3,\"OrgNo\":\"o1\",\"OrgName\":\"Dept\",\"ParentOrgNo\":\"o0\"}]," +
                "\"userList\":[{\"id\":7,\"userNo\":\"u1\",\"userName\":\"Ann\",\"mainOrg\":\"Dept\"}]," +
                "\"relList\":[{\"orgNo\":\"o1\",\"userNo\":\"u1\"}],\"servertime\":\"2024-01-02 03:04:05\"}");
            Assert.Equal("Dept", org.LstOrgan.Single().OrgName);
            Assert.Equal("u1", org.LstUser.Single().GetId());
            Assert.Equal("Dept", org.LstUser.Single().MainOrgName);
            Assert.Equal("o1", org.LstRel.Single().OrgNo);
            Assert.Equal("2024-01-02 03:04:05", org.ServerTime);

            var userGroup = JsonToObject.GetUserUserGroup(
                "{\"roomList\":[{\"groupName\":\"g1\",\"subject\":\"Team\",\"maxUsers\":50}]," +
                "\"userList\":[{\"groupName\":\"g1\",\"jid\":\"u1@im\",\"role\":20}]}");
            Assert.Equal("Team", userGroup.LstGroup.Single().Subject);
            Assert.Equal(GroupUserRole.Administrator, userGroup.LstMember.Single().UserRole);

            var group = JsonToObject.GetGroupInfoData("{\"roomList\":[{\"groupName\":\"g2\"}],\"userList\":[],\"groupType\":2}");
            Assert.Equal("g2", group.roomList.Single().GroupName);
            Assert.Equal(2, group.groupType);

            var user = JsonToObject.GetUserInfo("{\"userNo\":\"u9\",\"ordId\":4}");
            Assert.Equal("u9", user.userNo);

            var offline = JsonToObject.GetOfflineMessage(
                "{\"messageList\":[{\"sendTime\":\"2024-01-02 03:04:05\",\"from\":\"u1\",\"body\":\"hi\"}],\"total\":\"1\"}");
            Assert.Equal("hi", offline.MessageList.Single().Body);
            Assert.Equal("1", offline.Total);

            var files = JsonToObject.getReceiveFileInfo("{\"fileInfoList\":[{\"fileId\":\"f1\"}]}");
            Assert.Equal("f1", files.fileInfoList.Single().fileId);

            var notice = JsonToObject.GetNOticeMessage("{\"orgList\":[\"o1\"],\"userList\":[\"u1\",\"u2\"]}");
            Assert.Equal(new[] { "u1", "u2" }, notice.userList);
        }

        [Fact]
        public void GetFileUrlBuildsUploadAndDownloadAddresses()
        {
            Assert.Equal("http://127.0.0.1:9090/plugins/orgmanager/welrilix/upload",
                GetFileURL.getUploadFileURL(" 127.0.0.1 ", "9090", FileUserType.P2P));
            // No port, or port 0, leaves the http default.
            Assert.Equal("http://127.0.0.1/plugins/orgmanager/welrilix/upload",
                GetFileURL.getUploadFileURL("127.0.0.1", "0", FileUserType.P2P));

            var arg = new imgUrlArg { ip = "127.0.0.1", port = "9090", userNo = " u1 ", password = "pw", fileId = " f1 " };
            string token = RequestJsonFileSend.GetUserTokenValue("u1", "pw", "100");
            Assert.False(string.IsNullOrEmpty(token));
            Assert.Equal("http://127.0.0.1:9090/plugins/orgmanager/welrilix/download?token=" + token + "&fileId=f1&code=c",
                GetFileURL.getDownFileURL(arg, "c"));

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
            Assert.DoesNotContain("secret-pw", json);
        }
    }
}
