/*
 * Shared view-model helpers that turn the QuestionType, UploadStatus and DifficultyLevel enums
 * into list-item models, and that turn user actions into MvvmLight messages. A delete first sends
 * a confirmation-dialog message and calls the question service only if the dialog parameter comes
 * back accepted. Bubble tips, chapter changes and uploads are sent as parameter objects under
 * their own tokens, and the registered recipients do the actual work.
 */
namespace ExamQueCollect.ViewModel.Common
{
    using ExamQueCollect.Common.Log;
    using ExamQueCollect.Extension.Extensions;
    using ExamQueCollect.IService;
    using ExamQueCollect.Model;
    using ExamQueCollect.Model.Common;
    using ExamQueCollect.Model.Enum;
    using ExamQueCollect.Model.MessageParam;
    using ExamQueCollect.ViewModel.CommonModels;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    class CommonHelper
    {
        /// <summary>
        /// 获取题型列表
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<QuestionTypeModel> GetQuestionTypeModels(bool isLoadAll = true)
        {
            // The query is deferred, so each enumeration builds new QuestionTypeModel instances.
            // QuestionType.All passes the filter only when isLoadAll is true.
            return EnumExtension.GetEnumerable<QuestionType>().Where(type => type != QuestionType.All || isLoadAll)
              .Select(type => new QuestionTypeModel { Id = type.GetTypeId(), Name = type.GetTypeName(), QuestionType = type });
        }

        /// <summary>
        /// 获取题型状态列表
        /// </summary>
        /// <param name="isLoadAll"></param>
        /// <returns></returns>
        public static IEnumerable<UploadStatusModel> GetUploadStatusModels(bool isLoadAll = true)
        {
            // Same filter as the question-type list: UploadStatus.All is kept only when isLoadAll
            // is true.
            return EnumExtension.GetEnumerable<ExamQueCollect.Model.Enum.UploadStatus>().Where(type => type != ExamQueCollect.Model.Enum.UploadStatus.All || isLoadAll)
              .Select(type => new UploadStatusModel { Id = type.GetTypeId(), Name = type.GetTypeName(), UploadStatus = type });
        }

        /// <summary>
        /// 获取试题难度列表
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<DifficultyLevelModel> GetDifficultyLevelModels()
        {
            // There is no All filter here, so every value that GetEnumerable returns becomes a
            // model.
            return EnumExtension.GetEnumerable<DifficultyLevel>()
              .Select(type => new DifficultyLevelModel { Id = type.GetTypeId(), Name = type.GetTypeName(), DifficultyLevel = type });
        }

        /// <summary>
        /// Returns false only when the service throws. A cancelled dialog and a successful delete
        /// both return true, so callers must read isDelete to tell them apart; for example,
        /// clicking cancel gives true with isDelete false.
        /// </summary>
        public static bool DeleteQuestion(ViewControlType viewType, IQuestionService questionService, out bool isDelete, params string[] questionIds)
        {
            // Reset before the dialog so every exit path, including cancel and failure, leaves a
            // defined value in the caller's out variable.
            isDelete = false;
            string title = "删除提示";
            string desc = "确定要删除所选试题吗？";
            string noice = string.Empty;
            // Only AllView and UploadView add the notice that deletion is local only and that
            // uploading questions are skipped. Every other view shows the dialog without it.
            switch (viewType)
            {
                case ViewControlType.None:
                    break;
                case ViewControlType.AllView:
                case ViewControlType.UploadView:
                    noice = "1、仅删除本地试题，不会删除已上传到网络教学平台中的试题。\r\n2、正在上传的试题不会被删除。";
                    break;
                case ViewControlType.DownloadView:
                    break;
                case ViewControlType.DeleteView:
                    break;
                default:
                    break;
            }

            ShowDialogParam dialogParam = new ShowDialogParam(title, desc, noice, "确定", "取消");
            // The dialog is always routed as AllView. The viewType passed in only affects the
            // notice and the service call.
            dialogParam.ViewControlType = ViewControlType.AllView;
            // Messenger.Send delivers synchronously, so IsOk is read right after it returns, and
            // the decision depends on a recipient having set it during delivery.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(dialogParam, MessageTokenEnum.ShowDialog);

            if (!dialogParam.IsOk)
            {
                return true;
            }
            try
            {
                questionService.DeleteQuestion(viewType, questionIds);
                isDelete = true;
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and isDelete stays false from the reset
                // above.
                LogHelper.Error("删除试题失败。", ex);
                return false;
            }
        }

        /// <summary>
        /// 显示气泡提示框
        /// </summary>
        /// <param name="message"></param>
        /// <param name="type"></param>
        /// <param name="tag"></param>
        public static void ShowBubbleMessage(string message, ViewControlType type, object tag = null)
        {
            ShowBubbleTipParam param = new ShowBubbleTipParam();
            param.ViewControlType = type;
            param.Message = message;
            param.Tag = tag;
            // The view type and the optional tag travel with the message; what they select is up
            // to the ShowBubbleTip recipient.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(param, MessageTokenEnum.ShowBubbleTip);
        }

        /// <summary>
        /// 修改试题章节
        /// </summary>
        /// <param name="questionId"></param>
        /// <param name="nodeInfo"></param>
        public static void ChangeSingleChapter(string questionId, TreeNodeInfo nodeInfo)
        {
            ChapterChangedParam param = new ChapterChangedParam();
            // A one-element list gives the same message shape as the batch case. Here IsBatch is
            // false, the caller's node is passed as is, and ViewType is left unset.
            param.QuestionIds = new List<string> { questionId };
            param.TreeNodeInfo = nodeInfo;
            param.QuestionCount = 1;
            param.IsBatch = false;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(param, MessageTokenEnum.ChangeChapter);
        }

        /// <summary>
        /// 批量修改试题章节
        /// </summary>
        public static void ChangeBatchChapter(IEnumerable<ExamQueCollect.Model.Common.QuestionInfo> questionInfos, ViewControlType viewType)
        {
            ChapterChangedParam param = new ChapterChangedParam();
            param.QuestionIds = questionInfos.Select(item => item.Id).ToList();
            param.QuestionCount = param.QuestionIds.Count();
            //如果为修改的试题数量为1，将树节点信息传递过去，章节采用默认展开
            if (param.QuestionCount == 1)
            {
                var info = questionInfos.First();
                // The node is rebuilt from the question's own ItemType and ItemTypeId. With zero
                // or several questions, TreeNodeInfo keeps its default.
                param.TreeNodeInfo = new TreeNodeInfo() { NodeItemType = info.ItemType, NodeItemTypeId = info.ItemTypeId };
            }
            param.IsBatch = true;
            param.ViewType = viewType;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(param, MessageTokenEnum.ChangeChapter);
        }

        /// <summary>
        /// 上传试题
        /// </summary>
        /// <param name="questionInfos"></param>
        internal static void UploadQuestion(params ExamQueCollect.Model.Common.QuestionInfo[] questionInfos)
        {
            QuestionUploadParam param = new QuestionUploadParam();
            // The params array is the payload, so a call with no arguments sends an empty array.
            param.QuestionInfos = questionInfos;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(param, MessageTokenEnum.QuestionUpload);
        }
    }
}
