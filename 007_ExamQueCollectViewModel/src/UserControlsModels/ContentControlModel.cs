/*
 * Holds the sub-models for each part of a question being edited and exposes them as bindable
 * properties. The parts are chapter with type and difficulty selection, stem with attachments,
 * answer, analysis, and child questions. UpdateQuestionData pushes a QuestionInfo into every part,
 * and ChangeQuestionType and ChangeChapter forward later user choices to the parts that depend on
 * them. GetContentInfo goes the other way: it reads each part back, validates in a fixed order and
 * writes into the given QuestionInfo only when every check passes. Initialize must have created
 * the sub-models first, because these methods use the fields directly.
 */
using System.Collections.Generic;
using System.Linq;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.ViewModel.CommonModels;

namespace ExamQueCollect.ViewModel.UserControlsModels
{
    /// <summary>
    /// 试题内容（章节、题干、附件、答案、解析、子题）的视图模型，由试题编辑视图模型使用
    /// </summary>
    public class ContentControlModel : CommonModelBase
    {
        private ChapterControlModel chapterModel;
        private TitleControlModel titleModel;
        private AnswerControlModel answerModel;
        private AnalysisControlModel analysisModel;
        private ChildListControlModel childListModel;
        private QuestionType questionType;

        public ChapterControlModel ChapterModel
        {
            get { return chapterModel; }
            set { Set(() => ChapterModel, ref chapterModel, value); }
        }

        public TitleControlModel TitleModel
        {
            get { return titleModel; }
            set { Set(() => TitleModel, ref titleModel, value); }
        }

        public AnswerControlModel AnswerModel
        {
            get { return answerModel; }
            set { Set(() => AnswerModel, ref answerModel, value); }
        }

        public AnalysisControlModel AnalysisModel
        {
            get { return analysisModel; }
            set { Set(() => AnalysisModel, ref analysisModel, value); }
        }

        public ChildListControlModel ChildListModel
        {
            get { return childListModel; }
            set { Set(() => ChildListModel, ref childListModel, value); }
        }

        /// <summary>
        /// 当前题型（视图按题型切换布局）
        /// </summary>
        public QuestionType QuestionType
        {
            get { return questionType; }
            set { Set(() => QuestionType, ref questionType, value); }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The fields are assigned directly rather than through the property setters, so no
            // change notifications are raised while the model is being built.
            chapterModel = new ChapterControlModel();
            titleModel = new TitleControlModel();
            answerModel = new AnswerControlModel();
            analysisModel = new AnalysisControlModel();
            childListModel = new ChildListControlModel();
        }

        /// <summary>
        /// 把试题装入各部分
        /// </summary>
        public void UpdateQuestionData(QuestionInfo questionInfo, TreeNodeInfo nodeInfo, bool isBatch, bool isEdit, bool isChild)
        {
            // Set through the property so the bound view receives the change notification. Only
            // the chapter part receives isBatch.
            QuestionType = questionInfo.QuestionType;
            chapterModel.UpdateChapter(questionInfo, nodeInfo, isChild, isEdit, isBatch);
            titleModel.UpdateTitle(questionInfo, isChild);
            answerModel.UpdateAnswer(questionInfo, isEdit, isChild);
            analysisModel.UpdateAnalysis(questionInfo.Id, questionInfo.Analysis);
            childListModel.UpdateChild(questionInfo.Id, questionInfo.ChildQuestionInfos);
        }

        public void ChangeQuestionType(QuestionType type)
        {
            // Only the title and answer parts react to a type change. Chapter, analysis and child
            // list keep their state.
            QuestionType = type;
            titleModel.UpdateQuestionType(type);
            answerModel.ChangeQuestionType(type);
        }

        public void ChangeChapter(TreeNodeInfo nodeInfo)
        {
            chapterModel.ChangeChapter(nodeInfo);
        }

        /// <summary>
        /// 从各部分取回试题内容并验证，失败时message为提示信息
        /// </summary>
        public bool GetContentInfo(QuestionInfo info, ref string message)
        {
            // The node must be a Course or Chapter. A missing node, or any other node type, fails
            // with the chapter message before the type is checked.
            var nodeInfo = chapterModel.TreeNodeInfo;
            if (nodeInfo == null || (nodeInfo.NodeItemType != NodeItemType.Course && nodeInfo.NodeItemType != NodeItemType.Chapter))
            {
                message = "请选择试题所属的章节!";
                return false;
            }
            var typeModel = chapterModel.SelectQuestionTypeModel;
            if (typeModel == null)
            {
                message = "请选择题型!";
                return false;
            }
            // The type comes from the chapter part's selection, not from the QuestionType
            // property, and this is the type written into info.
            var type = typeModel.QuestionType;

            string title = null;
            if (!titleModel.GetQuestionText(ref title))
            {
                message = "请输入题干!";
                return false;
            }

            // The answer and option count start as an empty string and info.OptionNumber, and the
            // answer state comes from info. Types that do not set them keep these values: for
            // example, a Hybrid question saves an empty answer and keeps its OptionNumber.
            string answer = string.Empty;
            int optionNumber = info.OptionNumber;
            var answerState = info.AnswerState;
            switch (type)
            {
                case QuestionType.Single:
                    if (!answerModel.SingleAnswerModel.GetAnswer(ref optionNumber, ref answer))
                    {
                        message = "请选择答案!";
                        return false;
                    }
                    break;
                case QuestionType.Multi:
                    if (!answerModel.MultiAnswerModel.GetAnswer(ref optionNumber, ref answer))
                    {
                        message = "请选择答案!";
                        return false;
                    }
                    break;
                case QuestionType.TrueOrFalse:
                    answer = answerModel.TrueOrFalseAnswerModel.GetAnswer();
                    if (string.IsNullOrEmpty(answer))
                    {
                        message = "请选择答案!";
                        return false;
                    }
                    break;
                case QuestionType.FillBlank:
                    if (!answerModel.FillBlankAnswerModel.GetQuestionText(ref answer))
                    {
                        message = "请输入答案!";
                        return false;
                    }
                    break;
                // Short answer is the only type whose answer is not checked for content. Its
                // answer state is also read from the answer part instead of from info.
                case QuestionType.ShortAnswer:
                    answerModel.ShortAnswerModel.GetQuestionText(ref answer);
                    answerState = answerModel.ShortAnswerModel.GetAnswerState();
                    break;
                case QuestionType.Hybrid:
                    // A hybrid question must have at least one child, and its own answer stays
                    // empty.
                    if (childListModel.ChildCount == 0)
                    {
                        message = "请添加子题!";
                        return false;
                    }
                    break;
            }

            string analysis = string.Empty;
            // The analysis is optional. The return value is not checked, so an empty string
            // remains when nothing was entered.
            analysisModel.GetQuestionText(ref analysis);

            // Every failure path has returned above this point, so a rejected form leaves info
            // unchanged. From here on, info is overwritten.
            info.ItemType = nodeInfo.NodeItemType;
            info.ItemTypeId = nodeInfo.NodeItemTypeId;
            info.QuestionType = type;
            info.Title = title;
            info.Answer = answer;
            info.OptionNumber = optionNumber;
            info.AnswerState = answerState;
            info.Analysis = analysis;
            // When no difficulty is selected, info keeps its previous DifficultyLevel.
            if (chapterModel.SelectDifficultyLevelModel != null)
            {
                info.DifficultyLevel = chapterModel.SelectDifficultyLevelModel.DifficultyLevel;
            }
            info.AttachInfos = titleModel.AttachModel.AttachInfoItems.Select(m => m.AttachInfo).ToList();
            var children = new List<ChildQuestion>();
            if (type == QuestionType.Hybrid)
            {
                // Children are numbered in list order starting at 1; for example, three children
                // get 1, 2 and 3. Each one is given the parent's Id.
                int sequence = 1;
                foreach (var model in childListModel.ChildQuestionItems)
                {
                    var child = model.QuestionInfo;
                    child.ParentId = info.Id;
                    child.Sequence = sequence++;
                    children.Add(child);
                }
            }
            // For every non-hybrid type, the children are replaced by an empty list, which drops
            // any children entered before the type was changed.
            info.ChildQuestionInfos = children;
            return true;
        }
    }
}
