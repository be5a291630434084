/*
 * View model for the batch-collection panel. It keeps every batch question from the question
 * service in questionInfoList, in arrival order, and shows a filtered, newest-first copy in
 * PageInfoModel, whose items carry the check boxes and a 1-based Index. The first 批量采集用户控件打开
 * message triggers a one-time load: it subscribes to the service's add, update, delete and status
 * events, fills the list from GetQuestions, sends the saved batch title to the view and starts a
 * timed background save of that title. Collected items arrive through the 批量采集题目 message, are
 * turned into questions on a worker thread and come back through the QuestionAdded event. Delete,
 * chapter and property commands act on the checked items of the current page, while upload draws
 * complete, not-yet-uploaded questions from the whole list.
 */
using ExamQueCollect.Common.Log;
using ExamQueCollect.Extension;
using ExamQueCollect.IService;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.EventArg;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.CommonModels;
using ExamQueCollect.ViewModel.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ExamQueCollect.ViewModel.CommonModels.Extension;

namespace ExamQueCollect.ViewModel.UserControlsModels
{
    public class BatchCollectControlModel : QuestionEditControlModel
    {
        /// <summary>
        /// Resolved in Initialize and used only to read and write the auto-saved batch title.
        /// </summary>
        private IBatchMemoryService _memoryService;
        /// <summary>
        /// The item last loaded into the editor, or null. UpdateModel(QuestionInfo) compares
        /// against it to decide whether the open editor must be reloaded after a service update.
        /// </summary>
        private QuestionInfoModel editModel;
        private bool isCheckAllQuestion;
        private CompleteFilterType filterType;
        /// <summary>
        /// Holds all batch questions in the order they were added or loaded, regardless of the
        /// current filter. QuestionFilter rebuilds the page from it, and upload reads it directly.
        /// </summary>
        private List<QuestionInfoModel> questionInfoList;
        /// <summary>
        /// The shown subset of questionInfoList. Checked-item commands, Index numbering and the
        /// select-all state all work on its ItemsList only.
        /// </summary>
        private PageInfoModel<QuestionInfoModel> _pageInfoModel;
        private QuestionInfoModel selectQuestionInfoModel;
        private QuestionShowMode showMode = QuestionShowMode.List;
        /// <summary>
        /// Set on the first open message so that FirstLoadData runs only once. Running it again
        /// would subscribe the service events a second time and start a second auto-save loop.
        /// </summary>
        private bool isOpenBatchView = false;

        public QuestionInfoModel SelectQuestionInfoModel
        {
            get => selectQuestionInfoModel;
            set => Set(nameof(SelectQuestionInfoModel), ref selectQuestionInfoModel, value);
        }

        public PageInfoModel<QuestionInfoModel> PageInfoModel
        {
            get => _pageInfoModel;
            set => Set(nameof(PageInfoModel), ref _pageInfoModel, value);
        }

        /// <summary>
        /// 试题完整度过滤类型
        /// </summary>
        public CompleteFilterType FilterType
        {
            get { return filterType; }
            set { Set(nameof(FilterType), ref filterType, value); }
        }

        /// <summary>
        /// 试题列表全选
        /// </summary>
        public bool IsCheckAllQuestion
        {
            get { return isCheckAllQuestion; }
            set { Set(nameof(IsCheckAllQuestion), ref isCheckAllQuestion, value); }
        }

        /// <summary>
        /// 试题显示方式
        /// </summary>
        public QuestionShowMode ShowMode
        {
            get { return showMode; }
            set { Set(nameof(ShowMode), ref showMode, value); }
        }

        /// <summary>
        /// 返回主界面命令
        /// </summary>
        public ICommand ReturnMainViewCommand { get; set; }

        /// <summary>
        /// 设置其他属性命令
        /// </summary>
        public ICommand OtherPropertySetCommand { get; set; }

        /// <summary>
        /// 设置章节命令
        /// </summary>
        public ICommand ChapterSetCommand { get; set; }

        /// <summary>
        /// 批量删除命令
        /// </summary>
        public ICommand BatchDeleteCommand { get; set; }

        /// <summary>
        /// 上传已保存题命令
        /// </summary>
        public ICommand UploadCompletedQuestionCommand { get; set; }

        /// <summary>
        /// 切换显示方式
        /// </summary>
        public ICommand ModeSwitchCommand { get; set; }

        /// <summary>
        /// 更新修改
        /// </summary>
        public ICommand SaveUpdateCommand { get; set; }

        /// <summary>
        /// 试题列表全选命令
        /// </summary>
        public ICommand QuestionAllCheckedCommand { get; set; }

        /// <summary>
        /// 试题列表过滤命令：0：全部，1：未完成，2：已完成
        /// </summary>
        public ICommand QuestionFilterCommand { get; set; }

        /// <summary>
        /// 试题列表选择项改变命令
        /// </summary>
        public ICommand QuestionListSelectionChangedCommand { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            _memoryService = SimpleIoc.Default.GetInstance<IBatchMemoryService>();
            questionInfoList = new List<QuestionInfoModel>();
            // The page model is created with 10 as its constructor argument. The backing field is
            // assigned directly here, so no property-change notification is raised.
            _pageInfoModel = new PageInfoModel<QuestionInfoModel>(10);
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            ReturnMainViewCommand = new RelayCommand(ReturnMainView);
            QuestionFilterCommand = new RelayCommand<CompleteFilterType>(QuestionFilter);
            QuestionAllCheckedCommand = new RelayCommand<bool>(QuestionAllChecked);
            BatchDeleteCommand = new RelayCommand(BatchDelete);
            OtherPropertySetCommand = new RelayCommand(OtherPropertySet);
            ChapterSetCommand = new RelayCommand(ChapterSet);
            QuestionListSelectionChangedCommand = new RelayCommand<QuestionInfoModel>(QuestionListSelectionChanged);
            ModeSwitchCommand = new RelayCommand<QuestionShowMode>(ModeSwitch);
            SaveUpdateCommand = new RelayCommand(SaveUpdate);
            UploadCompletedQuestionCommand = new RelayCommand(UploadCompletedQuestion);
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Three message subscriptions are made here: incoming collected items, the panel-open
            // signal, and explicit title saves from the view.
            Messenger.Default.Register<QuestionCollectParam>(this, MessageTokenEnum.批量采集题目, QuestionCollect);
            Messenger.Default.Register<bool>(this, MessageTokenEnum.批量采集用户控件打开, BatchCollectOpen);
            Messenger.Default.Register<BatchTitleParam>(this, MessageTokenEnum.批量用户控件保存批量题干, SaveBatchTitle);
        }

        private void UploadCompletedQuestion()
        {
            // This reads the full list, not just the current page, so complete but unuploaded
            // questions hidden by the filter are included too. When none match, nothing is sent to
            // CommonHelper.
            var infos = questionInfoList.Where(item => item.IsComplete && item.QuestionStatus == QuestionUploadStatus.未上传)
                .Select(item => item.QuestionInfo).ToArray();
            if (!infos.Any())
            {
                return;
            }
            CommonHelper.UploadQuestion(infos);
        }

        /// <summary>
        /// The bool payload is not read. Only the first message loads data, and later ones return
        /// immediately.
        /// </summary>
        private void BatchCollectOpen(bool obj)
        {
            if (isOpenBatchView)
            {
                return;
            }
            isOpenBatchView = true;
            FirstLoadData();
        }

        /// <summary>
        /// 首次加载数据
        /// </summary>
        private void FirstLoadData()
        {
            // Event subscription comes before the history load, so questions added while loading
            // still reach the list. Auto-save starts last, after the view has been sent the stored
            // title.
            LoadEvent();
            LoadHistoryQuestionData();
            LoadHistoryHtmlData();
            StartAtuoSave();
        }

        /// <summary>
        /// The service raises its events on worker and upload threads; the handlers change the bound
        /// list, so they are posted to the UI thread.
        /// </summary>
        private void LoadEvent()
        {
            questionService.QuestionAdded += (sender, arg) => SyncContextPost(() => QuestionServiceOnQuestionAdded(sender, arg));
            questionService.QuestionUpdated += (sender, arg) => SyncContextPost(() => QuestionServiceOnQuestionUpdated(sender, arg));
            questionService.QuestionDeleted += (sender, arg) => SyncContextPost(() => QuestionServiceOnQuestionDeleted(sender, arg));
            questionService.QuestionBatchDeleted += (sender, arg) => SyncContextPost(() => QuestionServiceOnQuestionBatchDeleted(sender, arg));
            questionService.QuestionStatusChanged += (sender, arg) => SyncContextPost(() => QuestionServiceOnQuestionStatusChanged(sender, arg));
        }

        private void QuestionServiceOnQuestionStatusChanged(object sender, QuestionStatusEventArgs arg)
        {
            // The check uses the model's status before UpdateQuestionStatus refreshes it. If that
            // status already reads 上传成功, the item is dropped from both collections and nothing
            // else runs.
            var model = questionInfoList.FirstOrDefault(m => m.QuestionId == arg.QuestionId);
            if (model == null)
            {
                return;
            }
            if (model.QuestionStatus == QuestionUploadStatus.上传成功)
            {
                questionInfoList.Remove(model);
                _pageInfoModel.Remove(model);
                return;
            }
            model.UpdateQuestionStatus();
            // Once an item on the page starts uploading, it is unchecked and the select-all box is
            // recomputed. Uploading items are excluded from both check-all operations.
            if (_pageInfoModel.ItemsList.Contains(model) && arg.QuestionStatus == QuestionUploadStatus.上传中)
            {
                model.IsChecked= false;
                UpdateAllCheckedStatus();
            }
        }

        private void QuestionServiceOnQuestionBatchDeleted(object sender, QuestionDeleteEventArgs arg)
        {
            var ids = arg.QuestionIds;
            if (ids==null || !ids.Any())
            {
                return;
            }
            // The loop walks a copy because DeleteModelOnly removes from questionInfoList.
            // Removing from a List while foreach enumerates it would throw
            // InvalidOperationException.
            var tempList = questionInfoList.ToList();
            foreach (var questionInfo in tempList)
            {
                if (!ids.Contains(questionInfo.QuestionId))
                {
                    continue;
                }
                DeleteModelOnly(questionInfo);
            }
            // Indexes and the select-all state are refreshed once, after all removals, rather than
            // once per removed item.
            UpdateIndex();
            UpdateAllCheckedStatus();
        }

        private void QuestionServiceOnQuestionDeleted(object sender, QuestionDeleteEventArgs arg)
        {
            var ids =arg.QuestionIds;
            if (ids == null || !ids.Any())
            {
                return;
            }
            var tempList = questionInfoList.ToList();
            foreach (var questionInfo in tempList)
            {
                if (!ids.Contains(questionInfo.QuestionId))
                {
                    continue;
                }
                // A single delete does not remove the row. It only makes the matching model
                // recompute its completeness.
                questionInfo.UpdateIsComplete();
            }
        }

        private void QuestionServiceOnQuestionUpdated(object sender, QuestionEventArgs arg)
        {
            // Non-batch questions share the same service events and are ignored by this panel.
            if (!arg.QuestionInfo.IsBatch)
            {
                return;
            }
            UpdateModel(arg.QuestionInfo);
        }

        private void QuestionServiceOnQuestionAdded(object sender, QuestionEventArgs arg)
        {
            if (!arg.QuestionInfo.IsBatch)
            {
                return;
            }
            QuestionServiceOnQuestionAdded(arg);
        }

        private void QuestionServiceOnQuestionAdded(QuestionEventArgs arg)
        {
            var info = arg.QuestionInfo;
            var model = new QuestionInfoModel(info, ViewControlType.批量采集页面用户控件);
            // The new model is appended to the full list but placed at the top of the page. This
            // matches QuestionFilter, which shows the list reversed.
            questionInfoList.Add(model);
            InsertModelToItemsFirst(model);
            // Only the event flagged IsLast renumbers the page and recomputes select-all, so a
            // batch of N adds does this work once instead of N times.
            if (arg.IsLast)
            {
                UpdateIndex();
                UpdateAllCheckedStatus();
            }
        }

        private void InsertModelToItemsFirst(QuestionInfoModel model)
        {
            _pageInfoModel.InsertFirst(model);
        }

        private void AddModelToItems(QuestionInfoModel model)
        {
            _pageInfoModel.Add(model);
        }

        private void LoadHistoryQuestionData()
        {
            // The list is cleared before reloading from the service. The filter call then rebuilds
            // the page, its indexes and the select-all state.
            questionInfoList.Clear();
            var questionInfos = questionService.GetQuestions();
            foreach (var info in questionInfos.Where(it => it.IsBatch))
            {
                questionInfoList.Add(info.CreateQuestionInfoModel(ViewControlType.批量采集页面用户控件));
            }
            QuestionFilter(filterType);
        }

        private void LoadHistoryHtmlData()
        {
            var title = _memoryService.GetTitle();
            var param = new BatchTitleParam { Title = title };
            // This passes the stored title to the view through the messenger so the batch editor
            // can show it again.
            Messenger.Default.Send(param, MessageTokenEnum.批量采集控件加载批量自动保存的题干);
        }

        /// <summary>
        /// MVVM Light's Send delivers synchronously, so a recipient for this token can fill
        /// param.Title before Send returns. The method returns whatever Title holds at that point,
        /// which stays unchanged if no recipient sets it.
        /// </summary>
        private string GetHtmlText()
        {
            var param = new BatchTitleParam();
            Messenger.Default.Send(param, MessageTokenEnum.批量采集控件请求批量自动保存的题干);
            return param.Title;
        }

        private void StartAtuoSave()
        {
            // The loop never exits. Each pass waits CommonConst.BatchAutoSaveTime, then asks the
            // view for the title and saves it. A failure is logged and the loop carries on with
            // the next interval.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    Thread.Sleep(CommonConst.BatchAutoSaveTime);
                    try
                    {
                        var htmlText = GetHtmlText();
                        SaveHtmlText(htmlText);
                    }
                    catch (Exception e)
                    {
                        LogHelper.Error("批量自动保存失败：",e);
                    }
                }
            });
        }

        private bool SaveHtmlText(string htmlText)
        {
            return _memoryService.SaveTitle(htmlText);
        }

        private void SaveBatchTitle(BatchTitleParam param)
        {
            SaveHtmlText(param.Title);
        }

        /// <summary>
        /// SaveOnly comes from the base class. The confirmation appears only when it returns true.
        /// </summary>
        private void SaveUpdate()
        {
            var isOk = SaveOnly();
            if (!isOk)
            {
                return;
            }
            ShowMessage("保存成功！");
        }

        private void ModeSwitch(QuestionShowMode showMode)
        {
            // Before switching layouts, the selection is cleared and the property panel is hidden,
            // so no editor stays open for an item in the other layout.
            SelectQuestionInfoModel = null;
            ShowProperty(false);
            ShowMode = showMode;
        }

        private void QuestionListSelectionChanged(QuestionInfoModel model)
        {
            // The model is stored even when it is null, which means a deselection also clears the
            // editor reference used by UpdateModel.
            editModel = model;
            if (model != null)
            {
                var treeNodeInfo = model.QuestionInfo.GetTreeNodeItem();
                UpdateQuestionData(model.QuestionInfo, treeNodeInfo, model.IsComplete, false, true);
                ShowProperty(true);
            }
            else
            {
                ShowProperty(false);
            }
        }

        /// <summary>
        /// 设置章节
        /// </summary>
        private void ChapterSet()
        {
            // Only checked items on the current page count. With nothing checked, a hint is shown
            // instead of opening the chapter change.
            var selectedInfos = GetCheckedInfos();
            if (!selectedInfos.Any())
            {
                ShowMainHint("请选择您要移动章节的试题！");
                return;
            }

            CommonHelper.ChangeBatchChapter(selectedInfos, ViewControlType.批量采集页面用户控件);
        }

        /// <summary>
        /// 设置其他属性
        /// </summary>
        private void OtherPropertySet()
        {
            var selectedInfos = GetCheckedInfos();
            if (!selectedInfos.Any())
            {
                ShowMainHint("请选择您要设置属性的试题！");
                return;
            }
            var param = new PropertyChangeParam();
            // Education, school type and area defaults come from a fresh default question. The
            // keyword is set to change to an empty value.
            var defaultInfo = questionService.CreateDefaultQuestionInfo();
            param.OtherPropertyInfo = new OtherPropertyInfo
            {
                IsChangeKeyword = true,
                Keyword = string.Empty,
                SuitableEducation = defaultInfo.SuitableEducation,
                SuitableSchoolType = defaultInfo.SuitableSchoolType,
                SuitableArea = defaultInfo.SuitableArea
            };

            // Difficulty is only prefilled when exactly one question is selected. GetCheckedInfos
            // returns a materialised list, so Count and First do not re-run the query.
            param.IsSelectSingle = selectedInfos.Count() == 1;
            param.ViewType = ViewControlType.批量采集页面用户控件;
            if (param.IsSelectSingle)
            {
                param.DifficultyLevel = selectedInfos.First().DifficultyLevel;
            }
            param.QuestionIds = selectedInfos.Select(item => item.Id).ToList();

            Messenger.Default.Send(param, MessageTokenEnum.设置试题属性);
        }

        /// <summary>
        /// 批量删除试题
        /// </summary>
        private void BatchDelete()
        {
            var ids = GetCheckedIds();
            if (!ids.Any())
            {
                ShowMainHint("请选择您要删除的试题！");
                return;
            }
            bool isLogicDelete;
            var isOk = CommonHelper.DeleteQuestion(ViewControlType.批量采集页面用户控件, questionService, out isLogicDelete,
                ids.ToArray());
            // No hint is shown for a successful non-logical delete. A hint appears on failure
            // ("删除失败。") or after a successful logical delete ("已删除！").
            if (isOk && !isLogicDelete)
            {
                return;
            }
            string message = isOk ? "已删除！" : "删除失败。";
            BubbleHint(message);
        }

        private void BubbleHint(string hint)
        {
            CommonHelper.ShowBubbleMessage(hint, ViewControlType.批量采集页面用户控件);
        }

        private void ShowMainHint(string message)
        {
            Messenger.Default.Send(message, MessageTokenEnum.提醒消息);
        }

        private IEnumerable<QuestionInfo> GetCheckedInfos()
        {
            // ToList takes a snapshot, so later changes to the page do not change the returned
            // selection.
            return _pageInfoModel.ItemsList.Where(model => model.IsChecked).Select(model => model.QuestionInfo).ToList();
        }

        private IEnumerable<string> GetCheckedIds()
        {
            return _pageInfoModel.ItemsList.Where(model => model.IsChecked).Select(model => model.QuestionId).ToList();
        }

        /// <summary>
        /// Unchecking any item clears select-all at once, with no scan needed. Checking an item
        /// rescans the page, because all other items may now be checked.
        /// </summary>
        public void QuestionItemCheced(bool isChecked)
        {
            if (!isChecked)
            {
                IsCheckAllQuestion = false;
                return;
            }
            UpdateAllCheckedStatus();
        }

        private void UpdateAllCheckedStatus()
        {
            // Example: three page items, one 上传中 and two checked. The uploading one is skipped and
            // completeCount becomes 2, so the result is true. One unchecked non-uploading item
            // breaks the loop with false. An empty page, or one where every item is uploading,
            // leaves completeCount at 0, so the result is false.
            var list = _pageInfoModel.ItemsList.ToList();
            int completeCount = 0;
            bool isChecked = true;
            foreach (var item in list)
            {
                if (item.QuestionStatus == QuestionUploadStatus.上传中)
                {
                    continue;
                }
                if (!item.IsChecked)
                {
                    isChecked = false;
                    break;
                }
                completeCount++;
            }
            IsCheckAllQuestion = completeCount > 0 ? isChecked : false;
        }

        private void QuestionAllChecked(bool isChecked)
        {
            // Items that are uploading keep their current check state. UpdateAllCheckedStatus
            // skips them too, so the two stay consistent.
            var list = _pageInfoModel.ItemsList.ToList();
            foreach (var item in list)
            {
                if (item.QuestionStatus == QuestionUploadStatus.上传中)
                {
                    continue;
                }
                item.IsChecked = isChecked;
            }
        }

        public void DeleteModel(QuestionInfoModel model)
        {
            // The deletion is only requested from the service here. This method does not touch
            // either local collection.
            questionService.DeleteQuestion(ViewControlType.批量采集页面用户控件, model.QuestionId);
        }

        public void UpdateModel(QuestionInfoModel model)
        {
            QuestionListSelectionChanged(model);
        }

        /// <summary>
        /// This removes the model from both collections without calling the service. Callers handle
        /// the renumbering.
        /// </summary>
        private void DeleteModelOnly(QuestionInfoModel model)
        {
            questionInfoList.Remove(model);
            _pageInfoModel.Remove(model);
        }

        private void QuestionCollect(QuestionCollectParam param)
        {
            var items = param.Items;
            if (items == null || !items.Any())
            {
                return;
            }
            // Questions are built and added on a worker thread. The service events that follow come
            // from that thread and are posted to the UI thread (LoadEvent).
            Task.Factory.StartNew(() =>
            {
                var questionInfos = new List<QuestionInfo>();
                // Items are turned into questions in reverse order. Each QuestionAdded event
                // inserts at the top of the page, so [A,B,C] added as C,B,A ends up shown as
                // A,B,C, provided the events arrive in list order.
                foreach (var item in items.Reverse())
                {
                    var question = questionService.CreateDefaultQuestionInfo();
                    // Each question keeps the collected item's id and title, with an empty answer.
                    // It starts incomplete and flagged as batch, so it appears under the
                    // NoComplete filter.
                    question.Id = item.QuestionId;
                    question.Title = item.Title;
                    question.QuestionType = param.QuestionType;
                    question.Answer = string.Empty;
                    question.IsComplete = false;
                    question.IsBatch = true;
                    questionInfos.Add(question);
                }
                Thread.Sleep(5);
                questionService.AddBatchQuestion(questionInfos);
            });
        }

        private void QuestionFilter(CompleteFilterType filterType)
        {
            FilterType = filterType;
            // Reversing a copy puts the newest question first without reordering questionInfoList.
            // An unlisted filter value leaves the page empty.
            var list = questionInfoList.ToList();
            list.Reverse();
            _pageInfoModel.Clear();
            switch (filterType)
            {
                case CompleteFilterType.All:
                    list.ForEach(AddModelToItems);
                    break;

                case CompleteFilterType.NoComplete:
                    list.ForEach(m =>
                    {
                        if (!m.IsComplete)
                        {
                            AddModelToItems(m);
                        }
                    });
                    break;

                case CompleteFilterType.Complete:
                    list.ForEach(m =>
                    {
                        if (m.IsComplete)
                        {
                            AddModelToItems(m);
                        }
                    });
                    break;
            }
            UpdateIndex();
            UpdateAllCheckedStatus();
        }

        private void ReturnMainView()
        {
            Messenger.Default.Send(true, MessageTokenEnum.注消批量控件);
        }

        private void UpdateIndex()
        {
            // Numbering is 1-based over the current page only. For example, a filtered page of
            // three items gets 1, 2, 3, whatever their position in the full list.
            var models = _pageInfoModel.ItemsList.ToList();
            var i = 1;
            models.ForEach(m => m.Index = i++);
        }

        private void ShowProperty(bool isShow)
        {
            Messenger.Default.Send(isShow, MessageTokenEnum.批量采集页面设置属性控件显示隐藏);
        }

        /// <summary>
        /// Both save paths end in SaveEdit, so any question saved through either is marked complete
        /// and batch before the base class stores it.
        /// </summary>
        protected override bool SaveQuestion(QuestionInfo info)
        {
            return SaveEdit(info);
        }

        protected override bool SaveEdit(QuestionInfo info)
        {
            info.IsComplete = true;
            info.IsBatch = true;
            return base.SaveEdit(info);
        }

        private void UpdateModel(QuestionInfo info)
        {
            // The method looks the model up by id and refreshes each bound part from its question.
            // If that question is open in the editor, the editor is reloaded so it shows the
            // updated data.
            var model = questionInfoList.FirstOrDefault(m => m.QuestionId == info.Id);
            if (model == null)
            {
                return;
            }
            model.UpdateSelf();
            model.UpdateTitle();
            model.UpdateQuestionType();
            model.UpdateDifficultyLevel();
            model.UpdateQuestionStatus();
            model.UpdateAttachInfo();
            model.UpdateAnswer();
            model.UpdateIsComplete();
            if (editModel != null && editModel.QuestionId == model.QuestionId)
            {
                QuestionListSelectionChanged(editModel);
            }
        }

        protected override ViewControlType GetErrorMessageType()
        {
            return ViewControlType.批量采集页面用户控件;
        }
    }
}
