/*
 * Drives the main view model against a shared Platform fixture from the xUnit "platform"
 * collection. Questions are created or changed through the fixture's question service, and the
 * tests then wait for the model's tree, question list, upload panel and counts to catch up,
 * because those lists change through callbacks posted to pool threads. Handlers registered on
 * MvvmLight's Messenger.Default under the model's message tokens answer for the views: editors,
 * dialogs and the preview window. Each test unregisters its handlers and calls Cleanup in a
 * finally block, so later tests in the collection start without stray listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ExamQueCollect.IService;
using ExamQueCollect.Service.Tests;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.CommonModels;
using ExamQueCollect.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace ExamQueCollect.ViewModel.Tests
{
    /// <summary>
    /// Tests sharing this collection name get one Platform instance and run one after another,
    /// never in parallel, which matters here because they share its data and the static
    /// Messenger.Default.
    /// </summary>
    [Collection("platform")]
    public class MainViewModelTests
    {
        private readonly Platform platform;

        /// <summary>
        /// xUnit makes a new test class instance for each test but passes the same collection
        /// fixture to every one.
        /// </summary>
        public MainViewModelTests(Platform platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// Waits for a condition on the model's lists, which the posted callbacks change on pool
        /// threads here: a read that meets such a change is tried again.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            // SpinUntil returns false on timeout instead of throwing, so a condition that never
            // holds lets the test reach its asserts, which then fail with a specific message.
            SpinWait.SpinUntil(() =>
            {
                try
                {
                    // Enumerating a list while another thread changes it throws
                    // InvalidOperationException, and indexing a list that has just shrunk throws
                    // ArgumentOutOfRangeException; both count as "not yet".
                    return condition();
                }
                catch (Exception e) when (e is InvalidOperationException || e is ArgumentOutOfRangeException)
                {
                    return false;
                }
            }, TimeSpan.FromSeconds(10));
        }

        [Fact]
        public void TheTreeLoadsAndAQuestionOfAChapterIsListedCountedAndUploadedFromItsItem()
        {
            var model = new MainViewModel();
            try
            {
                model.LoadData();
                // The fixture's data has exactly one specialty at the root, and its Children are
                // used in the next test.
                var specialty = Assert.Single(model.TreeNodeItems);
                Assert.Equal("语文", specialty.Name);
                // The first chapter is selected at start and the editor holds a new question of it.
                Assert.Equal("第一章", model.SelectTreeNodeModel.Name);
                // The count is read before the question is added, so the later check proves an
                // increase of exactly one.
                int countBefore = specialty.QuestionCount;

                // The default info already carries a new Id, which is what finds the question's
                // item in the model's lists.
                var info = platform.QuestionService.CreateDefaultQuestionInfo();
                info.Title = "<p>三角形内角和是多少？</p>";
                info.Answer = "C";
                info.ItemType = NodeItemType.Chapter;
                // Filing it under the fixture's chapter, the node selected at start, puts it in
                // the list the model is showing.
                info.ItemTypeId = Platform.ChapterId;
                Assert.True(platform.QuestionService.AddQuestion(info));

                // The chapter's list takes in the questions of its sections, and the counts go up the tree.
                // The list is updated through a posted callback, so it is waited for.
                WaitFor(() => model.QuestionItems.Any(m => m.QuestionId == info.Id));
                // Single also proves the posted callback listed the question once, not twice.
                var item = Assert.Single(model.QuestionItems, m => m.QuestionId == info.Id);
                Assert.Equal(countBefore + 1, specialty.QuestionCount);

                // Set by the handler on whatever thread raises the event, while the test thread
                // blocks in Wait.
                var uploaded = new ManualResetEventSlim();
                QuestionStatusChangedHandel handler = (sender, arg) =>
                {
                    // Failure ends the wait as well as Success, so a failed upload stops waiting
                    // at once and the asserts below report it.
                    if (arg.QuestionId == info.Id && (arg.QuestionStatus == QuestionUploadStatus.Success || arg.QuestionStatus == QuestionUploadStatus.Failure))
                    {
                        uploaded.Set();
                    }
                };
                // Subscribing before ItemUpload means a status change raised during the call
                // cannot be missed.
                platform.QuestionService.QuestionStatusChanged += handler;
                try
                {
                    item.ItemUpload();
                    Assert.True(uploaded.Wait(TimeSpan.FromSeconds(30)));
                }
                finally
                {
                    // Detaching keeps this handler from firing during later tests that share the
                    // fixture's service.
                    platform.QuestionService.QuestionStatusChanged -= handler;
                }

                // The item, the panel and the count follow the status through posted callbacks too.
                SpinWait.SpinUntil(() => model.UploadingCount == 0 && item.QuestionStatus == QuestionUploadStatus.UploadFinish, TimeSpan.FromSeconds(10));
                // The item ends at UploadFinish, a different status from the Success the service's
                // event reported.
                Assert.Equal(QuestionUploadStatus.UploadFinish, item.QuestionStatus);
                var panelItem = Assert.Single(model.UploadItems, m => m.QuestionId == info.Id);
                Assert.Equal(QuestionUploadStatus.UploadFinish, panelItem.QuestionStatus);
                Assert.Equal(0, model.UploadingCount);
                // The model fills in UploadingCount while Send runs, so the value can be read
                // straight after Send returns.
                var closing = new ClosingMainViewParam();
                Messenger.Default.Send(closing, MessageTokenEnum.ClosingMainView);
                Assert.Equal(0, closing.UploadingCount);
            }
            finally
            {
                // Runs even when an assertion fails, so the model's registrations end with this
                // test.
                model.Cleanup();
            }
        }

        [Fact]
        public void AQuestionIsSavedUnderACourseButNotUnderASpecialty()
        {
            var model = new MainViewModel();
            // Collects every bubble tip in order, so Single below also proves the refused save
            // raised exactly one tip.
            var tips = new List<string>();
            // The title editor and the bubble tip as the views answer them.
            Action<GetQuestionTextParam> titleEditor = param =>
            {
                // Only the title editor is answered; for any other input the handler leaves
                // Message unchanged.
                if (param.TextInputId == model.ContentModel.TitleModel.TextInputId)
                {
                    param.Message = "<p>挂在哪一级的题</p>";
                }
            };
            // Registered before any save, because the model sends GetQuestionText while it saves
            // and reads the title from the reply.
            Messenger.Default.Register(this, MessageTokenEnum.GetQuestionText, titleEditor);
            Messenger.Default.Register<ShowBubbleTipParam>(this, MessageTokenEnum.ShowBubbleTip, param => tips.Add(param.Message));
            try
            {
                model.LoadData();
                var specialty = Assert.Single(model.TreeNodeItems);
                // The same steps run for both nodes, so the selected node is the only thing that
                // differs.
                Action selectAndSave = () =>
                {
                    var chapterModel = model.ContentModel.ChapterModel;
                    chapterModel.SelectQuestionTypeModel = chapterModel.QuestionTypeItems.First(m => m.QuestionType == QuestionType.Single);
                    // With single choice, index 1 is the second option, which is saved as answer
                    // "B" below.
                    model.ContentModel.AnswerModel.SingleAnswerModel.AnswerSelectItems[1].IsChecked = true;
                    model.PropertyInfoModel.Keyword = "认知实习";
                    model.SaveCommand.Execute(null);
                };

                model.TreeNodeSelectedCommand.Execute(specialty);
                selectAndSave();
                // With the specialty selected, the save stops at this tip, and the next line shows
                // that nothing was stored.
                Assert.Equal("请选择试题所属的章节!", Assert.Single(tips));
                Assert.DoesNotContain(platform.QuestionService.GetQuestions(), m => m.Title == "<p>挂在哪一级的题</p>");

                // The specialty's only child is the course whose id "c-1" the saved question is
                // filed under.
                model.TreeNodeSelectedCommand.Execute(Assert.Single(specialty.Children));
                selectAndSave();
                var saved = Assert.Single(platform.QuestionService.GetQuestions(), m => m.Title == "<p>挂在哪一级的题</p>");
                Assert.Equal(NodeItemType.Course, saved.ItemType);
                Assert.Equal("c-1", saved.ItemTypeId);
                Assert.Equal("B", saved.Answer);
            }
            finally
            {
                // Removes both the title handler and the tip handler, because both were registered
                // with this class as recipient.
                Messenger.Default.Unregister(this);
                model.Cleanup();
            }
        }

        [Fact]
        public void AttachmentsSavedInAnotherOrderAreListedOnceEach()
        {
            var model = new MainViewModel();
            try
            {
                model.LoadData();
                var info = platform.QuestionService.CreateDefaultQuestionInfo();
                info.Title = "<p>两个附件的题</p>";
                info.ItemType = NodeItemType.Chapter;
                info.ItemTypeId = Platform.ChapterId;
                info.AttachInfos = new[] { "a.png", "b.png" }
                    .Select(name => new AttachInfo { FileId = Guid.NewGuid().ToString(), FileName = name, QuesitonId = info.Id, FileSize = 1 }).ToList();
                Assert.True(platform.QuestionService.AddQuestion(info));
                WaitFor(() => model.QuestionItems.Any(m => m.QuestionId == info.Id));
                var item = Assert.Single(model.QuestionItems, m => m.QuestionId == info.Id);
                Assert.Equal(2, item.AttachInfoItems.Count);

                // The same AttachInfo objects in reverse order: the ids do not change, only their
                // order.
                info.AttachInfos = info.AttachInfos.Reverse().ToList();
                Assert.True(platform.QuestionService.UpdateQuestion(info));

                // Waits for the reordering to show, then checks it was applied in place: still two
                // items, no duplicates.
                WaitFor(() => item.AttachInfoItems[0].FileName == "b.png");
                Assert.Equal(new[] { "b.png", "a.png" }, item.AttachInfoItems.Select(m => m.FileName));
                Assert.Equal(2, item.AttachCount);
            }
            finally
            {
                model.Cleanup();
            }
        }

        [Fact]
        public void AnItemsPreviewShowsItsAnswerAndAnalysisAsTextAndItsTypeByName()
        {
            var info = platform.QuestionService.CreateDefaultQuestionInfo();
            info.QuestionType = QuestionType.ShortAnswer;
            info.Title = "<p>实习的要点？</p>";
            info.Answer = "<p>要点一</p>";
            info.Analysis = "<p>见&nbsp;第一章</p>";
            PreviewViewModel preview = null;
            // The main view opens the preview window with the item it is sent.
            Messenger.Default.Register<QuestionInfoModel>(this, MessageTokenEnum.ShowPreview, item => preview = new PreviewViewModel(item));
            try
            {
                // No MainViewModel is involved; the item sends ShowPreview itself.
                new QuestionInfoModel(info).QuestionItemPreviewCommand.Execute(null);

                Assert.Equal("简答题", preview.QuestionModel.QuestionTypeName);
                Assert.Equal("要点一", preview.QuestionModel.Answer);
                // Tags are stripped and &nbsp; becomes a space: "<p>见&nbsp;第一章</p>" reads "见 第一章".
                Assert.Equal("见 第一章", preview.QuestionModel.Analysis);
            }
            finally
            {
                Messenger.Default.Unregister(this);
            }
        }

        [Fact]
        public void AnUploadedQuestionIsOnlyUploadedAgainWhenTheUserSaysSo()
        {
            var model = new MainViewModel();
            // Answers the dialog as a user who declines to upload an uploaded question again.
            Action<ShowUploadedQuestionParam> skip = param => param.UploadDialogResult = UploadDialogResult.Skip;
            Messenger.Default.Register(this, MessageTokenEnum.ShowUploadedQuestionView, skip);
            try
            {
                model.LoadData();
                var info = platform.QuestionService.CreateDefaultQuestionInfo();
                info.Title = "<p>已上传过的题</p>";
                info.ItemType = NodeItemType.Chapter;
                info.ItemTypeId = Platform.ChapterId;
                platform.QuestionService.AddQuestion(info);
                // Marks the question UploadFinish, so uploading it again raises the dialog.
                platform.QuestionService.ChangeQuestionStatus(QuestionUploadStatus.UploadFinish, info.Id);
                // Server-side question count taken before the upload request, to show nothing was
                // sent.
                int before = platform.Server.Data.List("questions").Count;

                // Sent directly, as the view does, asking for an upload of this single question.
                Messenger.Default.Send(new QuestionUploadParam { QuestionInfos = new[] { info } }, MessageTokenEnum.QuestionUpload);

                Assert.Equal(QuestionUploadStatus.UploadFinish, info.QuestionStatus);
                Assert.DoesNotContain(model.UploadItems, m => m.QuestionId == info.Id);
                Assert.Equal(before, platform.Server.Data.List("questions").Count);
            }
            finally
            {
                Messenger.Default.Unregister(this);
                model.Cleanup();
            }
        }
    }
}
