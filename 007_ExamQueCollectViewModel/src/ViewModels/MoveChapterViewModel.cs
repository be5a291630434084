/*
 * Lets the user move questions to another course or chapter. The constructor builds the tree from
 * the login service and marks the node matching the questions' current location. After that,
 * selection only changes SelectTreeNodeModel. Ok checks the node type, writes the node into the
 * shared ChapterChangedParam, asks the question service to move the questions, broadcasts the
 * param and asks the view to close.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ExamQueCollect.IService;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.Common;
using ExamQueCollect.ViewModel.CommonModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace ExamQueCollect.ViewModel.ViewModels
{
    /// <summary>
    /// 移动试题到其他课程或章节
    /// </summary>
    public class MoveChapterViewModel : ViewModelBase
    {
        private readonly ChapterChangedParam param;
        private TreeNodeInfoModel selectTreeNodeModel;

        public MoveChapterViewModel(ChapterChangedParam param)
        {
            this.param = param;
            var loginService = SimpleIoc.Default.GetInstance<ILoginService>();
            TreeNodeItems = TreeNodeHelper.CreateTreeNodeModel(loginService.GetTreeNodeInfo().ToList());
            if (param.TreeNodeInfo != null)
            {
                // The match is by node type and id, not by reference, because this tree is freshly
                // built. If nothing matches, no node is preselected.
                selectTreeNodeModel = TreeNodeHelper.GetTreeNodeList(TreeNodeItems).FirstOrDefault(m =>
                    m.TreeNodeInfo.NodeItemType == param.TreeNodeInfo.NodeItemType && m.TreeNodeInfo.NodeItemTypeId == param.TreeNodeInfo.NodeItemTypeId);
                if (selectTreeNodeModel != null)
                {
                    selectTreeNodeModel.IsSelect = true;
                }
            }
            // Picking a node only stores it, and validation waits for Ok.
            NodeSelectedCommand = new RelayCommand<TreeNodeInfoModel>(model => SelectTreeNodeModel = model);
            OkCommand = new RelayCommand(Ok);
        }

        public ObservableCollection<TreeNodeInfoModel> TreeNodeItems { get; private set; }

        public TreeNodeInfoModel SelectTreeNodeModel
        {
            get { return selectTreeNodeModel; }
            set { Set(() => SelectTreeNodeModel, ref selectTreeNodeModel, value); }
        }

        public int QuestionCount
        {
            get { return param.QuestionCount; }
        }

        public ICommand NodeSelectedCommand { get; private set; }

        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// Holds the result of UpdateQuestionChapter from the last Ok.
        /// </summary>
        public bool IsChanged { get; private set; }

        public event System.EventHandler RequestClose;

        /// <summary>
        /// 只能移动到课程或章节；保存后通知编辑中的试题
        /// </summary>
        private void Ok()
        {
            var node = selectTreeNodeModel == null ? null : selectTreeNodeModel.TreeNodeInfo;
            if (node == null || (node.NodeItemType != NodeItemType.Course && node.NodeItemType != NodeItemType.Chapter))
            {
                CommonHelper.ShowBubbleMessage("请选择课程或章节！", ViewControlType.UploadView);
                return;
            }
            // The node goes into the param before the service call because the service receives
            // the whole param. ChapterChanged is sent whether or not the move succeeded.
            param.TreeNodeInfo = node;
            IsChanged = SimpleIoc.Default.GetInstance<IQuestionService>().UpdateQuestionChapter(param);
            Messenger.Default.Send(param, MessageTokenEnum.ChapterChanged);
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
