/*
 * Backs an editor for one question. The host first passes in a question through
 * UpdateQuestionData, which stores it, sets the edit flag and forwards it to the
 * ContentControlModel. SaveCommand clones the stored question, lets GetContentInfo fill and
 * validate the clone, then lets SaveData either skip an unchanged edit or hand the clone to the
 * overridable SaveEdit or SaveQuestion hooks. Only after a successful save does the clone replace
 * the stored question and SaveCompleted run. A messenger subscription passes question-type changes
 * to the content model when the message carries the current question's id.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using ExamQueCollect.Model.Common;
using System.Windows.Controls.Primitives;
using ExamQueCollect.ViewModel.Common;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.Extension.Extensions;
using ExamQueCollect.Model.Enum;
using GalaSoft.MvvmLight.Ioc;
using ExamQueCollect.IService;
using ExamQueCollect.ViewModel.CommonModels;

namespace ExamQueCollect.ViewModel.UserControlsModels
{
    /// <summary>
    /// 单个题型列表编辑的视图模型基类
    /// </summary>
    public class SingleQuesitonBaseViewModel : CommonModelBase
    {
        #region Fields

        protected IQuestionService questionService;
        /// <summary>
        /// The last loaded or successfully saved question. SaveOnly works on a clone, so a failed
        /// validation or save leaves this value unchanged.
        /// </summary>
        protected QuestionInfo questionInfo;  
        protected ContentControlModel contentModel;
        protected bool isEdit = false;

        #endregion

        #region Properties

        protected string QuestionId
        {
            get
            {
                // Yields an empty string when no question is loaded or its id is null.
                // QuestionTypeChanged then ignores every message.
                string id = string.Empty;
                if (this.questionInfo != null && this.questionInfo.Id != null)
                {
                    id = this.questionInfo.Id;
                }
                return id;
            }
        }

        /// <summary>
        /// 是否是编辑状态（当进入编辑状态时，保存的逻辑跟添加时的保存有点区别）
        /// </summary>
        public bool IsEdit
        {
            get { return this.isEdit; }
            set { Set<bool>("IsEdit", ref this.isEdit, value); }
        }

        /// <summary>
        /// 试题题干的视图模型
        /// </summary>
        public ContentControlModel ContentModel
        {
            get { return this.contentModel; }
            set { Set<ContentControlModel>("ContentModel", ref this.contentModel, value); }
        }

        #endregion

        #region Command

        private ICommand saveCommand;
        public ICommand SaveCommand
        {
            get { return this.saveCommand; }
            set { this.saveCommand = value; }
        }

        #endregion
        
        #region override 

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Resolved from the default container, so IQuestionService must be registered before
            // this view model initializes.
            this.questionService = SimpleIoc.Default.GetInstance<IQuestionService>();
            this.contentModel = new ContentControlModel();
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // The command has no CanExecute, so it is always enabled. Failures are reported inside
            // SaveOnly instead.
            this.SaveCommand = new RelayCommand(Save);
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Only messages sent with the QuestionTypeChanged token reach the handler.
            Messenger.Default.Register<QuestionTypeChangedParam>(this, MessageTokenEnum.QuestionTypeChanged, QuestionTypeChanged);
        }

        /// <summary>
        /// 在子题型发生变化时调用
        /// </summary>
        /// <param name="param"></param>
        private void QuestionTypeChanged(QuestionTypeChangedParam param)
        {
            if (param == null) return;
            string questionId = this.QuestionId;
            // An editor with no loaded id ignores all messages, so a message with an empty id
            // never applies to it.
            if (string.IsNullOrEmpty(questionId)) return;
            if (param.QuestionId != questionId) return;
            this.contentModel.ChangeQuestionType(param.QuestionType);
        }

        #endregion

        #region Save Function

        private void Save()
        {
            // SaveCompleted runs only when both validation and the data save succeed.
            bool saveComplete = this.SaveOnly();
            if (saveComplete)
            {//保存成功
                this.SaveCompleted();
            }
        }

        /// <summary>
        /// 仅保存
        /// </summary>
        protected bool SaveOnly()
        {
            // Precondition: UpdateQuestionData must have set questionInfo first, or Clone is
            // called on null.
            QuestionInfo questionInfo = this.questionInfo.Clone();//克隆出来一个试题实体
            string message = string.Empty;
            // GetContentInfo fills the message. It is shown as the bubble text when validation
            // fails.
            bool isValid = GetContentInfo(questionInfo, ref message);
            if (!isValid)
            {//试题验证失败
                this.ShowMessage(message);
                return false;
            }
            else
            {//试题验证通过
                // The isEdit field holds the value last set through IsEdit, normally by
                // UpdateQuestionData.
                isValid = this.SaveData(this.isEdit, questionInfo);
                if (!isValid)
                {
                    this.ShowMessage("保存试题失败!");
                }
                else
                {
                    // Committing the clone here means the next edit-mode save compares against
                    // this saved version.
                    this.questionInfo = questionInfo;
                }
                return isValid;
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="isEdit"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool SaveData(bool isEdit, QuestionInfo info)
        {
            bool result = false;
            if (isEdit)
            {// 保存编辑好的试题
                // An edited clone equal to the stored question counts as saved without calling
                // SaveEdit, so saving twice with no change does not write again.
                result = this.QuestionEquals(info);
                if (!result)
                {
                    result = this.SaveEdit(info);
                }
            }
            else
            {// 第一次保存添加的试题
                // The question type is stored as the default before SaveQuestion runs. It stays
                // stored even if SaveQuestion then returns false.
                this.SaveDefaultValue(info);
                result = this.SaveQuestion(info);
            }
            return result;
        }
        
        /// <summary>
        /// 保存编辑试题
        /// </summary>
        /// <param name="info">试题信息</param>
        /// <returns></returns>
        protected virtual bool SaveEdit(QuestionInfo info)
        {
            // The base hook reports success and does nothing else. Any valid save therefore
            // succeeds unless a subclass overrides it.
            return true;
        }

        /// <summary>
        /// 判断试题是否一致
        /// </summary>
        /// <param name="info">要更新的试题</param>
        private bool QuestionEquals(QuestionInfo info)
        {
            // The stored question is the receiver of the comparison and the edited clone is the
            // argument.
            return this.questionInfo.QuestionEquals(info);
        }

        /// <summary>
        /// 重写 - 保存试题
        /// </summary>
        /// <returns></returns>
        protected virtual bool SaveQuestion(QuestionInfo info)
        {
            // Like SaveEdit, this base version returns true without saving anything, leaving the
            // real add to subclasses.
            return true;
        }
        
        /// <summary>
        /// 保存默认值
        /// </summary>
        /// <param name="info">实体</param>
        protected virtual void SaveDefaultValue(QuestionInfo info)
        {//存储默认值
            // Only the question type of a newly added question is kept as the default.
            this.questionService.SaveDefaultQuestionType(info.QuestionType);
        }


        /// <summary>
        /// 保存成功后重写
        /// </summary>
        protected virtual void SaveCompleted()
        {

        }

        #endregion

        #region Notify Method

        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="message"></param>
        protected void ShowMessage(string message)
        {
            // The message type comes from GetErrorMessageType, which subclasses can change from
            // the default Common.
            ShowMessage(message, this.GetErrorMessageType());
        }
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="type"></param>
        protected void ShowMessage(string message, ViewControlType type)
        {
            CommonHelper.ShowBubbleMessage(message, type,null);
        }

        /// <summary>
        /// 获取错误消息类型
        /// </summary>
        /// <returns></returns>
        protected virtual ViewControlType GetErrorMessageType()
        {
            return ViewControlType.Common;
        }

        #endregion

        #region Update Question Data
        /// <summary>
        /// 重写 - 由外面调用进行更新题型数据
        /// </summary>
        /// <param name="questionInfo">试题信息</param>
        /// <param name="nodeInfo">父级节点</param>
        /// <param name="isEdit">是否编辑</param>
        /// <param name="isChild">是否子试题并且带有主题干的试题</param>
        /// <param name="isBatch">是否批量录入试题</param>
        protected virtual void UpdateQuestionData(QuestionInfo questionInfo, TreeNodeInfo nodeInfo, bool isEdit, bool isChild, bool isBatch)
        {
            if (questionInfo == null)
            {
                // A null question is rejected before any field changes, so the previous question
                // and edit state stay in place.
                throw new Exception("更新试题时失败");
            }
            this.questionInfo = questionInfo;
            // Set through the property so bindings get a change notification, unlike a direct
            // write to isEdit.
            this.IsEdit = isEdit;
            // The content model takes isBatch before isEdit, which differs from this method's own
            // parameter order.
            this.contentModel.UpdateQuestionData(questionInfo, nodeInfo, isBatch, isEdit, isChild);
        }

        #endregion

        /// <summary>
        /// 重写 - 获取试题信息
        /// </summary>
        /// <param name="info">试题信息</param>
        /// <param name="message">提示信息</param>
        /// <returns>信息是否验证通过</returns>
        protected virtual bool GetContentInfo(QuestionInfo info, ref string message)
        {
            // The base version fills the clone from the content model and returns its validity and
            // message. Overrides can add their own checks.
            return this.contentModel.GetContentInfo(info, ref message);
        }

    }

}
