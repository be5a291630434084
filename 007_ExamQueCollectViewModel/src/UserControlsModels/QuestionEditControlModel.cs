/*
 * Adds editing of question properties to a single-question view model: keyword, suitable course,
 * knowledge point, area, education level and school type. When question data is loaded,
 * UpdateQuestionData stores the tree node and fills the property model. When adding, an empty
 * keyword or suitable course is filled with the name of the nearest ExamSubject node above the
 * question. A non-batch ChapterChanged message for the current question replaces the stored node
 * and applies those defaults again. On save, GetContentInfo requires a keyword and copies the
 * properties back into the QuestionInfo, and SaveDefaultValue stores several of them as defaults.
 */
using ExamQueCollect.Model.Common;
using GalaSoft.MvvmLight.Messaging;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.ViewModel.CommonModels;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.Common;
using ExamQueCollect.Extension;

namespace ExamQueCollect.ViewModel.UserControlsModels
{
    ///<summary>
    /// 题目编辑UI
    ///</summary>
	public class QuestionEditControlModel : SingleQuesitonBaseViewModel
	{
        #region 字段

        /// <summary>
        /// Set by UpdateQuestionData and by ChapterChange, and used as the starting point when
        /// looking up the course node.
        /// </summary>
        protected TreeNodeInfo treeNodeInfo;            //当前选中节点

        #endregion

        #region 属性

        private OtherPropertyInfoModel propertyInfoModel;//题目属性

        public OtherPropertyInfoModel PropertyInfoModel
        {
            get { return propertyInfoModel; }
            // Set raises PropertyChanged for "PropertyInfoModel" only when the new reference
            // differs; Initialize assigns the field directly, so no notification is raised there.
            set { this.Set<OtherPropertyInfoModel>("PropertyInfoModel", ref propertyInfoModel, value); }
        }

        #endregion

        #region 重写父类


        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            //题目属性对象
            this.propertyInfoModel = new OtherPropertyInfoModel();
            //调父类初始化
            base.Initialize();
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterMessenger()
        {
            //调父类
            base.RegisterMessenger();

            // Only messages sent with the ChapterChanged token reach ChapterChange.
            Messenger.Default.Register<ChapterChangedParam>(this, MessageTokenEnum.ChapterChanged, ChapterChange);
        }

        /// <summary>
        /// 章节发生变化消息处理
        /// </summary>
        /// <param name="param"></param>
        private void ChapterChange(ChapterChangedParam param)
        {
            // A null message or a batch layout leaves the current state untouched.
            if (null == param) return;

            //如果是批量添加布局，则不处理
            if (param.IsBatch) return;

            string selectedQuestionId = this.QuestionId;
            if (string.IsNullOrEmpty(selectedQuestionId)) return;
            // Messages about other questions are ignored; with no QuestionId loaded, nothing
            // matches.
            if (param.QuestionId != selectedQuestionId) return;

            this.treeNodeInfo = param.TreeNodeInfo;

            this.contentModel.ChangeChapter(param.TreeNodeInfo);

            // Passing false applies the adding rules, so the question's own non-empty Keyword and
            // SuitableCourse are kept and only empty ones take the new course name.
            this.UpdateKeyword(this.treeNodeInfo, this.questionInfo, false);
        }

        /// <summary>
        /// 更新相关控件数据
        /// </summary>
        /// <param name="questionInfo">题目数据</param>
        /// <param name="nodeInfo">树节点数据</param>
        /// <param name="isEdit">是否编辑</param>
        /// <param name="isChild">是否子题</param>
        /// <param name="isBatch">是否批量</param>
        protected override void UpdateQuestionData(QuestionInfo questionInfo, TreeNodeInfo nodeInfo, bool isEdit, bool isChild, bool isBatch)
        {
            //调父类
            base.UpdateQuestionData(questionInfo, nodeInfo, isEdit, isChild, isBatch);

            //保存节点
            this.treeNodeInfo = nodeInfo;

            //更新关键字、适用课程
            this.UpdateKeyword(nodeInfo, questionInfo, isEdit);

            //题目属性
            this.propertyInfoModel.KnowledgePoint = questionInfo.KnowledgePoint;
            // These fields are copied as stored for both adding and editing; they get no defaults.
            this.propertyInfoModel.SuitableArea = questionInfo.SuitableArea;
            this.propertyInfoModel.SuitableEducation = questionInfo.SuitableEducation;
            this.propertyInfoModel.SuitableSchoolType = questionInfo.SuitableSchoolType;
        }

        /// <summary>
        /// 更新关键字、适用课程
        /// </summary>
        /// <param name="nodeInfo">树节点</param>
        private void UpdateKeyword(TreeNodeInfo nodeInfo, QuestionInfo info, bool isEdit)
        {
            string keyword = string.Empty;
            string suitableCourse = string.Empty;
            // When editing, the stored values are used even if they are empty.
            if (isEdit)     //如果编辑
            {
                keyword = info.Keyword;
                suitableCourse = info.SuitableCourse;
            }
            else        //添加
            {
                // Example: for a chapter node under an ExamSubject named "Math", an empty keyword
                // becomes "Math", while a keyword "Algebra" stays "Algebra".
                TreeNodeInfo courseNode = this.GetCourseNode(nodeInfo);
                keyword = info.Keyword;
                if (string.IsNullOrEmpty(keyword))
                {
                    keyword = (null == courseNode) ? string.Empty : courseNode.Name;
                }
                suitableCourse = info.SuitableCourse;
                if (string.IsNullOrEmpty(suitableCourse))
                {
                    suitableCourse = (null == courseNode) ? string.Empty : courseNode.Name;
                }    
            }

            this.propertyInfoModel.Keyword = keyword;
            this.propertyInfoModel.SuitableCourse = suitableCourse;
        }

        /// <summary>
        /// 获取课程节点
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private TreeNodeInfo GetCourseNode(TreeNodeInfo info)
        {
            // The search walks up through Parent links and returns null once it passes the root
            // without finding an ExamSubject, which leaves the defaults empty.
            if (null == info) return null;

            // The given node counts when it is itself an ExamSubject.
            if (info.NodeItemType == NodeItemType.ExamSubject)
            {
                return info;
            }
            else
            {
                return this.GetCourseNode(info.Parent);
            }
        }

        /// <summary>
        /// 获取题目内容
        /// </summary>
        /// <param name="info"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        protected override bool GetContentInfo(QuestionInfo info, ref string message)
        {
            //调父类
            bool isSuccess = base.GetContentInfo(info, ref message);
            // On failure, the message set by the base class is passed back unchanged.
            if (!isSuccess)
            {
                return isSuccess;
            }

            //关键字
            string keyword = this.propertyInfoModel.Keyword;
            // The keyword is the only property that must be set here; an empty one stops the save
            // with the prompt "请设置关键字!".
            if (string.IsNullOrEmpty(keyword))
            {
                message = "请设置关键字!";
                return false;
            }

            info.Keyword = keyword;
            // A null property is stored as an empty string, so none of these QuestionInfo fields
            // is left null.
            info.SuitableCourse = this.propertyInfoModel.SuitableCourse ?? string.Empty;
            info.KnowledgePoint = this.propertyInfoModel.KnowledgePoint ?? string.Empty;
            info.SuitableArea = this.propertyInfoModel.SuitableArea ?? string.Empty;
            info.SuitableEducation = this.propertyInfoModel.SuitableEducation ?? string.Empty;
            info.SuitableSchoolType = this.propertyInfoModel.SuitableSchoolType ?? string.Empty;
            
            return true;
        }

        /// <summary>
        /// 保存默认值
        /// </summary>
        /// <param name="info"></param>
        protected override void SaveDefaultValue(QuestionInfo info)
        {
            //调父类
            base.SaveDefaultValue(info);

            // The difficulty, area, education and school type are stored as defaults; keyword,
            // suitable course and knowledge point are not.
            this.questionService.SaveDefaultDifficultyLevel(info.DifficultyLevel);
            this.questionService.SaveDefaultSuitableArea(info.SuitableArea);
            this.questionService.SaveDefaultSuitableEducation(info.SuitableEducation);
            this.questionService.SaveDefaultSuitableSchoolType(info.SuitableSchoolType);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        protected override bool SaveQuestion(QuestionInfo info)
        {
            // Adding a new question uses the base behaviour unchanged.
            return base.SaveQuestion(info);
        }

        /// <summary>
        /// 保存编辑
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        protected override bool SaveEdit(QuestionInfo info)
        {
            // Edits are saved only through UpdateQuestion, whose result is returned; the base
            // SaveEdit is not called.
            return this.questionService.UpdateQuestion(info);
        }

        #endregion
    }
}
