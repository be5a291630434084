using System;
using System.Linq;
using System.Threading;
using ExamQueCollect.IService;
using ExamQueCollect.Service.Tests;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.EventArg;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.View.UserControls.QuestionInput;
using ExamQueCollect.ViewModel.UserControlsModels;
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

        [Fact]
        public void ABatchTextSplitByItsNumberingIsSavedAsOneBatchQuestionEach()
        {
            var model = new BatchCollectControlModel();
            try
            {
                CollectAndCheck(model);
            }
            finally
            {
                model.Cleanup();
            }
        }

        private void CollectAndCheck(BatchCollectControlModel model)
        {
            Messenger.Default.Send(true, MessageTokenEnum.批量采集用户控件打开);
            var added = new ManualResetEventSlim();
            QuestionAddedHandel handler = (sender, arg) =>
            {
                if (arg.IsLast)
                {
                    added.Set();
                }
            };
            platform.QuestionService.QuestionAdded += handler;
            try
            {
                var html = "<p>1、地球是什么形状？</p><p>A.方形 B.圆形</p><p>2. 太阳从哪边升起？</p><p>3 一年有几个季节？</p><p>（共三题）</p>";
                var items = HtmlEditorHelper.GetMulticItemsParams(html).ToList();
                Messenger.Default.Send(new QuestionCollectParam { Items = items, QuestionType = QuestionType.Single }, MessageTokenEnum.批量采集题目);
                Assert.True(added.Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                platform.QuestionService.QuestionAdded -= handler;
            }

            var titles = platform.QuestionService.GetQuestions().Where(m => m.IsBatch).OrderBy(m => m.Title).Select(m => m.Title).ToList();
            Assert.Equal(3, titles.Count);
            Assert.Contains("<p>地球是什么形状？</p><p>A.方形 B.圆形</p>", titles);
            Assert.Contains("<p>太阳从哪边升起？</p>", titles);
            Assert.Contains("<p>一年有几个季节？</p><p>（共三题）</p>", titles);
            Assert.All(platform.QuestionService.GetQuestions().Where(m => m.IsBatch), m =>
            {
                Assert.Equal(QuestionType.Single, m.QuestionType);
                Assert.False(m.IsComplete);
            });
            Assert.Equal(3, model.PageInfoModel.ItemsList.Count);
        }
    }
}
