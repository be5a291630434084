/*
 * Exercises the data layer against a real SQLite file. Each test builds a new database in its own
 * temp folder from the script shipped with the test binaries, optionally runs the upgrade steps,
 * then writes rows through the layer's classes and reads them back. The layer's connection
 * settings are static, so NewDatabase points them at the new file and every test calls it first;
 * xUnit runs the tests of one class one after another, so no two tests share the settings at once.
 * Covered are message, file, reply, setting, organisation and group stores, repeated upgrade
 * steps, and rollback of a failed batch; Dispose removes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.Common.Receive.msginfo;
using WelriLix.DataAccess.Db;
using WelriLix.DataAccess.Sqlite;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.SQLite;
using TestShared;
using Xunit;

namespace WelriLix.DataAccess.Tests
{
    /// <summary>
    /// The data source is static, so every test of the store lives in this one class and runs in
    /// turn, each on a new database made from the shipped script in a temp folder.
    /// </summary>
    public class DataAccessTests : IDisposable
    {
        /// <summary>The async wrappers linq2db needs under Mono (TestShared.Linq2DbOnMono).</summary>
        static DataAccessTests()
        {
            // A static constructor runs once, before the first test instance is made.
            Linq2DbOnMono.Register();
        }

        /// <summary>
        /// xUnit makes one class instance per test, and "N" formats the Guid as 32 hex digits
        /// without hyphens, so each test gets its own folder and database file.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "dal-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Errors from the delete are swallowed, so a folder that cannot be removed does not
            // fail a test that passed.
            try { Directory.Delete(_dir, true); } catch { }
        }

        /// <summary>
        /// Makes the user's database as the program does at login: both layers point at the file,
        /// the script builds the version-1 tables, then UpdateHelper.UpdateDb's steps bring it up.
        /// </summary>
        private void NewDatabase(bool upgrade = true)
        {
            Directory.CreateDirectory(_dir);
            string file = Path.Combine(_dir, "WelriLix.db");
            // Both settings are static, so assigning them here redirects every later call in the
            // process until the next test assigns them again.
            SqliteConnectionDataSource.DataSource = file;
            DbContext.DbConnectString = file;
            // The whole script runs as one command against the new file.
            SQLiteHelper.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite", "WelriLix.db.sql")));
            // Without the upgrade the database stays at the version-1 schema, for tests that
            // insert rows first and upgrade afterwards.
            if (!upgrade)
                return;
            new userInfoDAL().UpdateDbVersion(1);
            new OrganizationDAL().UpdateDbVersion(1);
            new UsergroupDal().UpdateDbVersion(1);
            new relativeDAL().UpdateDbVersion(1);
            new usermemberDAL().UpdateDbVersion(1);
            new usersettingDAL().UpdateDbVersion(1);
            new noticeMessageDAL().UpdateDbVersion(1);
            new messageReplyDAL().UpdateDbVersion(1);
            new historyMessageDAL().UpdateDbVersion(1);
            new groupMessageDAL().UpdateDbVersion(1);
            new chatMessageDAL().UpdateDbVersion(1);
            // The unique index on file ids is why a second insert of the same fileId in the file
            // test leaves one row.
            new fileInfoDAL().CreateFileIdUniqueIndex();
            ThirdMessageDal.CreateTable();
            ChatVoiceDal.CreateTable();
            // The MsgId columns added last are the ones the message tests insert into and look up
            // by with GetList.
            new noticeMessageDAL().InsertMsgIdColumn();
            new chatMessageDAL().InsertMsgIdColumn();
            new groupMessageDAL().InsertMsgIdColumn();
        }

        /// <summary>
        /// Works for any message model; the fixed Mtime includes milliseconds and Key is always
        /// "k".
        /// </summary>
        private static T Message<T>(string from, string to, string text, string msgId, ChatMesType type = ChatMesType.SendMeg) where T : IChatMessageModel, new()
        {
            return new T { FromUserNo = from, ToUserNo = to, Message = text, MsgId = msgId, MessageType = type, Mtime = "2024-03-05 10:20:30.400", Key = "k" };
        }

        [Fact]
        public void ChatMessageIsSavedAndReadBack()
        {
            NewDatabase();
            var dal = new chatMessageDAL();
            // The text is stored HTML-escaped and is expected back decoded: "it&#39;s &lt;ok&gt;"
            // reads "it's <ok>".
            var sent = Message<chatMessageModel>("1001", "1002", "it&#39;s &lt;ok&gt;", "m1");

            // Insert returns the new row id and also writes it into the model's id.
            int id = dal.Insert(sent);

            Assert.Equal(id, sent.id);
            var back = (chatMessageModel)dal.GetList(new[] { "m1" }).Single();
            Assert.Equal("it's <ok>", back.Message);
            // Only the seconds part is compared, so the test does not depend on how the
            // milliseconds come back.
            Assert.StartsWith("2024-03-05 10:20:30", back.Mtime);
            Assert.Equal(ChatMesType.SendMeg, back.MessageType);
            // TargetId is the other party: the receiver for a sent message, and the sender for a
            // received one, as with m2 below.
            Assert.Equal("1002", back.TargetId);
            Assert.Equal("1001", chatMessageDAL.GetLastModel("1002").FromUserNo);

            // A resent batch replaces the rows with the same MsgId instead of adding more.
            Assert.True(dal.Insert(new List<IChatMessageModel> { sent, Message<chatMessageModel>("1002", "1001", "hi", "m2", ChatMesType.ReceiveMeg) }));
            // Two rows, not three: m1 replaced its own row and m2 was added.
            Assert.Equal(2, dal.GetChatCount("1002"));
            Assert.Equal("1002", dal.GetList(new[] { "m2" }).Single().TargetId);
        }

        [Fact]
        public void GroupMessageAndNoticeAreSavedAndReadBack()
        {
            NewDatabase();
            new groupMessageDAL().Insert(Message<groupMessageModel>("1001", "g1", "hello group", "gm1"));
            // The notice's ToUserNo holds its recipients as a JSON array.
            var notice = Message<noticeMessageModel>("1003", "[\"1001\"]", "body", "n1");
            notice.Subject = "Holiday";
            new noticeMessageDAL().Insert(notice);

            var group = new groupMessageDAL().GetLastMessageBy("g1");
            Assert.Equal("hello group", group.Message);
            Assert.Equal("g1", group.TargetId);
            var back = (noticeMessageModel)new noticeMessageDAL().GetLastModel("1003");
            Assert.Equal("Holiday", back.Subject);
            Assert.Equal("body", back.Message);
            // The notice user list holds senders, so it is "1003", not the recipient "1001".
            Assert.Equal(new List<string> { "1003" }, new noticeMessageDAL().GetNoticeUserLst());
        }

        [Fact]
        public void UnreadCounts()
        {
            NewDatabase();
            var chat = new chatMessageDAL();
            chat.Insert(Message<chatMessageModel>("1002", "1001", "a", "c1", ChatMesType.ReceiveMeg));
            chat.Insert(Message<chatMessageModel>("1002", "1001", "b", "c2", ChatMesType.ReceiveMeg));
            var revoked = Message<chatMessageModel>("1002", "1001", "c", "c3", ChatMesType.ReceiveMeg);
            revoked.IsRevoke = true;
            // Of three received messages the revoked one is left out of the unread count, which
            // gives 2.
            chat.Insert(revoked);
            var group = new groupMessageDAL();
            group.Insert(Message<groupMessageModel>("1002", "g1", "a", "g1m"));

            Assert.Equal(2, chat.GetUnReadedMessage("1002"));
            // One entry per conversation, with the unread count carried as a string in Message.
            Assert.Equal("2", chat.GetUnReadedChat().Single().Message);
            // Counted by group id: the group message counts as unread even though it was built
            // with the default send type.
            Assert.Equal(1, group.GetUnReadedMessage("g1"));
            chat.UpdateReaded("1002");
            group.UpdateReaded("g1");
            Assert.Equal(0, chat.GetUnReadedMessage("1002"));
            Assert.Equal(0, group.GetUnReadedMessage("g1"));
            // Marking the chat read still leaves the revoke flag stored on c3.
            Assert.True(chat.GetList(new[] { "c3" }).Single().IsRevoke);
        }

        [Fact]
        public void FileRecordIsSavedAndReadBack()
        {
            NewDatabase();
            var dal = new fileInfoDAL();
            // The apostrophe in the name checks that values are quoted correctly in the SQL.
            var file = new fileInfoModel { fileId = "f1", fileType = "1", key = "1002", name = "a'b.txt", size = "12", status = "10", mtime = "2024-03-05 10:20:30" };

            dal.Insert(file);
            file.status = "101";
            // A second insert with the same fileId and status 101 is expected to leave one row,
            // with status 101, as GetAllList shows.
            dal.Insert(file);
            Assert.True(dal.UpdateStatus("f1", "101", "a'b.txt", "/tmp/a'b.txt"));

            var back = dal.GetFileInfo("f1").Single();
            Assert.Equal("a'b.txt", back.name);
            Assert.Equal("101", back.status);
            Assert.Equal("2024-03-05 10:20:30", back.mtime);
            Assert.Equal("/tmp/a'b.txt", dal.getFilePath("f1"));
            Assert.Single(dal.GetAllList("1002", 101));
            // An unknown id gives null from both readers, not an empty list or an empty path.
            Assert.Null(dal.GetFileInfo("missing"));
            Assert.Null(dal.getFilePath("missing"));
        }

        [Fact]
        public void VoiceReadFlagsAndThirdPartyMessages()
        {
            NewDatabase();
            // A voice id with no row reads as not yet read.
            Assert.False(ChatVoiceDal.GetVoiceReaded("v1"));
            ChatVoiceDal.UpdateVoiceStatus("v1", true);
            Assert.True(ChatVoiceDal.GetVoiceReaded("v1"));
            ChatVoiceDal.UpdateVoiceStatus("v1", false);
            Assert.False(ChatVoiceDal.GetVoiceReaded("v1"));

            ThirdMessageDal.Insert(new ThirdMessageData { MsgId = "t1", MessageType = ThirdMessageType.Notice, SourceTerminal = SourceTerminalType.OA, Subject = "S", SourceMessage = "it's", Mtime = "2024-03-05 10:00:00" });
            Assert.Equal("it's", ThirdMessageDal.GetAllUnReadList().Single().SourceMessage);
            // Marking the notice read removes it from the unread list; the apostrophe above checks
            // quoting.
            ThirdMessageDal.UpdateMsgIsRead(ThirdMessageType.Notice, "t1");
            Assert.Empty(ThirdMessageDal.GetAllUnReadList());
        }

        [Fact]
        public void QuickReplyIsSavedAndTheDefaultMoves()
        {
            NewDatabase();
            var dal = new messageReplyDAL();
            int first = dal.Insert(new messageReplyModel { ReplyType = ReplyType.QuickReply, Message = "on my way", IsDefault = true });
            dal.Insert(new messageReplyModel { ReplyType = ReplyType.QuickReply, Message = "busy", IsDefault = false });
            // The auto reply's default is set separately from the quick reply's.
            dal.Insert(new messageReplyModel { ReplyType = ReplyType.AutoReply, Message = "away", IsDefault = true });

            Assert.Equal("on my way", dal.GetModelByID(first).Message);
            Assert.True(dal.IsExistMessage("busy", ReplyType.QuickReply));
            Assert.False(dal.IsExistMessage("busy", ReplyType.AutoReply));
            // Moving the default to "busy" clears it from "on my way" within QuickReply only, and
            // the auto reply keeps its own default.
            Assert.True(dal.UpdateReplyIsDefault("busy", ReplyType.QuickReply));

            var quick = dal.Get(ReplyType.QuickReply);
            Assert.Equal(new[] { "busy" }, quick.Where(m => m.IsDefault).Select(m => m.Message));
            Assert.True(dal.Get(ReplyType.AutoReply).Single().IsDefault);
        }

        [Fact]
        public void UserSettingsAreSavedAndRead()
        {
            NewDatabase();
            var dal = new usersettingDAL();
            dal.Insert(new userSettingModel { UserNo = "1001", ParameterName = "group_max_user", ParameterValue = "50", Description = "d" });
            // A second insert under the same parameter name replaces the first, leaving one row
            // with "80".
            dal.Insert(new userSettingModel { UserNo = "1001", ParameterName = "group_max_user", ParameterValue = "80", Description = "d" });

            Assert.Equal("80", dal.GetModel("group_max_user").ParameterValue);
            Assert.Single(dal.GetAllList().Rows);
            Assert.True(dal.Update("group_max_user", "90"));
            // Update returns false when no row has that parameter name.
            Assert.False(dal.Update("missing", "1"));
            // The padding is trimmed, so " 1005 " is stored as "1005", and this static call on
            // userInfoDAL changes the settings rows.
            Assert.True(userInfoDAL.UpdaterSysSettingUserNo(" 1005 "));
            Assert.Equal("1005", dal.GetModel("group_max_user").UserNo);
            Assert.Null(dal.GetModel("missing"));
        }

        [Fact]
        public void OrganisationUserAndGroupSync()
        {
            NewDatabase();
            OrganContext.InsertOrgs(new[] { new Org { OrgNo = "o1", OrgName = "Root" }, new Org { OrgNo = "o2", OrgName = "Sub", ParentOrgNo = "o1" } });
            RelativeContext.InsertRels(new[] { new Rel { OrgNo = "o2", UserNo = "1001" } });
            // Users from all three arrays end up in the table, including the one with RemoveTag
            // set.
            UserContext.UpdateUsers(new[] { new User { UserNo = "1009", RemoveTag = 1 } }, new[] { new User { UserNo = "1001", UserName = "A" } }, new[] { new User { UserNo = "1002", UserName = "B" } });

            Assert.Equal(new[] { "o1", "o2" }, OrganContext.GetOrgs().Select(o => o.OrgNo).OrderBy(n => n));
            Assert.Equal("1001", RelativeContext.GetRels().Single().UserNo);
            Assert.Equal(new[] { "1001", "1002", "1009" }, UserContext.GetUsers().Select(u => u.UserNo).OrderBy(n => n));
            // The same row can be read through userInfoDAL, because both layers use the same file.
            Assert.Equal("A", new userInfoDAL().GetModel("1001").userName);

            // A second sync is a full replacement.
            OrganContext.InsertOrgs(new[] { new Org { OrgNo = "o3" } });
            // After the second sync o1 and o2 are gone and only o3 is left.
            Assert.Equal("o3", OrganContext.GetOrgs().Single().OrgNo);

            var members = new[] { new Member { GroupName = "g1", Jid = "1001@chat", UserRole = GroupUserRole.Create }, new Member { GroupName = "g1", Jid = "1002@chat", UserRole = GroupUserRole.User } };
            // UpdateGroup stores the group together with its members; InsertGroup stores g2 with
            // no members.
            GroupContext.UpdateGroup(new Group { GroupName = "g1", Subject = "Team", MaxUsers = 10 }, members);
            GroupContext.InsertGroup(new Group { GroupName = "g2", Subject = "Other" });
            GroupContext.UpdateUserRole(new Member { GroupName = "g1", Jid = "1002@chat", UserRole = GroupUserRole.Administrator });
            GroupContext.UpdateSubject("g1", "Team A");

            Assert.Equal("Team A", GroupContext.GetGroups().Single(g => g.GroupName == "g1").Subject);
            Assert.Equal(GroupUserRole.Administrator, GroupContext.GetGroupMembers("g1").Single(m => m.Jid == "1002@chat").UserRole);
            // With no argument the call lists members of all groups: the two of g1.
            Assert.Equal(2, GroupContext.GetGroupMembers().Count());

            GroupContext.RemoveGroup("g1");
            Assert.Equal(new[] { "g2" }, GroupContext.GetGroups().Select(g => g.GroupName));
            Assert.Empty(GroupContext.GetGroupMembers("g1"));
            // After RemoveGroup, g1 is gone from the full list and from the member lists, yet the
            // lookup by name still returns one row for it.
            Assert.Single(GroupContext.GetGroups("g1"));
        }

        [Fact]
        public void UpdateDbVersionRunTwiceKeepsTheRows()
        {
            NewDatabase(upgrade: false);
            // Inserted with plain SQL and no MsgId, because that column does not exist yet at
            // version 1.
            SQLiteHelper.ExecuteNonQuery(System.Data.CommandType.Text, "insert into chat(FromUserNo,ToUserNo,Message,Mtime) values(@from,@to,@message,@time)",
                new SQLiteParameter("@from", "1001"), new SQLiteParameter("@to", "1002"), new SQLiteParameter("@message", "kept"), new SQLiteParameter("@time", "2024-03-05 10:00:00.000"));
            new messageReplyDAL().Insert(new messageReplyModel { ReplyType = ReplyType.QuickReply, Message = "kept" });
            new historyMessageDAL().Insert(new historyMessageModel { FromNo = "1001", ToNo = "1002", Message = "kept", Mtime = "2024-03-05 10:00:00" });
            new usersettingDAL().Insert(new userSettingModel { UserNo = "1001", ParameterName = "p", ParameterValue = "kept" });

            // The settings step runs once, outside the loop, because a second run throws, as the
            // end of the test shows.
            new usersettingDAL().UpdateDbVersion(1);
            // Two passes show that each of these steps can run again without losing rows.
            for (int i = 0; i < 2; i++)
            {
                new chatMessageDAL().UpdateDbVersion(1);
                new messageReplyDAL().UpdateDbVersion(1);
                new historyMessageDAL().UpdateDbVersion(1);
                new groupMessageDAL().UpdateDbVersion(1);
                new noticeMessageDAL().UpdateDbVersion(1);
            }

            Assert.Equal("kept", SQLiteHelper.GetDataTable("select Message from chat").Rows[0][0]);
            Assert.Equal("kept", new messageReplyDAL().Get(ReplyType.QuickReply).Single().Message);
            Assert.Equal("kept", new historyMessageDAL().GetList().Single().Message);
            Assert.Equal("kept", new usersettingDAL().GetModel("p").ParameterValue);
            // The index that step drops is gone now, so a second run fails and rolls back whole.
            Assert.ThrowsAny<Exception>(() => new usersettingDAL().UpdateDbVersion(1));
            // The failed run left the settings row in place.
            Assert.Equal("kept", new usersettingDAL().GetModel("p").ParameterValue);
        }

        [Fact]
        public void GetDataTableWithAConnectionStringReadsThatDatabase()
        {
            NewDatabase(upgrade: false);
            string other = Path.Combine(_dir, "other.db");
            // A separate file that the static settings do not point at, holding a table that
            // exists only there.
            using (var cn = new SQLiteConnection("Data Source=" + other))
            {
                cn.Open();
                using (var cmd = new SQLiteCommand("create table t(v text); insert into t values('other')", cn))
                    cmd.ExecuteNonQuery();
            }

            // The overload that takes a connection string reads that database, not the one the
            // static settings point at.
            Assert.Equal("other", SQLiteHelper.GetDataTable("Data Source=" + other, "select v from t").Rows[0][0]);
        }

        [Fact]
        public void UpdateDbVersionKeepsOrganisationUsersAndGroups()
        {
            NewDatabase(upgrade: false);
            OrganContext.InsertOrgs(new[] { new Org { OrgNo = "o1", OrgName = "Root" } });
            RelativeContext.InsertRels(new[] { new Rel { OrgNo = "o1", UserNo = "1001" } });
            // Rows go in before the upgrade, so OrdId 3 checks that the column's values survive
            // it.
            UserContext.UpdateUsers(new User[0], new[] { new User { UserNo = "1001", UserName = "A", OrdId = 3 } }, new User[0]);
            new UsergroupDal().Insert(new UsergroupModel { GroupName = "g1", Subject = "Team", GroupType = GroupDbType.Discuss });
            new usermemberDAL().Insert(new UsermemberModel { GroupName = "g1", Jid = "1001@chat", UserRole = GroupUserRole.Create });

            new userInfoDAL().UpdateDbVersion(1);
            new OrganizationDAL().UpdateDbVersion(1);
            new UsergroupDal().UpdateDbVersion(1);
            new relativeDAL().UpdateDbVersion(1);
            new usermemberDAL().UpdateDbVersion(1);

            Assert.Equal("Root", OrganContext.GetOrgs().Single().OrgName);
            Assert.Equal("1001", RelativeContext.GetRels().Single().UserNo);
            Assert.Equal(3, new userInfoDAL().GetAllList().Single().OrdId);
            Assert.Equal("Team", new UsergroupDal().GetAllMode(GroupDbType.Discuss).Single().Subject);
            Assert.Equal("1001@chat", GroupContext.GetGroupMembers("g1").Single().Jid);
        }

        [Fact]
        public void FailedBatchRollsBackEveryStatement()
        {
            NewDatabase();
            new offlineMessageDAL().Insert(new offlineMessageModel { UserNo = "1001", Message = "a", Mtime = "2024-03-05 10:00:00" });
            // The first statement alone would succeed; the second fails on a table that does not
            // exist.
            var batch = new ArrayList { "delete from offlineMessage", "delete from missingTable" };

            Assert.ThrowsAny<Exception>(() => SQLiteHelper.ExecuteSqlTran(batch));
            // The row is still there, so the delete that ran first in the batch was rolled back
            // with the failure.
            Assert.Equal(1, new offlineMessageDAL().GetAllList().Rows.Count);
        }
    }
}
