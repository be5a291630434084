using System.IO;
using System.Linq;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ExamQueCollect.Service.Tests
{
    /// <summary>
    /// The "platform" collection gives every class in it the same Platform instance, created once.
    /// </summary>
    [Collection("platform")]
    public class QuestionServiceTests
    {
        private readonly Platform platform;

        public QuestionServiceTests(Platform platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// The default chapter is the section in the platform's tree; the refusal test passes an id
        /// that isn't in the tree.
        /// </summary>
        private QuestionInfo SingleChoice(string title, string chapterId = Platform.ChapterId)
        {
            var info = platform.QuestionService.CreateDefaultQuestionInfo();
            info.QuestionType = QuestionType.Single;
            info.Title = "<p>" + title + "</p>";
            info.Answer = "B";
            info.Keyword = "认知实习";
            info.ItemType = NodeItemType.Chapter;
            info.ItemTypeId = chapterId;
            return info;
        }

        private QuestionInfo Stored(string id)
        {
            return platform.QuestionService.GetQuestions().Single(m => m.Id == id);
        }

        private JObject Held(string title)
        {
            lock (platform.Server.Data.Data)
            {
                // Matches only the start of the title, because the picture test appends an img tag
                // after the paragraph. Returns null when the server holds no match.
                return platform.Server.Data.List("questions").OfType<JObject>()
                    .FirstOrDefault(q => ((string)q["question"]["Title"]).StartsWith("<p>" + title + "</p>"));
            }
        }

        [Fact]
        public void StartArgumentsGiveTheAddressUserAndTheTreeLoadsFromThePlatform()
        {
            // V8 comes from the fourth start argument passed to LoginService.Init.
            Assert.Equal(SourceServerType.V8, platform.ServerType);
            Assert.Equal(Platform.UserNo, ExamQueCollect.Extension.CommonConst.UserNo);

            // The tree is expected to have one specialty, 语文, with one course below it.
            var specialty = Assert.Single(platform.LoginService.GetTreeNodeInfo());
            Assert.Equal("语文", specialty.Name);
            var course = Assert.Single(specialty.Children);
            Assert.Equal(NodeItemType.Course, course.NodeItemType);
            // GetTreeNodeList flattens the tree. ch-1-1 is the section under 第一章, and it still
            // counts as a Chapter node.
            var chapter = platform.LoginService.GetTreeNodeList().Single(m => m.NodeItemTypeId == Platform.ChapterId);
            Assert.Equal(NodeItemType.Chapter, chapter.NodeItemType);
            Assert.Equal("第一章", chapter.Parent.Name);
        }

        [Fact]
        public void ASavedSingleChoiceQuestionIsListedUploadedAndHeldByThePlatform()
        {
            var info = SingleChoice("地球是什么形状？");
            Assert.True(platform.QuestionService.AddQuestion(info));
            // A newly added question is stored as Wait4Upload.
            Assert.Equal(QuestionUploadStatus.Wait4Upload, Stored(info.Id).QuestionStatus);

            // The question is re-read so the upload works on the saved copy rather than the local
            // object.
            var status = platform.WaitForStatus(info.Id, () => platform.QuestionService.UploadQuestion(Stored(info.Id)),
                QuestionUploadStatus.Success, QuestionUploadStatus.Failure);

            Assert.Equal(QuestionUploadStatus.Success, status);
            // The event reports Success, while the stored status is expected to become
            // UploadFinish.
            Assert.Equal(QuestionUploadStatus.UploadFinish, Stored(info.Id).QuestionStatus);
            var held = Held("地球是什么形状？");
            Assert.NotNull(held);
            // The platform records which login sent the question.
            Assert.Equal(Platform.UserNo, (string)held["loginName"]);
            Assert.Equal("B", (string)held["question"]["Answer"]);
        }

        [Fact]
        public void AnAttachmentIsUploadedFirstAndTheQuestionCarriesItsServerId()
        {
            var file = Path.Combine(platform.Dir, "讲义.txt");
            File.WriteAllText(file, "attachment body");
            var info = SingleChoice("附件题");
            // FileId "a-1" is local only; the check below compares against the id the server
            // issued.
            info.AttachInfos = new[] { new AttachInfo { FileId = "a-1", QuesitonId = info.Id, FileName = file, FileSize = new FileInfo(file).Length } };
            Assert.True(platform.QuestionService.AddQuestion(info));

            var status = platform.WaitForStatus(info.Id, () => platform.QuestionService.UploadQuestion(Stored(info.Id)),
                QuestionUploadStatus.Success, QuestionUploadStatus.Failure);

            Assert.Equal(QuestionUploadStatus.Success, status);
            // The held question names exactly one attachment, and its id must be the UploadFileId
            // recorded locally. It can only match if the file went up before the question.
            var attachId = (string)Assert.Single(Held("附件题")["question"]["AttachIds"]);
            var uploaded = Assert.Single(Stored(info.Id).UploadFileInfos);
            Assert.Equal(attachId, uploaded.UploadFileId);
            Assert.Equal(ExamQueCollect.Model.Enum.UploadStatus.Success, uploaded.UploadStatus);
        }

        [Fact]
        public void TwoQuestionsHoldingTheSamePictureOneInASubQuestionBothUploadWithItsOneServerFile()
        {
            var picture = Path.Combine(platform.Dir, "共用图.png");
            // A few bytes are enough, since nothing here checks the picture's content.
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            // A file URL with forward slashes, as an HTML editor would hold it.
            var img = "<img src=\"file:///" + picture.Replace('\\', '/') + "\" />";
            var first = SingleChoice("看图一");
            var second = SingleChoice("看图二");
            first.Title += img;
            second.QuestionType = QuestionType.Hybrid;
            // The child is created for the second question's id and holds the same picture.
            var child = platform.QuestionService.CreateDefaultChildQuestionInfo(second.Id);
            child.Title = "<p>小题</p>" + img;
            second.ChildQuestionInfos = new[] { child };
            Assert.True(platform.QuestionService.AddQuestion(first));
            Assert.True(platform.QuestionService.AddQuestion(second));

            // Uploaded one after the other; each upload is waited for before the next starts.
            foreach (var info in new[] { first, second })
            {
                Assert.Equal(QuestionUploadStatus.Success, platform.WaitForStatus(info.Id, () => platform.QuestionService.UploadQuestion(Stored(info.Id)),
                    QuestionUploadStatus.Success, QuestionUploadStatus.Failure));
            }

            // Both questions are expected to hold one upload record with the same server file id.
            var serverId = Assert.Single(Stored(first.Id).UploadFileInfos).UploadFileId;
            Assert.Equal(serverId, Assert.Single(Stored(second.Id).UploadFileInfos).UploadFileId);
            // The held title and child title must contain the server id where the local picture
            // path was.
            Assert.Contains(serverId, (string)Held("看图一")["question"]["Title"]);
            Assert.Contains(serverId, (string)Held("看图二")["question"]["ChildQuestionInfos"][0]["Title"]);
        }

        [Fact]
        public void AQuestionThePlatformRefusesGetsTheFailedStatus()
        {
            // The chapter id isn't in the platform's tree, so the platform refuses the question.
            var info = SingleChoice("不在课程树里的题", "no-such-chapter");
            Assert.True(platform.QuestionService.AddQuestion(info));

            var status = platform.WaitForStatus(info.Id, () => platform.QuestionService.UploadQuestion(Stored(info.Id)),
                QuestionUploadStatus.Success, QuestionUploadStatus.Failure);

            Assert.Equal(QuestionUploadStatus.UploadFail, status);
            // The failure is also written to the stored question.
            Assert.Equal(QuestionUploadStatus.UploadFail, Stored(info.Id).QuestionStatus);
        }

        [Fact]
        public void AStaleTokenIsRefreshedOnceFromTheLongToken()
        {
            // The warm-up upload makes sure a token has been issued before it is expired.
            var warmUp = SingleChoice("换取令牌");
            platform.QuestionService.AddQuestion(warmUp);
            platform.WaitForStatus(warmUp.Id, () => platform.QuestionService.UploadQuestion(Stored(warmUp.Id)),
                QuestionUploadStatus.Success, QuestionUploadStatus.Failure);
            // The server invalidates its issued tokens; the long-token count is taken after that.
            platform.Server.Data.ExpireTokens();
            int before = LongTokenRequests();

            var info = SingleChoice("令牌过期后上传");
            platform.QuestionService.AddQuestion(info);
            var status = platform.WaitForStatus(info.Id, () => platform.QuestionService.UploadQuestion(Stored(info.Id)),
                QuestionUploadStatus.Success, QuestionUploadStatus.Failure);

            Assert.Equal(QuestionUploadStatus.Success, status);
            // Exactly one more long-token exchange means the stale token was refreshed once, not
            // once per request.
            Assert.Equal(before + 1, LongTokenRequests());
            Assert.NotNull(Held("令牌过期后上传"));
        }

        private int LongTokenRequests()
        {
            // The server log is locked while counting; the count is the lines that name the
            // long-token path.
            lock (platform.Server.Log)
            {
                return platform.Server.Log.Count(l => l.Contains("identification/long-token"));
            }
        }
    }
}
