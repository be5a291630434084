/*
 * Wraps one QuestionInfo entity so WPF can bind to it: most properties read straight through to
 * the entity, some strip its HTML, and the few setters write back and raise change notifications.
 * Because the getters read the entity directly, code that changes the entity elsewhere must call
 * the matching Update* method so bound views re-read the values. Child questions and attachments
 * are built lazily into cached observable collections. UpdateChiledQuestionItems drops the child
 * cache so it is rebuilt, while UpdateAttachInfo reconciles the attachment cache in place. The
 * commands send the model, or the checked flag, through the MVVM Light Messenger under a token,
 * except the analysis toggle, which only changes local state.
 */
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ExamQueCollect.Extension.Extensions;
using ExamQueCollect.Common.Common;
using System;
using System.Linq;
using System.Collections.Generic;

namespace ExamQueCollect.ViewModel.CommonModels
{
    public class QuestionInfoModel : CommonModelBase
    {
        /// <summary>
        /// The wrapped entity is shared, not copied; every read-through property reflects its
        /// current state.
        /// </summary>
        private QuestionInfo questionInfo;
        private bool isChecked;
        private ViewControlType viewControlType = ViewControlType.Question;
        private bool isShowAnalys = false;
        /// <summary>
        /// Button caption for the analysis toggle; it starts as the "show" text because
        /// IsShowAnalys starts false.
        /// </summary>
        private string analyContent = "显示解析";
        private int index;
        private bool _isPreview = false;

        public QuestionInfoModel(QuestionInfo questionInfo)
        {
            this.questionInfo = questionInfo;
        }


        public QuestionInfoModel(QuestionInfo questionInfo, ViewControlType viewControlType)
        {
            this.questionInfo = questionInfo;
            this.viewControlType = viewControlType;
        }

 
        public QuestionInfoModel Self
        {
            get { return this; }
        }

        /// <summary>
        /// 强制刷新自身
        /// </summary>
        public void UpdateSelf()
        {
            // Only the QuestionInfo notification is raised, so bindings on the derived properties
            // such as Title or Answer are not refreshed by this call.
            RaisePropertyChanged("QuestionInfo");
        }

        /// <summary>
        /// 试题类
        /// </summary>
        public QuestionInfo QuestionInfo
        {
            get { return questionInfo; }
            set { questionInfo = value;}
        }

        /// <summary>
        /// 试题ID
        /// 唯一标识
        /// </summary>
        public string QuestionId
        {
            get{ return questionInfo.Id; }
        }

        /// <summary>
        /// 是否选中
        /// 批量操作时才会选中
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set { Set("IsChecked", ref isChecked, value); }
        }

        /// <summary>
        /// 试题是否完成
        /// 从数据库查询时初始化
        /// 各种动作后会更改
        /// 用于试题属性栏数据完整性检查
        /// </summary>
        public bool IsComplete
        {
            get { return questionInfo.IsComplete; }
        }

        /// 强制刷新题干是否完成
        /// 试题属性发生改变后
        /// 此功能在QuestionFactory中调用
        public void UpdateIsComplete()
        {
            RaisePropertyChanged("IsComplete");
        }

        /// <summary>
        /// 是否批量录入
        /// </summary>
        public bool IsBatch
        {
            get { return questionInfo.IsBatch; }
        }

        /// <summary>
        /// 展示类型
        /// 默认为题干信息
        /// </summary>
        public ViewControlType ViewControlType
        {
            get { return viewControlType; }
        }

        /// <summary>
        /// 序号
        /// </summary>
        public int Index
        {
            get { return index; }
            set { Set("Index", ref index, value); }
        }

        /// <summary>
        /// 试题类型
        /// 文本、选择半选、填空、判断、大题
        /// </summary>
        public QuestionType QuestionType
        {
            get { return questionInfo.QuestionType; }
            set 
            {
                // Returning early on an equal value avoids a redundant notification; otherwise the
                // entity is written and both QuestionType and IsInputAnswerQuestionType are raised
                // through UpdateQuestionType.
                if (questionInfo.QuestionType == value) return;
                questionInfo.QuestionType = value;
                UpdateQuestionType();
            }
        }

        /// <summary>
        /// 题干
        /// 去除html格式后的文本
        /// </summary>
        public string Title
        {
            get 
            {
                // HtmlHelper.NoHTML runs on every read, so the plain text always follows the
                // entity's current HTML title.
                return HtmlHelper.NoHTML(questionInfo.Title);
            }
        }


        /// <summary>
        /// 题干
        /// 目前是html格式
        /// </summary>
        public string TitleHtml
        {
            get
            {
                return questionInfo.Title;
            }
        }

        /// 当属性值发生改变后通知它所影响的属性
        /// 此wirte功能在QuestionFactory中调用
        public void UpdateQuestionType()
        {
            RaisePropertyChanged("QuestionType");
            RaisePropertyChanged("IsInputAnswerQuestionType");
        }

        /// 当属性值发生改变后通知它所影响的属性
        /// 此wirte功能在QuestionFactory中调用
        public void UpdateTitle()
        {
            // Title and TitleHtml have no setters and both derive from questionInfo.Title, so both
            // are raised together after the entity's title changes.
            RaisePropertyChanged("Title");
            RaisePropertyChanged("TitleHtml");
        }

        /// <summary>
        /// 难度系数
        /// </summary>
        public DifficultyLevel DifficultyLevel
        {
            get { return questionInfo.DifficultyLevel; }
            set
            {
                if (questionInfo.DifficultyLevel == value) return;
                questionInfo.DifficultyLevel = value;
                UpdateDifficultyLevel();
            }
        }

        /// 当属性值发生改变后通知它所影响的属性
        /// 此wirte功能在QuestionFactory中调用
        public void UpdateDifficultyLevel()
        {
            RaisePropertyChanged("DifficultyLevel");
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime
        {
            // The stored string is parsed with DateTime.Parse on each read and shown as date only,
            // e.g. a stored "2020-03-05 14:30:00" displays as "2020-03-05"; a string
            // DateTime.Parse cannot read makes the getter throw FormatException, and the setter
            // compares and stores the raw string.
            get { return DateTime.Parse(questionInfo.CreateTime).ToString("yyyy-MM-dd"); }
            set
            {
                if (questionInfo.CreateTime == value) return;
                questionInfo.CreateTime = value;
                RaisePropertyChanged("CreateTime");
            }
        }

        /// <summary>
        /// 试题状态
        /// 无课表、未关联、未上传、已上传
        /// </summary>
        public QuestionUploadStatus QuestionStatus
        {
            get { return questionInfo.QuestionStatus; }
            set 
            {
                if (questionInfo.QuestionStatus == value) return;
                questionInfo.QuestionStatus = value;
                UpdateQuestionStatus();
            }
        }

        /// 当属性值发生改变后通知它所影响的属性
        /// 此wirte功能在QuestionFactory中调用
        public void UpdateQuestionStatus()
        {
            // The display text is raised as well because QuestionStatusDiplay is computed from the
            // same status field.
            RaisePropertyChanged("QuestionStatusDiplay");
            RaisePropertyChanged("QuestionStatus");
        }

        /// <summary>
        /// 试题状态显示
        /// </summary>
        public string QuestionStatusDiplay
        {
            get { return questionInfo.QuestionStatus.GetTypeName(); }
        }

        /// <summary>
        /// 试题类型显示
        /// </summary>
        public string QuestionTypeName
        {
            get { return questionInfo.QuestionType.GetTypeName(); }
        }

        /// 是否为第一个
        /// 用于试题属性栏
        /// 数据填充完整性判断
        private bool isFirst;
        public bool IsFirst
        {
            get { return isFirst; }
            set { Set("IsFirst",ref isFirst,value); }
        }

        /// 是否为最后一个
        /// 用于试题属性栏
        /// 数据填充完整性判断
        private bool isLast;
        public bool IsLast
        {
            get { return isLast; }
            set { Set("IsLast", ref isLast, value); }
        }

        /// <summary>
        /// 是否子题
        /// </summary>
        public bool IsChild
        {
            // True only when ChildType is Child; any other ChildType value counts as a top-level
            // question.
            get { return questionInfo.ChildType == ChildType.Child; }
        }

        /// <summary>
        /// 是否显示解析
        /// </summary>
        public bool IsShowAnalys
        {
            get { return isShowAnalys; }
            set { Set("IsShowAnalys", ref isShowAnalys, value); }
        }


        /// <summary>
        /// 解析显示内容
        /// </summary>
        public string AnalyContent
        {
            get { return analyContent; }
            set { Set("AnalyContent",ref analyContent,value); }
        }

        /// <summary>
        /// 子题排序
        /// </summary>
        public int Sequence
        {
            get { return questionInfo.Sequence; }
        }

        /// <summary>
        /// 试题解析
        /// </summary>
        public string Analysis
        {
            get { return HtmlHelper.NoHTML(questionInfo.Analysis); }
        }

        /// <summary>
        /// 试题答案
        /// </summary>
        public string Answer
        {
            get { return HtmlHelper.NoHTML(questionInfo.Answer); }
        }

        /// <summary>
        /// 选项个数
        /// </summary>
        public int OptionNumber
        {
            get { return questionInfo.OptionNumber; }
        }

        /// 当试题答案改变时刷新它所影响的属性
        /// 此方法在AnswerFactory中调用
        /// updatemodel时调用
        public void UpdateAnswer()
        {
            // All three are raised together because each reads a field of the entity that the
            // answer editing may have changed.
            RaisePropertyChanged("Answer");
            RaisePropertyChanged("OptionNumber");
            RaisePropertyChanged("Analysis");
        }

        /// <summary>
        /// 是否为输入答案的题型
        /// 判断题、填空题
        /// </summary>
        public bool IsInputAnswerQuestionType
        {
            get 
            {
                // True for Fill and Judge, the two types whose answer is typed in;
                // UpdateQuestionType raises this whenever the type changes.
                return questionInfo.QuestionType == QuestionType.Fill || QuestionType == QuestionType.Judge;
            }
        }

        /// <summary>
        /// 子题信息
        /// </summary>
        private ObservableCollection<QuestionInfoModel> childQuestionItems;

        public ObservableCollection<QuestionInfoModel> ChildQuestionItems
        {
            get { return GetChildQuestionItems(); }
            set { Set("ChildQuestionItems", ref childQuestionItems, value); }
        }

        /// <summary>
        /// Builds the collection on first read and caches it. Only a Hybrid question with a
        /// non-null child list gets items, each child wrapped in a new model with the default
        /// Question view type; any other case caches an empty collection, which stays until
        /// UpdateChiledQuestionItems clears it, even if the type later becomes Hybrid.
        /// </summary>
        private ObservableCollection<QuestionInfoModel> GetChildQuestionItems()
        {
            if (childQuestionItems == null)
            {
                ObservableCollection<QuestionInfoModel> items = new ObservableCollection<QuestionInfoModel>();
                if (QuestionType == QuestionType.Hybrid && questionInfo.ChildQuestionInfos != null)
                {
                    foreach (ChildQuestion cinfo in questionInfo.ChildQuestionInfos)
                    {
                        items.Add(new QuestionInfoModel((cinfo as QuestionInfo)));
                    }
                }

                childQuestionItems = items;
            }
            return childQuestionItems;
        }

        /// 当子题改变时刷新子题信息
        /// 下次访问时重新生成
        public void UpdateChiledQuestionItems()
        {
            // Clearing the cache and raising the change makes bindings read the getter again,
            // which rebuilds the children from the entity's current child list.
            childQuestionItems = null;
            RaisePropertyChanged("ChildQuestionItems");
        }


        /// <summary>
        /// 预览中使用
        /// </summary>
        public bool IsPreview
        {
            get { return _isPreview; }
            set { Set("IsPreview", ref _isPreview, value); }
        }

        #region  Command

        /// <summary>
        /// 试题列表项选中命令
        /// </summary>
        public ICommand QuestionItemCheckedCommand { get; set; }

        /// <summary>
        /// 试题列表项上传命令
        /// </summary>
        public ICommand QuestionItemUploadCommand { get; set; }

        /// <summary>
        /// 试题列表项删除命令
        /// </summary>
        public ICommand QuestionItemDeleteCommand { get; set; }

        /// <summary>
        /// 试题列表项修改命令
        /// </summary>
        public ICommand QuestionItemUpdateCommand { get; set; }

        /// <summary>
        /// 试题列表项显示解析或者收起解析命令
        /// </summary>
        public ICommand QuestionItemShowAnalysCommand { get; set; }

        /// <summary>
        /// 试题列表项预览命令
        /// </summary>
        public ICommand QuestionItemPreviewCommand { get; set; }

        /// <summary>
        /// The six commands are assigned only here, so they stay null until this override runs; the
        /// base registration is called first.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            QuestionItemCheckedCommand = new RelayCommand<bool>(QuestionItemChecked);
            QuestionItemShowAnalysCommand = new RelayCommand(ItemShowAnalys);
            QuestionItemUploadCommand = new RelayCommand(ItemUpload);
            QuestionItemUpdateCommand = new RelayCommand(ItemUpdate);
            QuestionItemDeleteCommand = new RelayCommand(ItemDelete);
            QuestionItemPreviewCommand = new RelayCommand(ItemPreview);
        }

        private void ItemPreview()
        {
            // Receivers registered for the ItemPreview token get this model instance as the
            // message.
            Messenger.Default.Send(this, MessageTokenEnum.ItemPreview);
        }

        private void QuestionItemChecked(bool obj)
        {
            // Unlike the other commands, only the new checked flag is sent, not the model.
            Messenger.Default.Send<bool>(obj, MessageTokenEnum.QuestionItemChecked);
        }

        /// <summary>
        /// 列表项显示或者隐藏解析
        /// </summary>
        private void ItemShowAnalys()
        {
            // The caption is picked from the old state before the flag flips: from hidden, the
            // caption becomes the "hide" text and IsShowAnalys becomes true, and the next call
            // reverses both.
            AnalyContent = isShowAnalys ? "显示解析" : "隐藏解析";
            IsShowAnalys = !isShowAnalys;
        }

        /// <summary>
        /// 列表项删除命令
        /// </summary>
        public void ItemDelete()
        {
            Messenger.Default.Send(this, MessageTokenEnum.QuestionItemDelete);
        }

        /// <summary>
        /// 列表项修改命令
        /// </summary>
        public void ItemUpdate()
        {
            Messenger.Default.Send(this, MessageTokenEnum.QuestionItemUpdate);
        }

        /// <summary>
        /// 列表项上传命令
        /// </summary>
        public void ItemUpload()
        {
            Messenger.Default.Send(this, MessageTokenEnum.QuestionItemUplaod);
        }
        #endregion  Command

        #region 附件

        /// <summary>
        /// 附件数量
        /// </summary>
        public int AttachCount
        {
            // Counts only the cached collection, so it reports 0 until AttachInfoItems has been
            // read at least once, whatever the entity holds.
            get { return attachInfoItems == null ? 0 : attachInfoItems.Count; }
        }

        private ObservableCollection<AttachInfoModel> attachInfoItems =null;

        public ObservableCollection<AttachInfoModel> AttachInfoItems
        {
            get { return GetAttachInfoItems(); }
            set { Set("AttachInfoItems", ref attachInfoItems, value); }
        }

        /// <summary>
        /// Lazily wraps each AttachInfo of the entity in an AttachInfoModel and caches the result;
        /// a null or empty attachment list caches an empty collection.
        /// </summary>
        private ObservableCollection<AttachInfoModel> GetAttachInfoItems()
        {
            if (attachInfoItems == null)
            {
                ObservableCollection<AttachInfoModel> items = new ObservableCollection<AttachInfoModel>();
                if (questionInfo.AttachInfos != null && questionInfo.AttachInfos.Any())
                {
                    AttachInfoModel model;
                    foreach (AttachInfo info in questionInfo.AttachInfos)
                    {
                        model = new AttachInfoModel(info);
                        items.Add(model);
                    }
                }
                attachInfoItems = items;
            }
            return attachInfoItems;
        }

        /// <summary>
        /// 附件数量发生变化后刷新
        /// </summary>
        public void UpdateAttachInfo()
        {
            // Reading through the property builds the cache if needed, so attachInfoItems is
            // non-null for the direct field use below; the ToList snapshot lets removals run
            // without changing the sequence being filtered.
            List<AttachInfoModel> oldItems = AttachInfoItems.ToList();
            if (questionInfo.AttachInfos != null && questionInfo.AttachInfos.Any())
            {
                List<AttachInfo> lst = questionInfo.AttachInfos.ToList();
                // Matching is by FileId. Models whose file is gone are removed first, so the
                // positional pass below only has to move, insert or append, then trim the rest.
                List<AttachInfoModel> deleteItems = oldItems.Where(m => !lst.Exists(n => n.FileId == m.FileId)).ToList();
                deleteItems.ForEach(m => attachInfoItems.Remove(m));
                int i = 0;
                for (; i < lst.Count; i++)
                {
                    // Past the end of the current models, the new entry is simply appended.
                    if (attachInfoItems.Count <= i)
                    {
                        attachInfoItems.Add(new AttachInfoModel(lst[i]));
                        continue;
                    }
                    
                    // On a mismatch a later model for the same file is moved up to i; otherwise a
                    // new model is inserted at i, pushing the existing one down to be compared at
                    // i+1. Existing models are reused, so their state is not lost. For example,
                    // old [A,C] and new [A,B,C] keep A, insert B at 1 and leave C at 2.
                    if (attachInfoItems[i].FileId != lst[i].FileId)
                    {
                        // The search starts at i, so models already placed at earlier positions
                        // are never pulled forward again.
                        AttachInfoModel existing = attachInfoItems.Skip(i).FirstOrDefault(m => m.FileId == lst[i].FileId);
                        if (existing != null)
                            attachInfoItems.Move(attachInfoItems.IndexOf(existing), i);
                        else
                            attachInfoItems.Insert(i,new AttachInfoModel(lst[i]));
                    }
                }
                // After the pass, positions 0 to lst.Count-1 follow the new order, so any models
                // left beyond that are dropped from the end.
                while (attachInfoItems.Count > lst.Count)
                {
                    attachInfoItems.RemoveAt(attachInfoItems.Count - 1);
                }
            }
            else
            {
                // Clearing rather than replacing keeps the same collection instance that views are
                // bound to.
                attachInfoItems.Clear();
            }
            // Only the count is raised; the bound collection is the same instance and reports its
            // own adds, moves and removals.
            RaisePropertyChanged("AttachCount");
        }

        #endregion

        /// <summary>
        /// 克隆类
        /// </summary>
        /// <returns></returns>
        public QuestionInfoModel Clone()
        {
            // MemberwiseClone is shallow: the copy shares the same QuestionInfo entity, cached
            // collections and command objects with the original.
            return (QuestionInfoModel)MemberwiseClone();
        }

    }
}
