/*
 * Drives the batch collection screen through MainViewModel against the shared platform fixture.
 * Messenger handlers stand in for the HTML editors and the move-chapter window. UiThread replaces
 * the synchronization context, so work the models post runs on the test's thread inside RunUntil
 * and Drain. A CollectionChanged counter records any list change made from another thread. The
 * test splits a numbered HTML text into questions, checks what is saved, completes and moves them,
 * edits one, uploads, and finally unregisters its handlers and restores the previous context.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ExamQueCollect.Service.Tests;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.View.UserControls.QuestionInput;
using ExamQueCollect.ViewModel.Common;
using ExamQueCollect.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace ExamQueCollect.ViewModel.Tests
{
    [Collection("platform")]
    public class BatchCollectTests
    {
        private readonly Platform platform;

        public BatchCollectTests(Platform platform)
        {
            this.platform = platform;
        }

        /// <summary>The UI thread as the models see it: what they post runs on the test's thread while it waits.</summary>
        private sealed class UiThread : SynchronizationContext
        {
            /// <summary>
            /// Posted callbacks queue up here until RunUntil or Drain runs them; Send isn't
            /// overridden, so sent work runs on the caller at once.
            /// </summary>
            private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

            /// <summary>
            /// Captured at construction, on the test's own thread.
            /// </summary>
            public int ThreadId { get; } = Thread.CurrentThread.ManagedThreadId;

            public override void Post(SendOrPostCallback d, object state)
            {
                posted.Add(() => d(state));
            }

            /// <summary>
            /// Runs posted work until done holds, taking each item with a 50 ms wait; fails once 30
            /// seconds pass.
            /// </summary>
            public void RunUntil(Func<bool> done)
            {
                var end = DateTime.UtcNow.AddSeconds(30);
                Action action;
                while (!done())
                {
                    Assert.True(DateTime.UtcNow < end, "timed out");
                    if (posted.TryTake(out action, 50))
                    {
                        action();
                    }
                }
            }

            /// <summary>Runs what is posted, and what that posts, until nothing is left.</summary>
            public void Drain()
            {
                Action action;
                // Stops as soon as the queue is empty; work posted by an action is picked up by
                // the same loop.
                while (posted.TryTake(out action))
                {
                    action();
                }
            }
        }

        [Fact]
        public void ABatchTextSplitByItsNumberingIsSavedAsOneBatchQuestionEachThenCompletedAndUploaded()
        {
            // The previous context is saved so the finally block can put it back.
            var previous = SynchronizationContext.Current;
            var ui = new UiThread();
            SynchronizationContext.SetSynchronizationContext(ui);
            var main = new MainViewModel();
            var model = main.BatchCollectModel;
            var offUiThread = 0;
            // Counts every list change made off the UI thread; the test expects zero at the end.
            model.PageInfoModel.ItemsList.CollectionChanged += (sender, e) =>
            {
                if (Thread.CurrentThread.ManagedThreadId != ui.ThreadId)
                {
                    Interlocked.Increment(ref offUiThread);
                }
            };
            // The views: the HTML editors keep and give back their text; the move-chapter window takes the chapter.
            var editors = new Dictionary<string, string>();
            // Setting an editor's text stores it under that editor's TextInputId.
            Messenger.Default.Register<GetQuestionTextParam>(this, MessageTokenEnum.SetQuestionText, param => editors[param.TextInputId] = param.Message);
            // Reading fills in param.Message only when the editor has stored text; otherwise the
            // message is left as sent.
            Messenger.Default.Register<GetQuestionTextParam>(this, MessageTokenEnum.GetQuestionText, param =>
            {
                string text;
                if (editors.TryGetValue(param.TextInputId, out text))
                {
                    param.Message = text;
                }
            });
            // The lambda captures this variable, so changing it later to ch-1 redirects the next
            // move.
            var chapterId = Platform.ChapterId;
            Messenger.Default.Register<ChapterChangedParam>(this, MessageTokenEnum.ChangeChapter, param =>
            {
                var move = new MoveChapterViewModel(param);
                // Picks the tree node whose id is the current chapterId, then confirms as the
                // window's OK would.
                move.SelectTreeNodeModel = TreeNodeHelper.GetTreeNodeList(move.TreeNodeItems).First(m => m.TreeNodeInfo.NodeItemTypeId == chapterId);
                move.OkCommand.Execute(null);
            });
            try
            {
                main.LoadData();
                Messenger.Default.Send(true, MessageTokenEnum.批量采集用户控件打开);
                // Three numbering styles, "1、", "2. " and "3 ". The expected titles drop the
                // numbers. The first question keeps its option paragraph, and the third takes in
                // the trailing paragraph.
                var html = "<p>1、地球是什么形状？</p><p>A.方形 B.圆形</p><p>2. 太阳从哪边升起？</p><p>3 一年有几个季节？</p><p>（共三题）</p>";
                var items = HtmlEditorHelper.GetMulticItemsParams(html).ToList();
                var ids = items.Select(m => m.QuestionId).ToList();
                Messenger.Default.Send(new QuestionCollectParam { Items = items, QuestionType = QuestionType.Single }, MessageTokenEnum.批量采集题目);
                // Collection arrives through posted work, so the test runs the queue until all
                // three ids are listed.
                ui.RunUntil(() => ids.All(id => model.PageInfoModel.ItemsList.Any(m => m.QuestionId == id)));
                // On top of the list in the order collected, numbered from 1.
                Assert.Equal(ids, model.PageInfoModel.ItemsSource.Take(ids.Count).Select(m => m.QuestionId));
                // Index numbers 1 to 3 follow the order in which the items were collected.
                Assert.Equal(new[] { 1, 2, 3 }, model.PageInfoModel.ItemsSource.Take(ids.Count).Select(m => m.Index));

                // The later checks read these same objects, so the test expects them to reflect
                // the models' later saves.
                var stored = platform.QuestionService.GetQuestions().Where(m => ids.Contains(m.Id)).ToList();
                var titles = stored.Select(m => m.Title).ToList();
                Assert.Equal(3, titles.Count);
                Assert.Contains("<p>地球是什么形状？</p><p>A.方形 B.圆形</p>", titles);
                Assert.Contains("<p>太阳从哪边升起？</p>", titles);
                Assert.Contains("<p>一年有几个季节？</p><p>（共三题）</p>", titles);
                Assert.All(stored, m =>
                {
                    Assert.True(m.IsBatch);
                    Assert.Equal(QuestionType.Single, m.QuestionType);
                    Assert.False(m.IsComplete);
                });

                // Checked in the list and moved to the chapter, then each one answered and saved in the property row.
                var listed = model.PageInfoModel.ItemsList.Where(m => ids.Contains(m.QuestionId)).ToList();
                // All three are checked, then ChapterSetCommand sends ChangeChapter, and the
                // handler above moves them to ch-1-1.
                listed.ForEach(m => m.IsChecked = true);
                model.ChapterSetCommand.Execute(null);
                foreach (var item in listed)
                {
                    // Selecting an item loads it into the property row; ticking option 0 and
                    // saving is expected to give answer A.
                    model.QuestionListSelectionChangedCommand.Execute(item);
                    model.ContentModel.AnswerModel.SingleAnswerModel.AnswerSelectItems[0].IsChecked = true;
                    model.SaveUpdateCommand.Execute(null);
                }
                Assert.All(stored, m =>
                {
                    Assert.True(m.IsComplete);
                    Assert.Equal(Platform.ChapterId, m.ItemTypeId);
                    Assert.Equal("认知实习", m.Keyword);
                    Assert.Equal("A", m.Answer);
                });

                // One corrected in the property row and moved alone by the row's 修改 to 第一章: the row keeps what was
                // typed and shows the chapter; the single-question list of 第一节 lets it go.
                var first = stored.Single(m => m.Id == listed[0].QuestionId);
                // Selecting 第一节 in the main tree and draining the queue lists the first question
                // there.
                main.TreeNodeSelectedCommand.Execute(TreeNodeHelper.GetTreeNodeList(main.TreeNodeItems).First(m => m.TreeNodeInfo.NodeItemTypeId == Platform.ChapterId));
                ui.Drain();
                Assert.Single(main.QuestionItems, m => m.QuestionId == first.Id);
                model.QuestionListSelectionChangedCommand.Execute(listed[0]);
                // The title editor's text is replaced directly, and saving is expected to read it
                // back through GetQuestionText.
                editors[model.ContentModel.TitleModel.TextInputId] = "<p>地球是什么形状的？</p>";
                // The option buttons are one radio group: picking B clears A.
                model.ContentModel.AnswerModel.SingleAnswerModel.AnswerSelectItems[0].IsChecked = false;
                model.ContentModel.AnswerModel.SingleAnswerModel.AnswerSelectItems[1].IsChecked = true;
                // The next move goes to ch-1, 第一章.
                chapterId = "ch-1";
                model.ContentModel.ChapterModel.ChapterChangeCommand.Execute(null);
                ui.Drain();
                Assert.Equal("第一章", model.ContentModel.ChapterModel.TreeNodeInfo.Name);
                // The first question leaves the 第一节 list as soon as it is moved, before it is
                // saved.
                Assert.DoesNotContain(main.QuestionItems, m => m.QuestionId == first.Id);
                model.SaveUpdateCommand.Execute(null);
                // The save keeps the typed title and answer B together with the new chapter.
                Assert.Equal("<p>地球是什么形状的？</p>", first.Title);
                Assert.Equal("B", first.Answer);
                Assert.Equal("ch-1", first.ItemTypeId);

                // Uploaded questions leave the batch list.
                model.UploadCompletedQuestionCommand.Execute(null);
                // Uploading runs through posted work, so the test waits until every batch item has
                // left the list.
                ui.RunUntil(() => !model.PageInfoModel.ItemsList.Any(m => ids.Contains(m.QuestionId)));
                Assert.All(stored, m => Assert.Equal(QuestionUploadStatus.UploadFinish, m.QuestionStatus));
                Assert.Equal(0, offUiThread);
            }
            finally
            {
                // Messenger is process-wide, so this test's handlers are removed and the model
                // cleaned up before the context is restored.
                Messenger.Default.Unregister(this);
                main.Cleanup();
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
    }
}
