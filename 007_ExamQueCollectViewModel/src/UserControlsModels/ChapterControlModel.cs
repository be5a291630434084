/*
 * Backs the chapter, question type and difficulty pickers for one question. Initialize fills the
 * type and difficulty lists, and UpdateChapter then loads a question's id, difficulty, chapter
 * node and type into the selections. The stored id is shared by the two commands: one reports a
 * type change through the messenger and the other reports a chapter change through CommonHelper.
 * Both therefore act on whatever question UpdateChapter last loaded.
 */
using ExamQueCollect.ViewModel.Common;
using ExamQueCollect.ViewModel.CommonModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ExamQueCollect.ViewModel.UserControlsModels
{
	using Model.Common;
	using Model.Enum;
	using Model.MessageParam;

	public class ChapterControlModel : CommonModelBase
	{
		#region 属性

		#region 私有成员

		/// <summary>
		/// Id of the current question; only UpdateChapter sets it, so a command fired before then
		/// sends a null id.
		/// </summary>
		private string questionId;
		private bool isChild;
		private bool isEdit;
		private QuestionTypeModel selectQuestionTypeModel;
		private ObservableCollection<QuestionTypeModel> questionTypeItems;
		private TreeNodeInfo treeNodeInfo;
		private DifficultyLevelModel selectDifficultyLevelModel;
		private ObservableCollection<DifficultyLevelModel> difficultyLevelItems;

		#endregion

		/// <summary>
		/// 是否是子节点，如果是子节点则关闭章节设置
		/// </summary>
		public bool IsChild
		{
			get
			{
				return isChild;
			}
			set
			{
				Set("IsChild", ref isChild, value, false);
			}
		}
		/// <summary>
		/// 是否是编辑状态
		/// </summary>
		public bool IsEdit
		{
			get
			{
				return isEdit;
			}
			set
			{
				Set("IsEdit", ref isEdit, value, false);
			}
		}

		/// <summary>
		/// 当前选择题目类型
		/// </summary>
		public QuestionTypeModel SelectQuestionTypeModel
		{
			get
			{
				return selectQuestionTypeModel;
			}
			set
			{
				Set("SelectQuestionTypeModel", ref selectQuestionTypeModel, value, true);
			}
		}
		/// <summary>
		/// 题目类型
		/// </summary>
		public ObservableCollection<QuestionTypeModel> QuestionTypeItems
		{
			get
			{
				return questionTypeItems;
			}
			set
			{
				Set("QuestionTypeItems", ref questionTypeItems, value, false);
			}
		}

		/// <summary>
		/// 章节树形信息
		/// </summary>
		public TreeNodeInfo TreeNodeInfo
		{
			get
			{
				return treeNodeInfo;
			}
			set
			{
				Set("TreeNodeInfo", ref treeNodeInfo, value, false);
			}
		}

		/// <summary>
		/// 当前选中的难度等级信息
		/// </summary>
		public DifficultyLevelModel SelectDifficultyLevelModel
		{
			get
			{
				return selectDifficultyLevelModel;
			}
			set
			{
				Set("SelectDifficultyLevelModel", ref selectDifficultyLevelModel, value, false);
			}
		}
		/// <summary>
		/// 难度等级信息
		/// </summary>
		public ObservableCollection<DifficultyLevelModel> DifficultyLevelItems
		{
			get
			{
				return difficultyLevelItems;
			}
			set
			{
				Set("DifficultyLevelItems", ref difficultyLevelItems, value, false);
			}
		}


		#region 命令

		public ICommand QuestionTypeChangedCommand { get; set; }
		public ICommand ChapterChangeCommand { get; set; }

		#endregion

		#endregion

		#region 重写方法
		protected override void Initialize()
		{
			base.Initialize();

			// After this, this class only clears, refills or removes from these collections, so
			// bound views keep the same instance and see each change through collection
			// notifications.
			questionTypeItems = new ObservableCollection<QuestionTypeModel>();
			difficultyLevelItems = new ObservableCollection<DifficultyLevelModel>();

			LoadQuestionTypeItem();
			LoadDifficultyLeverItem();
		}

		protected override void RegisterEvent()
		{
			base.RegisterEvent();

			QuestionTypeChangedCommand = new RelayCommand(QuestionTypeChanged);
			ChapterChangeCommand = new RelayCommand(ChapterChange);

		} 
		#endregion

		#region private

		#region 初始化数据

		private void LoadQuestionTypeItem()
		{
			questionTypeItems.Clear();

			var items = CommonHelper.GetQuestionTypeModels(false);
			foreach (var item in items)
			{
				questionTypeItems.Add(item);
			}
		}

		private void LoadDifficultyLeverItem()
		{
			difficultyLevelItems.Clear();

			var items = CommonHelper.GetDifficultyLevelModels();
			foreach (var item in items)
			{
				difficultyLevelItems.Add(item);
			}
		}

		#endregion

		#region 事件处理

		private void ChapterChange()
		{
			// Sends the stored id with the current chapter node, which is null when the last node
			// given was missing or a test question.
			CommonHelper.ChangeSingleChapter(questionId, treeNodeInfo);
		}

		private void QuestionTypeChanged()
		{
			// The command reads the field rather than a parameter, so it sees whatever the binding
			// last stored; with no selection nothing is sent.
			var model = selectQuestionTypeModel;
			if (model == null) return;
			var param = new QuestionTypeChangedParam();
			param.QuestionId = questionId;
			param.QuestionType = model.QuestionType;
			System.Diagnostics.Debug.WriteLine(model.QuestionType);
			Messenger.Default.Send(param, MessageTokenEnum.QuestionTypeChanged);
		}

		#endregion

		#region public

		public void UpdateChapter(QuestionInfo questionInfo, TreeNodeInfo nodeInfo, bool isChild, bool isEdit,bool isBatch)
		{
			questionId = questionInfo.Id;
			// Difficulty is matched by value; if no item has the question's level, the selection
			// becomes null.
			SelectDifficultyLevelModel = difficultyLevelItems.FirstOrDefault(m => m.DifficultyLevel == questionInfo.DifficultyLevel);
			SetChapterInfo(nodeInfo);
			IsChild = isChild;
			IsEdit = isEdit;
			// For a child question or a batch edit, the complex choice type is dropped from the
			// list. Nothing here puts it back, so later calls with both flags false still lack it
			// until Initialize refills the list.
			if (isChild || isBatch)
			{
				var child = questionTypeItems.FirstOrDefault(m => m.QuestionType == QuestionType.ComplicatedChoiceQuestion);
				if (child!=null)
				{
					questionTypeItems.Remove(child);
				}
			}
			// Runs after the removal, so a question whose type was just dropped falls back to the
			// first remaining type.
			ChangeQuestionType(questionInfo.QuestionType);
		}

		private void SetChapterInfo(TreeNodeInfo nodeInfo)
		{
			// A missing node or a test-question node clears the chapter; any other node is kept as
			// given.
			if (nodeInfo == null || nodeInfo.NodeItemType == NodeItemType.TestQuestion)
			{
				TreeNodeInfo = null;
			}
			else
			{
				TreeNodeInfo = nodeInfo;
			}
		}

		/// <summary>
		/// Falls back to the first item when the type is absent (for example
		/// ComplicatedChoiceQuestion after its removal); with an empty list the selection becomes
		/// null.
		/// </summary>
		public void ChangeQuestionType(QuestionType type)
		{
			var model = questionTypeItems.FirstOrDefault(m => m.QuestionType == type);
			if (model == null)
			{
				model = questionTypeItems.FirstOrDefault();
			}
			SelectQuestionTypeModel = model;
		}

		/// <summary>
		/// Unlike SetChapterInfo, this applies no filter, so a test-question node or null is stored
		/// as is.
		/// </summary>
		public void ChangeChapter(ExamQueCollect.Model.Common.TreeNodeInfo nodeInfo)
		{
			TreeNodeInfo = nodeInfo;
		}
		#endregion
		#endregion
	}
}
