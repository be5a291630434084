/*
 * Keeps the editable list of child questions under one parent question. UpdateChild(string, ...)
 * sets the parent id and rebuilds the list, and the commands add, edit, move or delete entries.
 * Adding and editing happen elsewhere: a request tagged with the parent id goes out over the
 * messenger, and the reply comes back through AddChildQuestionCompleted, which ignores replies for
 * other parents. ChildCount and each item's IsFirst/IsLast flags are recomputed after every add,
 * delete or reload, and the flags alone after every move.
 */
using ExamQueCollect.IService;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.Common;
using ExamQueCollect.ViewModel.CommonModels;
using ExamQueCollect.ViewModel.CommonModels.Extension;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ExamQueCollect.ViewModel.UserControlsModels
{
	public class ChildListControlModel : CommonModelBase
	{
		#region 属性

		#region 私有成员

		/// <summary>
		/// Parent question id; it tags outgoing add and edit requests and filters incoming
		/// completions.
		/// </summary>
		private string questionId;

		private IQuestionService questionService;
		private ObservableCollection<QuestionInfoModel> childQuestionItems;
		private int childCount;

		private int i = 0;

		#endregion

		public int ChildCount
		{
			get
			{
				return childCount;
			}
			set
			{
				Set("ChildCount", ref childCount, value, false);
			}
		}

		public ObservableCollection<QuestionInfoModel> ChildQuestionItems
		{
			get
			{
				return childQuestionItems;
			}
			set
			{
				Set("ChildQuestionItems", ref childQuestionItems, value, false);
			}
		}

		#region 命令

		public ICommand AddChildQuestionCommand { get; set; }//新增子题命令
		public ICommand TopChildCommand { get; set; }//上移命令
		public ICommand BottonChildCommand { get; set; }//下移命令
		public ICommand EditChildCommand { get; set; }//编辑命令
		public ICommand DeleteChildCommand { get; set; }//删除命令

		#endregion

		#endregion

		#region 重写方法
		protected override void Initialize()
		{
			base.Initialize();

			questionService = SimpleIoc.Default.GetInstance<IQuestionService>();

			childQuestionItems = new ObservableCollection<QuestionInfoModel>();
		}

		protected override void RegisterEvent()
		{
			base.RegisterEvent();

			AddChildQuestionCommand = new RelayCommand(AddChildQuestion);
			TopChildCommand = new RelayCommand<QuestionInfoModel>(TopChild);
			BottonChildCommand = new RelayCommand<QuestionInfoModel>(BottonChild);
			EditChildCommand = new RelayCommand<QuestionInfoModel>(EditChild);
			DeleteChildCommand = new RelayCommand<QuestionInfoModel>(DeleteChild);

		}

		protected override void RegisterMessenger()
		{
			base.RegisterMessenger();

			// The token limits this handler to completion messages, but every instance still
			// receives them, which is why the handler also compares ParentId.
			Messenger.Default.Register<AddChildQuestionParam>(this, MessageTokenEnum.AddChildQuestionCompleted, AddChildQuestionCompleted);
		}
		#endregion

		#region private

		private void DeleteChild(QuestionInfoModel model)
		{
			// Remove returns false for an item not in the list; the count and flags are recomputed
			// either way.
			childQuestionItems.Remove(model);
			SetChildCount();
			UpdateIndex();
		}

		private void EditChild(QuestionInfoModel model)
		{
			if (model == null)
			{
				System.Diagnostics.Debug.WriteLine("编辑子题错误，Model为null");
				return;
			}
			AddChildQuestion(model.QuestionInfo);
		}

		private void BottonChild(QuestionInfoModel model)
		{
			if (model == null)
			{
				System.Diagnostics.Debug.WriteLine("下移子题错误，Model为null");
				return;
			}
			// Moves the item one place down, then refreshes the end flags. For example, moving the
			// first of three items to index 1 leaves a different item at index 0, and UpdateIndex
			// now flags that one as first.
			var index = childQuestionItems.IndexOf(model);
			childQuestionItems.Move(index, index + 1);
			UpdateIndex();
		}

		private void TopChild(QuestionInfoModel model)
		{
			if (model == null)
			{
				System.Diagnostics.Debug.WriteLine("上移子题错误，Model为null");
				return;
			}
			var index = childQuestionItems.IndexOf(model);
			childQuestionItems.Move(index, index - 1);
			UpdateIndex();
		}

		private void AddChildQuestion()
		{
			AddChildQuestion(null);
		}

		private void AddChildQuestion(QuestionInfo info)
		{
			var param = new AddChildQuestionParam();
			// A non-null info marks the request as an edit of that child; the parameterless
			// overload passes null to request a new child.
			param.IsEdit = info!=null;
			param.QuestionInfo = info;
			param.ParentId = questionId;
			Messenger.Default.Send(param, MessageTokenEnum.AddChildQuestion);
		}

		private void AddChildQuestionCompleted(AddChildQuestionParam param)
		{
			if (param==null)return;
			if (param.ParentId!=questionId)return;
			// The bound collection is changed on the UI thread through the dispatcher, whatever
			// thread delivered the reply.
			DispatcherHelper.RunAsync(() =>
			{
				if (param.IsEdit)
				{
					UpdateChild(param.QuestionInfo);
				}
				else
				{
					AddChild(param.QuestionInfo);
				}
			});
		}

		#endregion

		#region public

		public void AddChild(QuestionInfo info)
		{
			// Stamps the current parent id on the incoming question before wrapping it for the
			// child list view.
			info.ParentId = questionId;
			var infoModel = info.CreateQuestionInfoModel(ViewControlType.ChildList);
			childQuestionItems.Add(infoModel);
			SetChildCount();
			UpdateIndex();
		}

		public void UpdateChild(QuestionInfo info)
		{
			info.ParentId = questionId;
			// Matched by question id; an unknown id is ignored, although ParentId has already been
			// set on the info.
			var infoModel = childQuestionItems.FirstOrDefault(m => m.QuestionId == info.Id);
			if (infoModel==null)return;
			infoModel.QuestionInfo = info;
			infoModel.UpdateTitle();
		}

		public void UpdateChild(string questionId, IEnumerable<ChildQuestion> childQuestions)
		{
			// Replaces the parent and rebuilds the list; a null child collection leaves the list
			// empty with a count of 0.
			this.questionId = questionId;
			childQuestionItems.Clear();
			if (childQuestions!=null)
			{
				foreach (var info in childQuestions)
				{
					var infoModel = (info as QuestionInfo).CreateQuestionInfoModel(ViewControlType.ChildList);
					childQuestionItems.Add(infoModel);
				}
			}
			SetChildCount();
			UpdateIndex();
		}

		private void SetChildCount()
		{
			ChildCount = childQuestionItems.Count();
		}

		private void UpdateIndex()
		{
			// Each item is compared with the list's first and last entries, so a lone item is both
			// first and last; an empty list skips the loop, so First() is never called on it.
			foreach (var item in childQuestionItems)
			{
				item.IsFirst = item == childQuestionItems.First();
				item.IsLast = item == childQuestionItems.Last();
			}
		}

		#endregion
	}
}
