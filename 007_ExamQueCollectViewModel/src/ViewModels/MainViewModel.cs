/*
 * Drives the main window. It loads the course tree and local questions once and keeps every
 * main-list question in an in-memory list. The visible, numbered list is rebuilt from that list
 * whenever the selected node, the type filter or the data changes. Question service events, which
 * may arrive off the UI thread, are marshalled through the captured SynchronizationContext and
 * patch that list and the upload panel. Upload commands and messages share one path, which skips
 * questions already queued, asks about already-uploaded ones and hands the rest to the service.
 * The inherited editor is reset to a blank question after each node change and each save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using ExamQueCollect.IService;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.EventArg;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.Model.Upload;
using ExamQueCollect.ViewModel.Common;
using ExamQueCollect.ViewModel.CommonModels;
using ExamQueCollect.ViewModel.CommonModels.Extension;
using ExamQueCollect.ViewModel.UserControlsModels;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace ExamQueCollect.ViewModel.ViewModels
{
    /// <summary>
    /// 主界面：课程树、当前节点的试题列表、单题录入、上传列表
    /// </summary>
    public class MainViewModel : QuestionEditControlModel
    {
        private ILoginService loginService;
        /// <summary>
        /// Captured in Initialize. It is null when no synchronization context exists there, and
        /// then RunOnUi runs handlers inline on the calling thread.
        /// </summary>
        private SynchronizationContext uiContext;
        /// <summary>
        /// Master list of main-list question models. questionItems is only a filtered, renumbered
        /// part of it, so changes go here first and then reach the screen through
        /// RefreshQuestionItems.
        /// </summary>
        private List<QuestionInfoModel> questionInfoList;
        private ObservableCollection<TreeNodeInfoModel> treeNodeItems;
        private TreeNodeInfoModel selectTreeNodeModel;
        private ObservableCollection<QuestionInfoModel> questionItems;
        private ObservableCollection<QuestionTypeModel> questionTypeItems;
        private QuestionTypeModel selectQuestionTypeModel;
        /// <summary>
        /// Entries for queued questions, keyed by question id. This class only adds to it and
        /// updates status and progress, so finished uploads stay listed.
        /// </summary>
        private ObservableCollection<QuestionUploadInfoModel> uploadItems;
        private string treeHint;
        private int uploadingCount;

        #region 属性

        public ObservableCollection<TreeNodeInfoModel> TreeNodeItems
        {
            get { return treeNodeItems; }
            set { Set(() => TreeNodeItems, ref treeNodeItems, value); }
        }

        public TreeNodeInfoModel SelectTreeNodeModel
        {
            get { return selectTreeNodeModel; }
            set { Set(() => SelectTreeNodeModel, ref selectTreeNodeModel, value); }
        }

        /// <summary>
        /// 当前节点（含下级）的试题
        /// </summary>
        public ObservableCollection<QuestionInfoModel> QuestionItems
        {
            get { return questionItems; }
            set { Set(() => QuestionItems, ref questionItems, value); }
        }

        public ObservableCollection<QuestionTypeModel> QuestionTypeItems
        {
            get { return questionTypeItems; }
            set { Set(() => QuestionTypeItems, ref questionTypeItems, value); }
        }

        public QuestionTypeModel SelectQuestionTypeModel
        {
            get { return selectQuestionTypeModel; }
            set { Set(() => SelectQuestionTypeModel, ref selectQuestionTypeModel, value); }
        }

        /// <summary>
        /// 上传面板中的试题
        /// </summary>
        public ObservableCollection<QuestionUploadInfoModel> UploadItems
        {
            get { return uploadItems; }
            set { Set(() => UploadItems, ref uploadItems, value); }
        }

        /// <summary>
        /// 没有课程树时的提示
        /// </summary>
        public string TreeHint
        {
            get { return treeHint; }
            set { Set(() => TreeHint, ref treeHint, value); }
        }

        /// <summary>
        /// 批量采集
        /// </summary>
        public BatchCollectControlModel BatchCollectModel { get; private set; }

        /// <summary>
        /// Number of upload panel entries that are Waiting or Uploading, recomputed by
        /// UpdateUploadingCount.
        /// </summary>
        public int UploadingCount
        {
            get { return uploadingCount; }
            set { Set(() => UploadingCount, ref uploadingCount, value); }
        }

        #endregion

        #region 命令

        public ICommand TreeNodeSelectedCommand { get; set; }

        public ICommand QuestionTypeFilterCommand { get; set; }

        public ICommand NewQuestionCommand { get; set; }

        public ICommand UploadAllCommand { get; set; }

        public ICommand CancelUploadCommand { get; set; }

        public ICommand ChapterSetCommand { get; set; }

        #endregion

        #region 初始化

        protected override void Initialize()
        {
            base.Initialize();
            // This must run on the UI thread so that later Post calls land back on it.
            uiContext = SynchronizationContext.Current;
            loginService = SimpleIoc.Default.GetInstance<ILoginService>();
            questionInfoList = new List<QuestionInfoModel>();
            treeNodeItems = new ObservableCollection<TreeNodeInfoModel>();
            questionItems = new ObservableCollection<QuestionInfoModel>();
            uploadItems = new ObservableCollection<QuestionUploadInfoModel>();
            // Backing fields are assigned directly, so no change notifications are raised during
            // setup. The first type model, if any, becomes the initial filter.
            questionTypeItems = new ObservableCollection<QuestionTypeModel>(CommonHelper.GetQuestionTypeModels());
            selectQuestionTypeModel = questionTypeItems.FirstOrDefault();
            BatchCollectModel = new BatchCollectControlModel();

            // These service events are how questionInfoList learns about adds, edits, deletes,
            // status changes and upload progress.
            questionService.QuestionAdded += QuestionServiceOnQuestionAdded;
            questionService.QuestionUpdated += QuestionServiceOnQuestionUpdated;
            questionService.QuestionDeleted += QuestionServiceOnQuestionDeleted;
            // Single and batch deletes share one handler because both supply a
            // QuestionDeleteEventArgs carrying the removed ids.
            questionService.QuestionBatchDeleted += QuestionServiceOnQuestionDeleted;
            questionService.QuestionStatusChanged += QuestionServiceOnQuestionStatusChanged;
            questionService.QuestionUploadProcess += QuestionServiceOnQuestionUploadProcess;
            // A chapter move only changes where a question belongs, so refreshing the counts and
            // the visible list is enough.
            questionService.QuestionChapterChanged += (sender, arg) => RunOnUi(RefreshQuestionItems);
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            TreeNodeSelectedCommand = new RelayCommand<TreeNodeInfoModel>(TreeNodeSelected);
            QuestionTypeFilterCommand = new RelayCommand<QuestionTypeModel>(QuestionTypeFilter);
            NewQuestionCommand = new RelayCommand(NewQuestion);
            UploadAllCommand = new RelayCommand(UploadAll);
            CancelUploadCommand = new RelayCommand<string>(CancelUpload);
            ChapterSetCommand = new RelayCommand(ChapterSet);
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Upload requests from other views share the same path as this view's own upload
            // commands.
            Messenger.Default.Register<QuestionUploadParam>(this, MessageTokenEnum.QuestionUpload, param => UploadQuestions(param.QuestionInfos));
            // These item messages can also come from other lists. Each handler first checks
            // IsMainListItem, so only models built for this view act here.
            Messenger.Default.Register<QuestionInfoModel>(this, MessageTokenEnum.QuestionItemUplaod, ItemUpload);
            Messenger.Default.Register<QuestionInfoModel>(this, MessageTokenEnum.QuestionItemDelete, ItemDelete);
            Messenger.Default.Register<QuestionInfoModel>(this, MessageTokenEnum.QuestionItemUpdate, ItemUpdate);
            // Send is synchronous, so the sender can read UploadingCount from its param right
            // after sending.
            Messenger.Default.Register<ClosingMainViewParam>(this, MessageTokenEnum.ClosingMainView, param => param.UploadingCount = UploadingCount);
            Messenger.Default.Register<string>(this, MessageTokenEnum.OpenSourceFile, ExamQueCollect.Common.Common.CommonHelper.Openfile);
        }

        /// <summary>
        /// 载入课程树和本地试题，并准备录入第一道题
        /// </summary>
        public void LoadData()
        {
            IEnumerable<TreeNodeInfo> nodeInfos = null;
            // The service fills nodeInfos through ref. A null result is treated as an empty tree,
            // which shows the hint text from the source service.
            loginService.GetTreeNodeInfo(ref nodeInfos);
            var nodes = (nodeInfos ?? new List<TreeNodeInfo>()).ToList();
            TreeHint = nodes.Any() ? string.Empty : SimpleIoc.Default.GetInstance<ISourceService>().GetNoSpecialTreeHint();
            TreeNodeItems = TreeNodeHelper.CreateTreeNodeModel(nodes);

            // Incomplete batch-collected questions are left out. The rest are wrapped as AllView
            // models so that later item messages pass IsMainListItem.
            questionInfoList = questionService.GetQuestions().Where(IsMainListQuestion)
                .Select(info => info.CreateQuestionInfoModel(ViewControlType.AllView)).ToList();
            // Questions still Waiting or Uploading are put back into the upload panel, so their
            // status and progress events find an entry.
            foreach (var info in questionInfoList.Where(m => IsUploading(m.QuestionStatus)))
            {
                AddUploadItem(info.QuestionInfo);
            }
            // Selection starts on the first chapter in the flattened tree, or else the first root.
            // An empty tree passes null, which leaves the list empty.
            TreeNodeSelected(TreeNodeHelper.GetTreeNodeList(treeNodeItems)
                .FirstOrDefault(m => m.TreeNodeInfo.NodeItemType == NodeItemType.Chapter) ?? treeNodeItems.FirstOrDefault());
        }

        #endregion

        #region 树和列表

        /// <summary>
        /// 批量采集中未完成的试题只在批量采集中显示
        /// </summary>
        private static bool IsMainListQuestion(QuestionInfo info)
        {
            // A batch question that is not yet complete returns false. A non-batch question, or a
            // completed batch one, returns true.
            return !info.IsBatch || info.IsComplete;
        }

        private void TreeNodeSelected(TreeNodeInfoModel model)
        {
            // Only one node carries IsSelect: the old node is cleared before the new one is
            // marked.
            if (selectTreeNodeModel != null)
            {
                selectTreeNodeModel.IsSelect = false;
            }
            SelectTreeNodeModel = model;
            if (model != null)
            {
                model.IsSelect = true;
            }
            // Both calls read selectTreeNodeModel, so it must be assigned first. NewQuestion then
            // ties the blank editor question to this node.
            RefreshQuestionItems();
            NewQuestion();
        }

        private void QuestionTypeFilter(QuestionTypeModel model)
        {
            SelectQuestionTypeModel = model;
            RefreshQuestionItems();
        }

        private void RefreshQuestionItems()
        {
            // Counts on every root node use the whole master list, not the type-filtered view.
            var infos = questionInfoList.Select(m => m.QuestionInfo).ToList();
            foreach (var node in treeNodeItems)
            {
                node.UpdateQuestionCount(true, infos);
            }
            // The selected node's search supplies the questions. The type filter is applied
            // afterwards, and a null filter model means All.
            var items = selectTreeNodeModel == null
                ? new List<QuestionInfoModel>()
                : selectTreeNodeModel.TreeNodeInfo.SearchQuestionModels(true, questionInfoList);
            var type = selectQuestionTypeModel == null ? QuestionType.All : selectQuestionTypeModel.QuestionType;
            var index = 1;
            // The same collection instance is cleared and refilled, so bindings to QuestionItems
            // keep working without a property change.
            questionItems.Clear();
            foreach (var item in items.Where(m => type == QuestionType.All || m.QuestionType == type))
            {
                // Numbering restarts at 1 after filtering. For example, five node questions with
                // two of the chosen type get Index 1 and 2.
                item.Index = index++;
                questionItems.Add(item);
            }
        }

        #endregion

        #region 单题录入

        /// <summary>
        /// 在当前节点下录入一道新题
        /// </summary>
        private void NewQuestion()
        {
            // A default question is bound to the selected node's type and id. With no node
            // selected, it keeps the service defaults and a null node is passed.
            var info = questionService.CreateDefaultQuestionInfo();
            var node = selectTreeNodeModel == null ? null : selectTreeNodeModel.TreeNodeInfo;
            if (node != null)
            {
                info.ItemType = node.NodeItemType;
                info.ItemTypeId = node.NodeItemTypeId;
            }
            UpdateQuestionData(info, node, false, false, false);
        }

        private void ItemUpdate(QuestionInfoModel model)
        {
            if (!IsMainListItem(model))
            {
                return;
            }
            // Loads the existing question with its own tree node into the inherited editor. It
            // passes true as the first flag, where NewQuestion passes false.
            UpdateQuestionData(model.QuestionInfo, model.QuestionInfo.GetTreeNodeItem(), true, false, false);
        }

        protected override bool SaveQuestion(QuestionInfo info)
        {
            // Saving from the main editor goes through AddQuestion, and its result is returned to
            // the base class.
            return questionService.AddQuestion(info);
        }

        protected override void SaveCompleted()
        {
            base.SaveCompleted();
            // After the base completion steps, the editor is reset to a new blank question under
            // the same node.
            NewQuestion();
        }

        private void ChapterSet()
        {
            // QuestionId and treeNodeInfo come from the inherited editor state, so this acts on
            // the question currently being edited.
            CommonHelper.ChangeSingleChapter(QuestionId, treeNodeInfo);
        }

        #endregion

        #region 删除与上传

        private static bool IsMainListItem(QuestionInfoModel model)
        {
            // True only for non-null models with view type AllView, the type that LoadData and
            // QuestionAdded assign.
            return model != null && model.ViewControlType == ViewControlType.AllView;
        }

        private void ItemDelete(QuestionInfoModel model)
        {
            if (!IsMainListItem(model))
            {
                return;
            }
            bool isDelete;
            // This method leaves questionInfoList alone. Only QuestionServiceOnQuestionDeleted
            // removes entries from it.
            if (!CommonHelper.DeleteQuestion(ViewControlType.AllView, questionService, out isDelete, model.QuestionId))
            {
                CommonHelper.ShowBubbleMessage("删除失败。", ViewControlType.UploadView);
            }
        }

        private void ItemUpload(QuestionInfoModel model)
        {
            if (!IsMainListItem(model))
            {
                return;
            }
            UploadQuestions(new[] { model.QuestionInfo });
        }

        /// <summary>
        /// 上传当前列表中未上传的试题
        /// </summary>
        private void UploadAll()
        {
            // Takes the visible, type-filtered list without finished questions, so the
            // already-uploaded prompt does not appear from this path.
            UploadQuestions(questionItems.Select(m => m.QuestionInfo).Where(m => m.QuestionStatus != QuestionUploadStatus.UploadFinish));
        }

        /// <summary>
        /// 上传试题；有已上传过的试题时先询问继续上传还是跳过它们
        /// </summary>
        private void UploadQuestions(IEnumerable<QuestionInfo> questionInfos)
        {
            // Questions already Waiting or Uploading are dropped so nothing is queued twice. A
            // null argument becomes an empty list.
            var infos = (questionInfos ?? new List<QuestionInfo>()).Where(m => !IsUploading(m.QuestionStatus)).ToList();
            if (infos.Any(m => m.QuestionStatus == QuestionUploadStatus.UploadFinish))
            {
                var param = new ShowUploadedQuestionParam { QuestionInfos = infos };
                // The result is read straight after Send, so the receiver must show the dialog and
                // write UploadDialogResult into the param before returning.
                Messenger.Default.Send(param, MessageTokenEnum.ShowUploadedQuestionView);
                if (param.UploadDialogResult == UploadDialogResult.Cancel)
                {
                    return;
                }
                // Skip keeps only unfinished questions, while any other non-Cancel result uploads
                // all of them. For example, one Uploading, one finished and one new question leave
                // two in infos: Skip uploads one, and Continue uploads two.
                if (param.UploadDialogResult == UploadDialogResult.Skip)
                {
                    infos = infos.Where(m => m.QuestionStatus != QuestionUploadStatus.UploadFinish).ToList();
                }
            }
            // Reached when everything was filtered out, for example when all chosen questions were
            // already queued or Skip left none.
            if (!infos.Any())
            {
                CommonHelper.ShowBubbleMessage("没有需要上传的试题。", ViewControlType.UploadView);
                return;
            }
            // Panel entries are added before the upload call, so status and progress events, which
            // look entries up by id, can find them.
            foreach (var info in infos)
            {
                AddUploadItem(info);
            }
            questionService.UploadQuestion(infos.ToArray());
        }

        private void CancelUpload(string questionId)
        {
            // Only forwards the id. The panel entry changes if the status-changed handler later
            // reports a new status.
            questionService.CancelUpload(questionId);
        }

        private static bool IsUploading(QuestionUploadStatus status)
        {
            return status == QuestionUploadStatus.Waiting || status == QuestionUploadStatus.Uploading;
        }

        private void AddUploadItem(QuestionInfo info)
        {
            // A question queued again reuses its existing entry and only has its status reset from
            // the info.
            var item = uploadItems.FirstOrDefault(m => m.QuestionId == info.Id);
            if (item == null)
            {
                item = new QuestionUploadInfoModel { QuestionInfo = info };
                uploadItems.Add(item);
            }
            item.QuestionStatus = info.QuestionStatus;
            UpdateUploadingCount();
        }

        private void UpdateUploadingCount()
        {
            // For example, entries that are Waiting, Uploading and UploadFinish give 2.
            UploadingCount = uploadItems.Count(m => IsUploading(m.QuestionStatus));
        }

        #endregion

        #region 服务事件

        /// <summary>
        /// 服务的事件可能来自上传线程，在界面线程上处理
        /// </summary>
        private void RunOnUi(Action action)
        {
            // With no captured context, the action runs immediately on the thread that raised the
            // event.
            if (uiContext == null)
            {
                action();
                return;
            }
            // Post queues the action and returns, so the service's event call does not wait for
            // the UI update.
            uiContext.Post(state => action(), null);
        }

        private void QuestionServiceOnQuestionAdded(object sender, QuestionEventArgs arg)
        {
            RunOnUi(() =>
            {
                // 更新时未列出的试题也经此加入，两次更新先后到达时只加一次
                if (!IsMainListQuestion(arg.QuestionInfo) || questionInfoList.Any(m => m.QuestionId == arg.QuestionInfo.Id))
                {
                    return;
                }
                // The view is refreshed only on the event marked IsLast, so a run of adds rebuilds
                // the visible list once.
                questionInfoList.Add(arg.QuestionInfo.CreateQuestionInfoModel(ViewControlType.AllView));
                if (arg.IsLast)
                {
                    RefreshQuestionItems();
                }
            });
        }

        private void QuestionServiceOnQuestionUpdated(object sender, QuestionEventArgs arg)
        {
            RunOnUi(() =>
            {
                var model = questionInfoList.FirstOrDefault(m => m.QuestionId == arg.QuestionInfo.Id);
                if (model == null)
                {
                    // An update for a question not yet in the list, such as a batch question that
                    // has just become complete, is handled as an add.
                    QuestionServiceOnQuestionAdded(sender, arg);
                    return;
                }
                // The existing model is refreshed part by part in place, so the instance that
                // questionItems may hold stays the same.
                model.UpdateSelf();
                model.UpdateTitle();
                model.UpdateQuestionType();
                model.UpdateDifficultyLevel();
                model.UpdateQuestionStatus();
                model.UpdateAnswer();
                model.UpdateAttachInfo();
                if (arg.IsLast)
                {
                    RefreshQuestionItems();
                }
            });
        }

        private void QuestionServiceOnQuestionDeleted(object sender, QuestionDeleteEventArgs arg)
        {
            RunOnUi(() =>
            {
                var ids = arg.QuestionIds.ToList();
                // All ids in the event are removed together and the list is rebuilt once. Ids not
                // in the list are ignored.
                questionInfoList.RemoveAll(m => ids.Contains(m.QuestionId));
                RefreshQuestionItems();
            });
        }

        private void QuestionServiceOnQuestionStatusChanged(object sender, QuestionStatusEventArgs arg)
        {
            RunOnUi(() =>
            {
                // The question may be in the list, in the upload panel, or both. Each copy is
                // updated if present, and the count is recomputed.
                var model = questionInfoList.FirstOrDefault(m => m.QuestionId == arg.QuestionId);
                if (model != null)
                {
                    model.UpdateQuestionStatus();
                }
                var item = uploadItems.FirstOrDefault(m => m.QuestionId == arg.QuestionId);
                if (item != null)
                {
                    item.QuestionStatus = arg.QuestionStatus;
                }
                UpdateUploadingCount();
            });
        }

        private void QuestionServiceOnQuestionUploadProcess(object sender, QuestionUploadProgressEventArgs arg)
        {
            RunOnUi(() =>
            {
                // Progress for a question with no panel entry is dropped.
                var item = uploadItems.FirstOrDefault(m => m.QuestionId == arg.QuestionId);
                if (item == null)
                {
                    return;
                }
                item.TotalFileCount = arg.TotalFileCount;
                item.UploadFileCount = arg.UploadFileCount;
                item.TotalFileSize = arg.TotalFileSize;
                item.UploadFileSize = arg.UploadFileSize;
            });
        }

        #endregion

        public override void Cleanup()
        {
            // The batch collection model is cleaned up before the base cleanup.
            BatchCollectModel.Cleanup();
            base.Cleanup();
        }

        protected override ViewControlType GetErrorMessageType()
        {
            // Editor error messages from this view go to the QuestionControl area.
            return ViewControlType.QuestionControl;
        }
    }
}
