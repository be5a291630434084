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
            private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

            public int ThreadId { get; } = Thread.CurrentThread.ManagedThreadId;

            public override void Post(SendOrPostCallback d, object state)
            {
                posted.Add(() => d(state));
            }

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
        }

        [Fact]
        public void ABatchTextSplitByItsNumberingIsSavedAsOneBatchQuestionEachThenCompletedAndUploaded()
        {
            var previous = SynchronizationContext.Current;
            var ui = new UiThread();
            SynchronizationContext.SetSynchronizationContext(ui);
            var main = new MainViewModel();
            var model = main.BatchCollectModel;
            var offUiThread = 0;
            model.PageInfoModel.ItemsList.CollectionChanged += (sender, e) =>
            {
                if (Thread.CurrentThread.ManagedThreadId != ui.ThreadId)
                {
                    Interlocked.Increment(ref offUiThread);
                }
            };
            // The views: the HTML editors keep and give back their text; the move-chapter window takes the chapter.
            var editors = new Dictionary<string, string>();
            Messenger.Default.Register<GetQuestionTextParam>(this, MessageTokenEnum.SetQuestionText, param => editors[param.TextInputId] = param.Message);
            Messenger.Default.Register<GetQuestionTextParam>(this, MessageTokenEnum.GetQuestionText, param =>
            {
                string text;
                if (editors.TryGetValue(param.TextInputId, out text))
                {
                    param.Message = text;
                }
            });
            Messenger.Default.Register<ChapterChangedParam>(this, MessageTokenEnum.ChangeChapter, param =>
            {
                var move = new MoveChapterViewModel(param);
                move.SelectTreeNodeModel = TreeNodeHelper.GetTreeNodeList(move.TreeNodeItems).First(m => m.TreeNodeInfo.NodeItemTypeId == Platform.ChapterId);
                move.OkCommand.Execute(null);
            });
            try
            {
                main.LoadData();
                Messenger.Default.Send(true, MessageTokenEnum.批量采集用户控件打开);
                var html = "<p>1、地球是什么形状？</p><p>A.方形 B.圆形</p><p>2. 太阳从哪边升起？</p><p>3 一年有几个季节？</p><p>（共三题）</p>";
                var items = HtmlEditorHelper.GetMulticItemsParams(html).ToList();
                var ids = items.Select(m => m.QuestionId).ToList();
                Messenger.Default.Send(new QuestionCollectParam { Items = items, QuestionType = QuestionType.Single }, MessageTokenEnum.批量采集题目);
                ui.RunUntil(() => ids.All(id => model.PageInfoModel.ItemsList.Any(m => m.QuestionId == id)));
                // On top of the list in the order collected, numbered from 1.
                Assert.Equal(ids, model.PageInfoModel.ItemsSource.Take(ids.Count).Select(m => m.QuestionId));
                Assert.Equal(new[] { 1, 2, 3 }, model.PageInfoModel.ItemsSource.Take(ids.Count).Select(m => m.Index));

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
                listed.ForEach(m => m.IsChecked = true);
                model.ChapterSetCommand.Execute(null);
                foreach (var item in listed)
                {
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

                // Uploaded questions leave the batch list.
                model.UploadCompletedQuestionCommand.Execute(null);
                ui.RunUntil(() => !model.PageInfoModel.ItemsList.Any(m => ids.Contains(m.QuestionId)));
                Assert.All(stored, m => Assert.Equal(QuestionUploadStatus.UploadFinish, m.QuestionStatus));
                Assert.Equal(0, offUiThread);
            }
            finally
            {
                Messenger.Default.Unregister(this);
                main.Cleanup();
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
    }
}
