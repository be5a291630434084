/*
 * Edits one child question of a hybrid question in its own window. It starts from a clone of the
 * given child when editing, or from a new default child of the parent otherwise. It reuses the
 * base class's validation, while its storage steps do nothing. On completion it sends the
 * parameter object back through the Messenger and asks the window to close.
 */
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.UserControlsModels;
using GalaSoft.MvvmLight.Messaging;

namespace ExamQueCollect.ViewModel.ViewModels
{
    /// <summary>
    /// 组合题的子题编辑；保存时把子题交回子题列表，随父题一起保存
    /// </summary>
    public class ChildQuestionViewModel : SingleQuesitonBaseViewModel
    {
        private readonly AddChildQuestionParam param;

        public ChildQuestionViewModel(AddChildQuestionParam param)
        {
            this.param = param;
            var info = param.IsEdit && param.QuestionInfo != null
                ? param.QuestionInfo.Clone()
                : questionService.CreateDefaultChildQuestionInfo(param.ParentId);
            // 窗口在本模型建成后才绑定它：题干等经消息填入编辑框，待绑定后再发
            SyncContextPost(() => UpdateQuestionData(info, null, param.IsEdit, true, false));
        }

        public event System.EventHandler RequestClose;

        protected override bool GetContentInfo(QuestionInfo info, ref string message)
        {
            // 子题不选章节，只取题型、题干、答案与解析
            var chapterModel = contentModel.ChapterModel;
            if (chapterModel.TreeNodeInfo == null)
            {
                // A child has no chapter of its own. When none is set, a node built from the
                // info's item type and id is used, so the base chapter check can pass.
                chapterModel.ChangeChapter(new TreeNodeInfo { NodeItemType = info.ItemType, NodeItemTypeId = info.ItemTypeId });
            }
            return base.GetContentInfo(info, ref message);
        }

        /// <summary>
        /// Nothing is stored here. The child is saved together with its parent question.
        /// </summary>
        protected override bool SaveQuestion(QuestionInfo info)
        {
            return true;
        }

        protected override bool SaveEdit(QuestionInfo info)
        {
            return true;
        }

        protected override void SaveDefaultValue(QuestionInfo info)
        {
        }

        protected override void SaveCompleted()
        {
            // param is reused as the message payload and carries the edited question back to
            // whoever listens for AddChildQuestionCompleted.
            param.QuestionInfo = questionInfo;
            Messenger.Default.Send(param, MessageTokenEnum.AddChildQuestionCompleted);
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }

        protected override ViewControlType GetErrorMessageType()
        {
            return ViewControlType.ChildList;
        }
    }
}
