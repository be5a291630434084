/*
 * Exercises question and system-parameter data access against the one temp database that
 * DatabaseFixture shares across the class. Helpers build an original single-choice question with
 * fixed field values, and children that carry a parent id and a sequence. Get reads a question
 * back by id through GetQuestion. The tests cover a save, read, update and clear with
 * sub-questions, the status rewrite, a chapter move of listed ids, and parameter upsert. Each test
 * uses its own id prefix, because rows from other tests can still be in the shared file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using Xunit;

namespace ExamQueCollect.DataAccess.Tests
{
    public class DalTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture db;

        public DalTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// The title wraps the id in a paragraph, so later checks can prove a title was left
        /// untouched.
        /// </summary>
        private static QuestionInfo Question(string id, QuestionType type = QuestionType.Single)
        {
            return new QuestionInfo
            {
                Id = id,
                QuestionType = type,
                Title = "<p>" + id + "</p>",
                Answer = "A",
                OptionNumber = 4,
                ItemType = NodeItemType.Chapter,
                ItemTypeId = "chapter-1",
                DifficultyLevel = DifficultyLevel.High,
                CreateTime = "2024-05-06 07:08:09",
                QuestionStatus = QuestionUploadStatus.Wait4Upload,
                ChildType = ChildType.Origin
            };
        }

        private static QuestionInfo Child(string id, string parentId, int sequence)
        {
            var child = Question(id);
            child.ChildType = ChildType.Child;
            child.ParentId = parentId;
            child.Sequence = sequence;
            return child;
        }

        private static QuestionInfo Get(string id)
        {
            // Returns null when no row has the id, and throws if two rows share it.
            return QuestionDal.GetQuestion().SingleOrDefault(q => q.Id == id);
        }

        [Fact]
        public void QuestionWithTwoSubQuestionsIsSavedReadUpdatedAndCleared()
        {
            var parent = Question("p1", QuestionType.Hybrid);
            parent.IsBatch = true;
            parent.Keyword = "kw";
            // The parent and both children go in through one Insert call.
            QuestionDal.Insert(parent, Child("p1-c1", "p1", 1), Child("p1-c2", "p1", 2));

            var read = Get("p1");
            Assert.Equal(QuestionType.Hybrid, read.QuestionType);
            Assert.Equal(NodeItemType.Chapter, read.ItemType);
            Assert.Equal(DifficultyLevel.High, read.DifficultyLevel);
            Assert.True(read.IsBatch);
            Assert.False(read.IsComplete);
            Assert.Equal("kw", read.Keyword);
            // Both children are stored with their sequences 1 and 2.
            Assert.Equal(new[] { 1, 2 }, QuestionDal.GetQuestion().Where(q => q.ParentId == "p1").Select(q => q.Sequence).OrderBy(s => s));

            parent.Title = "<p>changed</p>";
            parent.IsComplete = true;
            // The update replaces the parent's children with only p1-c3.
            parent.ChildQuestionInfos = new List<ChildQuestion> { Child("p1-c3", "p1", 1) };
            QuestionDal.Update(parent);

            Assert.Equal("<p>changed</p>", Get("p1").Title);
            Assert.True(Get("p1").IsComplete);
            // p1-c1 and p1-c2 are gone, so Update replaces the child rows rather than adding to
            // them.
            Assert.Equal(new[] { "p1-c3" }, QuestionDal.GetQuestion().Where(q => q.ParentId == "p1").Select(q => q.Id));

            QuestionDal.Clear();
            Assert.Empty(QuestionDal.GetQuestion());
        }

        [Fact]
        public void ErrorStatusMarksOnlyOriginalsLeftUploading()
        {
            var uploading = Question("st-up");
            uploading.QuestionStatus = QuestionUploadStatus.Uploading;
            var done = Question("st-done");
            done.QuestionStatus = QuestionUploadStatus.UploadSuccess;
            var child = Child("st-child", "st-up", 1);
            child.QuestionStatus = QuestionUploadStatus.Uploading;
            QuestionDal.Insert(uploading, done, child);

            // Expected afterwards: the Uploading original becomes UploadFail, the UploadSuccess
            // one becomes UploadFinish, and the Uploading child becomes Upload.
            QuestionDal.UpdateQuestionErrorStatus();

            Assert.Equal(QuestionUploadStatus.UploadFail, Get("st-up").QuestionStatus);
            Assert.Equal(QuestionUploadStatus.UploadFinish, Get("st-done").QuestionStatus);
            Assert.Equal(QuestionUploadStatus.Upload, Get("st-child").QuestionStatus);
        }

        [Fact]
        public void ChapterChangeMovesOnlyTheListedQuestionsAndMarksThemForUpload()
        {
            var moved = Question("ch-1");
            moved.QuestionStatus = QuestionUploadStatus.UploadSuccess;
            QuestionDal.Insert(moved, Question("ch-2"), Question("ch-3"));

            // Only ch-1 and ch-2 are listed. ch-1 starts as UploadSuccess, to show that the move
            // resets a finished status as well.
            QuestionDal.UpdateQuestionChapter(new ChapterChangedParam
            {
                QuestionIds = new[] { "ch-1", "ch-2" },
                TreeNodeInfo = new TreeNodeInfo { NodeItemType = NodeItemType.Course, NodeItemTypeId = "course-9" }
            });

            foreach (var id in new[] { "ch-1", "ch-2" })
            {
                var q = Get(id);
                Assert.Equal(NodeItemType.Course, q.ItemType);
                Assert.Equal("course-9", q.ItemTypeId);
                // Both moved questions are expected to read back as 未上传.
                Assert.Equal(QuestionUploadStatus.未上传, q.QuestionStatus);
                // The move changes chapter and status only; the title stays as inserted.
                Assert.Equal("<p>" + id + "</p>", q.Title);
            }
            // ch-3 isn't listed, so it keeps its chapter and item type.
            Assert.Equal("chapter-1", Get("ch-3").ItemTypeId);
            Assert.Equal(NodeItemType.Chapter, Get("ch-3").ItemType);
        }

        [Fact]
        public void SystemParameterIsInsertedOnceThenUpdated()
        {
            // A parameter that was never set reads as an empty string.
            Assert.Equal(string.Empty, SystemParamDal.GetParamValue("QuestionType"));

            SystemParamDal.UpdateParamValue("QuestionType", "2");
            Assert.Equal("2", SystemParamDal.GetParamValue("QuestionType"));

            SystemParamDal.UpdateParamValue("QuestionType", "5");
            Assert.Equal("5", SystemParamDal.GetParamValue("QuestionType"));
            // The raw count of 1 proves the second update changed the existing row instead of
            // inserting another one.
            Assert.Equal(1, Convert.ToInt32(db.Scalar("SELECT COUNT(*) FROM SystemParam WHERE ParameterName = @p0", "QuestionType")));
        }
    }
}
