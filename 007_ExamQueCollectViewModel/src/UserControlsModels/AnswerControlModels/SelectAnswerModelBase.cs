/*
 * Manages the selectable options for a choice question, with the number of visible options set by
 * a chosen option count. A fixed pool of nine option objects is created once, and
 * AnswerSelectItems shows the first N of them, where N comes from the selected entry of
 * AnswerCountItems. Changing the count through the bound command or UpdateAnswer grows or shrinks
 * the visible list by reusing pool objects, so checks on the remaining options survive. Subclasses
 * mark options in SetAnswer, and GetAnswer reads the checked ones back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ExamQueCollect.Common.Common;
using ExamQueCollect.ViewModel.CommonModels;
using ExamQueCollect.ViewModel.CommonModels.Extension;
using GalaSoft.MvvmLight.Command;

namespace ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels {
    /// <summary>
    /// 选择答案模型基类
    /// </summary>
    public class SelectAnswerModelBase : CommonModelBase{
        #region 私有成员
        /// <summary>
        /// Option count used at start-up, by ClearAnswer, and when UpdateAnswer gets a count that
        /// is not in AnswerCountItems.
        /// </summary>
        private int _defaultCount = 4;
        /// <summary>
        /// Pool of nine option objects built once in LoadAnswerItem; the visible collection and
        /// GetAnswer both index into it by position.
        /// </summary>
        protected List<AnswerSelectInfoModel> answerSelectList;
        #endregion

        #region 属性
        /// <summary>
        /// 选中的答案总数
        /// </summary>
        private AnswerCountInfoModel selectAnswerCountInfoModel;
        public AnswerCountInfoModel SelectAnswerCountInfoModel {
            get { return selectAnswerCountInfoModel; }
            set { Set(() => SelectAnswerCountInfoModel, ref selectAnswerCountInfoModel, value); }
        }

        /// <summary>
        /// 答案选项
        /// </summary>
        private ObservableCollection<AnswerSelectInfoModel> answerSelectItems;
        public ObservableCollection<AnswerSelectInfoModel> AnswerSelectItems {
            get { return answerSelectItems; }
            set { Set(() => AnswerSelectItems, ref answerSelectItems, value); }
        }

        /// <summary>
        /// 获取答案总数
        /// </summary>
        private ObservableCollection<AnswerCountInfoModel> answerCountItems;
        public ObservableCollection<AnswerCountInfoModel> AnswerCountItems {
            get { return answerCountItems; }
            set { Set(() => AnswerCountItems, ref answerCountItems, value); }
        }
        #region Command
        private ICommand answerCountChangedCommand;
        public ICommand AnswerCountChangedCommand {
            get { return this.answerCountChangedCommand; }
            set { this.answerCountChangedCommand = value; }
        }
        #endregion
        #endregion 属性

        #region 重载
        /// <summary>
        /// 初始化事件
        /// </summary>
        protected override void Initialize() {
            base.Initialize();

            answerSelectItems = new ObservableCollection<AnswerSelectInfoModel>();
            answerCountItems = new ObservableCollection<AnswerCountInfoModel>();
            // The pool must exist before LoadAnswerCount runs, because that method shows the first
            // options from it.
            answerSelectList = new List<AnswerSelectInfoModel>();
            LoadAnswerItem();
            LoadAnswerCount();
        }

        protected override void RegisterEvent() {
            base.RegisterEvent();

            this.AnswerCountChangedCommand = new RelayCommand(AnswerCountChanged);
        }
        #endregion 重载

        #region 私有成员
        private void AnswerCountChanged() {
            AnswerCountChanged(selectAnswerCountInfoModel);
        }

        /// <summary>
        /// 答案个数发生变化时，设置答案列表的总数
        /// </summary>
        private void AnswerCountChanged(AnswerCountInfoModel model) {
            // A null selection leaves the visible options unchanged.
            if (null == model) return;
            LoadAnswerItem(model.Count);
        }

        /// <summary>
        /// 加载答案选项
        /// </summary>
        private void LoadAnswerItem() {
            for (int i = 0; i < 9; i++) {
                var selecter = CreateAnswerSelectInfoModel(i);
                answerSelectList.Add(selecter);
            }
        }

        protected void LoadAnswerItem(int count) {
            // Iterates over a snapshot so that removing from the observable collection does not
            // disturb the loop index. Going from 6 to 4 unchecks and removes items 4 and 5, and
            // going from 4 to 6 appends pool items 4 and 5.
            var itemList = answerSelectItems.ToList();
            if (answerSelectItems.Count() > count) {
                for (int i = count; i < itemList.Count(); i++) {
                    // Hidden options are unchecked, so they come back unchecked if the count grows
                    // again.
                    itemList[i].IsChecked = false;
                    answerSelectItems.Remove(itemList[i]);
                }
            } else if (answerSelectItems.Count() < count) {
                for (int i = itemList.Count(); i < count; i++) {
                    answerSelectItems.Add(answerSelectList[i]);
                }
            } else { }
        }

        private AnswerSelectInfoModel CreateAnswerSelectInfoModel(int index) {
            return new AnswerSelectInfoModel {
                IsChecked = false,
                Name = AnswerSelectHelper.GetAnswerName(index)
            };
        }

        /// <summary>
        /// 加载可选的全部答案总数
        /// </summary>
        private void LoadAnswerCount() {
            var items = AnswerCountInfoModelExtension.GetModels();
            foreach(var item in items) {
                answerCountItems.Add(item);
            }
            // First throws if no entry has the default count. The field is set directly, so no
            // change notification is raised during start-up.
            this.selectAnswerCountInfoModel = answerCountItems.First(m => m.Count == _defaultCount);
            AnswerCountChanged(selectAnswerCountInfoModel);
        }
        #endregion 私有成员

        #region 公共成员

        /// <summary>
        /// 更新答案
        /// </summary>
        /// <param name="answerCount"></param>
        /// <param name="answer"></param>
        public void UpdateAnswer(int answerCount, string answer) {
            // A count of 7 with no matching entry falls back to the entry for 4.
            var model = answerCountItems.FirstOrDefault(m => m.Count == answerCount);
            if (null == model) { model = answerCountItems.FirstOrDefault(m => m.Count == _defaultCount); }
            // Set through the property so the view's selected count updates, then the visible
            // options are rebuilt before the subclass marks answers.
            SelectAnswerCountInfoModel = model;
            AnswerCountChanged(selectAnswerCountInfoModel);

            SetAnswer(model.Count, answer);
        }

        /// <summary>
        /// Empty in the base; subclasses override it to check options among the first count pool
        /// items.
        /// </summary>
        protected virtual void SetAnswer(int count, string answer) { }

        /// <summary>
        /// 获取答案
        /// </summary>
        /// <param name="answerCount"></param>
        /// <param name="answer"></param>
        /// <returns>true:正确的答案；false:错误或者无答案</returns>
        public bool GetAnswer(ref int answerCount, ref string answer) {
            // On every false return the ref arguments are left unchanged.
            if (null == selectAnswerCountInfoModel) return false;

            int count = selectAnswerCountInfoModel.Count;
            var indexs = new List<int>();
            // Only the first count pool items are read, which matches the visible options.
            for (int i = 0; i < count; i++) {
                if (answerSelectList[i].IsChecked) {
                    indexs.Add(i);
                }
            }
            if (!indexs.Any()) { return false; }

            answerCount = count;
            // With count 4 and options 0 and 2 checked, indexs is [0, 2] and answerCount is 4; the
            // helper turns the indexes into the answer string.
            answer = AnswerSelectHelper.GetMultiAnswerName(indexs);
            return true;
        }

        public void ClearAnswer() {
            // Returns to the default option count and passes an empty answer to the subclass's
            // SetAnswer.
            UpdateAnswer(_defaultCount, string.Empty);
        }
        #endregion 公共成员
    }
}
