/*
 * Holds the state behind a daily plan summary view: a date, the visible task rows, the rows marked
 * deleted and the counts shown beside them. Either SetData overload fills the rows and derives the
 * title, the deadline text and the summary state from the work-log rule that PDCAService returns.
 * A draft entity backs an add form. Saving the draft posts one task through the service and
 * inserts it into the visible rows. Commit serialises every named row, deleted ones included, and
 * posts the whole day, and results and navigation go out through bubbles, hints and a Messenger
 * message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using WelriLix.Common.Common.PDCA;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.MvcModel.Bubble;
using WelriLix.PlainObject.MvcModel.PDCA;
using WelriLix.PlainObject.MvcModel.PDCA.Models;
using WelriLix.Services.PDCA;
using WelriLix.ViewModels.Common;


namespace WelriLix.ViewModels.PDCA
{
    public class SummaryControlViewModel : CommonModelBase
    {
        private string _txtCommitRule;
        private bool isShowAddControl;
        private string _txtTitle;
        private PDCAPlanItemEntity addPDCAModel;
        private ObservableCollection<PDCAPlanItemEntity> _taskDataSource;
        private DateTime _showDate;
        /// <summary>
        /// Set by both SetData overloads from PDCAHelper.GetSummaryState and sent unchanged with
        /// Commit; SetIsAllowAddPdca computes its own value instead of reading this one.
        /// </summary>
        private int _summaryState;
        private int unfinishedProjectCount;
        private int abrogateProjectCount;
        private int accomplishDataCount;

        public ObservableCollection<PDCAPlanItemEntity> TaskDataSource
        {
            get { return _taskDataSource; }
            set
            {
                base.Set("TaskDataSource", ref _taskDataSource, value);
            }
        }

        public string TxtTitle
        {
            get { return _txtTitle; }
            set { Set("TxtTitle", ref _txtTitle, value); }
        }

        public string TxtCommitRule
        {
            get { return _txtCommitRule; }
            set { Set("TxtCommitRule", ref _txtCommitRule, value); }
        }

        public ICommand CommitCommand { get; set; }

        public ICommand RebackCommand { get; set; }

        public ICommand CloseAddNewPdcaProjectView { get; private set; }

        public ICommand AddPDCACommand { get; private set; }

        public ICommand AddNewPdcaProjectCommand { get; private set; }

        /// <summary>
        /// Rows flagged IsDeleted are parked here, out of TaskDataSource, so they neither show nor
        /// count, yet Commit still sends them with Del set.
        /// </summary>
        private List<PDCAPlanItemEntity> lstDeled = new List<PDCAPlanItemEntity>();
        public SummaryControlViewModel()
        {
        }

        /// <summary>
        /// Takes rows the caller has already split into visible and deleted. deldata must not be
        /// null, since List.AddRange throws on null. Unlike the other overload it adds no
        /// add-placeholder row and leaves the three counts as they were.
        /// </summary>
        public void SetData(List<PDCAPlanItemEntity> showlstdata, List<PDCAPlanItemEntity> deldata, string showDate)
        {
            if (showlstdata == null)
            {
                showlstdata = new List<PDCAPlanItemEntity>();
            }
            // Convert.ToDateTime throws FormatException on text it cannot parse, and a null string
            // yields DateTime.MinValue.
            _showDate = Convert.ToDateTime(showDate);

            // After the first call the same collection is cleared and refilled, not replaced, so
            // views bound to it see item changes rather than a new collection.
            if (_taskDataSource == null)
            {
                TaskDataSource = new ObservableCollection<PDCAPlanItemEntity>();
            }

            _taskDataSource.Clear();
            lstDeled.Clear();

            lstDeled.AddRange(deldata);

            showlstdata.ForEach(P => TaskDataSource.Add(P));

            Json_PDCARule rule = PDCAService.Instance.FindWorkLogSet();
            _summaryState = PDCAHelper.GetSummaryState(_showDate,rule.SumaryTime,rule.SumaryTimeEnd);
            
            TxtTitle = _showDate.ToString("MM月dd日");
            string str = string.Empty;
            // The deadline text is the day after the shown date, formatted like TxtTitle, then a
            // space and rule.SumaryTimeEnd.
            str = _showDate.AddDays(1).ToString("MM月dd日") + " " + rule.SumaryTimeEnd;
            TxtCommitRule = str;
        }

        /// <summary>
        /// Splits one mixed list by IsDeleted, then appends a placeholder row whose
        /// SubmitPlanCommand opens the add form, so the placeholder is the last row after this
        /// call.
        /// </summary>
        public void SetData(List<PDCAPlanItemEntity> lstdata, string showDate)
        {
            if (lstdata == null)
            {
                lstdata = new List<PDCAPlanItemEntity>();
            }
            _showDate = Convert.ToDateTime(showDate);

            if (_taskDataSource == null)
            {
                TaskDataSource = new ObservableCollection<PDCAPlanItemEntity>();
            }
            _taskDataSource.Clear();
            lstDeled.Clear();

            foreach (var pdcaPlanItemEntity in lstdata)
            {
                if (pdcaPlanItemEntity.IsDeleted)
                {
                    lstDeled.Add(pdcaPlanItemEntity);
                }
                else
                {
                    _taskDataSource.Add(pdcaPlanItemEntity);
                }
            }

            var addnew = new PDCAPlanItemEntity() { IsShowAddPDCAControl = true };
            addnew.SubmitPlanCommand = new RelayCommand(AddProjectCommand);
            _taskDataSource.Add(addnew);
            // Counts are taken after the placeholder is added; SetProjectCount leaves it out of
            // the unfinished count through IsShowAddPDCAControl.
            SetProjectCount();

            Json_PDCARule rule = PDCAService.Instance.FindWorkLogSet();
            _summaryState = PDCAHelper.GetSummaryState(_showDate, rule.SumaryTime, rule.SumaryTimeEnd);

            TxtTitle = _showDate.ToString("MM月dd日");
            string str = string.Empty;
            str = _showDate.AddDays(1).ToString("MM月dd日") + " " + rule.SumaryTimeEnd;
            TxtCommitRule = str;
        }

        public void SetProjectCount()
        {
            if (_taskDataSource != null && _taskDataSource.Count > 0)
            {
                // Each count looks only at rows not flagged deleted. The completed count uses
                // IsCompleteState. The unfinished count needs CompleteState 1 with IsCompleteState
                // false and skips the add placeholder. The abandoned count needs CompleteState 3.
                AccomplishDataCount = _taskDataSource.Where(M => !M.IsDeleted && M.IsCompleteState).ToList().Count;

                UnfinishedProjectCount =
                    _taskDataSource.Where(
                        M =>
                        !M.IsDeleted && !M.IsCompleteState && M.CompleteState == 1 &&
                        !M.IsShowAddPDCAControl).ToList().Count;

                AbrogateProjectCount = _taskDataSource.Where(M => M.IsDeleted == false && M.CompleteState == 3).ToList().Count;
            }
            else
            {
                // With no rows, or before any SetData call, all counts drop to zero.
                AccomplishDataCount = 0;
                UnfinishedProjectCount = 0;
                AbrogateProjectCount = 0;
            }
        }

        public int SummaryState
        {
            get { return _summaryState; }
        }

        public string TxtPrompt
        {
            get
            {
                // Recomputed on every read. The total excludes the add placeholder, and the
                // unfinished figure is whatever remains after subtracting rows with CompleteState
                // 2 and 3. Example: five named rows plus the placeholder, two with state 2 and one
                // with state 3, give 共5项任务，完成2项，未完成2项，取消1项.
                string result = "";
                if (TaskDataSource != null)
                {
                    result = "共{0}项任务，完成{1}项，未完成{2}项，取消{3}项"; 
                    int totalCount = TaskDataSource.Where(M => M.IsShowAddPDCAControl == false).Count();
                    var Completed = TaskDataSource.Where(c => c.CompleteState == 2);
                    var Giveedup = TaskDataSource.Where(c => c.CompleteState == 3);
                    
                    var uncompelete = totalCount - Completed.Count() - Giveedup.Count();
                    result = string.Format(result, totalCount, Completed.Count(), uncompelete,Giveedup.Count());
                }

                return result;

            }
        }

        public int UnfinishedProjectCount
        {
            get
            {
                return unfinishedProjectCount;
            }
            set
            {
                unfinishedProjectCount = value;
                RaisePropertyChanged(() => UnfinishedProjectCount);
            }
        }

        public int AccomplishDataCount
        {
            get
            {
                return accomplishDataCount;
            }
            set
            {
                accomplishDataCount = value;
                RaisePropertyChanged(() => AccomplishDataCount);
            }
        }

        public bool IsShowAddControl
        {
            get { return isShowAddControl; }
            set
            {
                isShowAddControl = value;
                RaisePropertyChanged(() => IsShowAddControl);
            }
        }

        public PDCAPlanItemEntity AddPDCAProject
        {
            get
            {
                return addPDCAModel;
            }
            set
            {
                addPDCAModel = value;
                RaisePropertyChanged(() => AddPDCAProject);
            }
        }

        public int AbrogateProjectCount
        {
            get { return abrogateProjectCount; }
            set
            {
                abrogateProjectCount = value;
                RaisePropertyChanged(() => AbrogateProjectCount);
            }
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Commands are created here, not in the constructor, so they stay null until this
            // override runs.
            CommitCommand = new RelayCommand(Commit);
            // The command parameter becomes the message text, and a null parameter falls back to
            // the default inside Reback.
            RebackCommand = new RelayCommand<string>(Reback);
            AddPDCACommand = new RelayCommand(AddProjectCommand);
            AddNewPdcaProjectCommand = new RelayCommand(AddNewPDCACommand);
            CloseAddNewPdcaProjectView = new RelayCommand(CloseAddNewPdcaProjectCommand);
        }

        private void CloseAddNewPdcaProjectCommand()
        {
            // Hides the add form and discards the draft, so the next add starts from an empty
            // entity.
            IsShowAddControl= false;
            AddPDCAProject = new PDCAPlanItemEntity();
        }

        private void AddProjectCommand()
        {
            // Numbers the draft one past the count of rows with a task name, and UpdatePDCAProject
            // later inserts it at that position. Example: three named rows and an unnamed
            // placeholder give Index 4, inserted at position 3. AddPDCAProject must already exist,
            // which Initialize sets up.
            AddPDCAProject.Index = TaskDataSource.Where(M => !string.IsNullOrEmpty(M.TaskName)).ToList().Count+1;
            IsShowAddControl = true;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Gives the add form a draft to bind to before any add command runs.
            AddPDCAProject = new PDCAPlanItemEntity();
        }

        public void Commit()
        {
            #region 判断工时填写完整性

            // Blocks the whole commit if any non-cancelled row has recorded hours of zero or less;
            // a row whose ActualConsumptionTime is null passes this check.
            if (_taskDataSource.FirstOrDefault(M => 
                                                  M.ActualConsumptionTime != null &&
                                                M.ActualConsumptionTime <= 0 &&
                                                M.CompleteState!=3) != null)
            {
                BubbleEx.Show("提交失败，非取消状态的任务，工时不能为0", 3, 2000);
                return;
            }

            #endregion


            List<JSTXJObRecordDetailDTO> objList = new List<JSTXJObRecordDetailDTO>();

            List<PDCAPlanItemEntity> list = new List<PDCAPlanItemEntity>();
            // Visible rows and parked deleted rows go out together, so the service receives
            // deletions through Del.
            list.AddRange(_taskDataSource.ToList());
            list.AddRange(lstDeled);

            foreach (PDCAPlanItemEntity planItem in list)
            {
                // Rows without a task name, such as an unnamed add placeholder, are left out.
                if (!string.IsNullOrEmpty(planItem.TaskName))
                {
                    objList.Add(new JSTXJObRecordDetailDTO()
                    {
                        TaskId = planItem.TaskId,
                        IsImportant = planItem.IsImportant,
                        TaskName = planItem.TaskName,
                        IsUrgent = planItem.IsUrgent,
                        XtbgProjectId = planItem.XtbgProjectId,
                        XtgbAssId = planItem.XtgbAssId,
                        ConsumptionTime = planItem.ConsumptionTime,
                        ActualConsumptionTime = planItem.ActualConsumptionTime,
                        Planning = planItem.Planning,
                        TaskType = planItem.TaskType,
                        CompleteState = planItem.CompleteState,
                        RemindTime = planItem.ToolTipTime,
                        Remind = planItem.IsTooltip,
                        Del = planItem.IsDeleted,
                        Modify = planItem.IsModify,
                        Synchro = planItem.Synchro
                    });
                }
            }

            var data = JsonConvert.SerializeObject(objList);
            var responseBase = PDCAService.Instance.CommitSummery(_showDate.ToString("yyyy-MM-dd"), _summaryState, data);
            // Success is first recognised by the exact message text, and it returns to the parent
            // with summaryOk. Otherwise a positive Status only shows a hint and stays on this
            // view, while a null response or a non-positive Status shows an error.
            if (responseBase != null && responseBase.Message == "操作成功")
            {
                Reback("summaryOk");
                return;
            }

            if (responseBase != null && responseBase.Status > 0)
            {
                ShowSuccessHint("提交数据成功。");
            }
            else
            {
                ShowErrorHint("提交失败！");
            }
        }

        private void Reback(string data = "PDCATaskViewControl")
        {
            // Guards the RelayCommand<string> path, where the parameter can be null and the
            // default value does not apply.
            if (data == null)
            {
                data = "PDCATaskViewControl";
            }
            // The string is sent with the ReturnWindowParent token, so only recipients registered
            // for that token receive it.
            Messenger.Default.Send(data, MessengerTokenEnum.ReturnWindowParent);
        }

        private void AddNewPDCACommand()
        {
            // On failure the form stays open with the draft untouched so it can be corrected. On
            // success a fresh draft replaces the one just inserted into TaskDataSource, which
            // keeps further form edits from reaching the saved row.
            var isok = UpdatePDCAProject(AddPDCAProject);
            if (isok)
            {
                IsShowAddControl= false;
                AddPDCAProject = new PDCAPlanItemEntity();
            }
        }

        public bool SetIsAllowAddPdca()
        {
            Json_PDCARule rule = PDCAService.Instance.FindWorkLogSet();
            // Uses the summary date itself, so the year matches the date being summarised.
            var state = PDCAHelper.GetSummaryState(_showDate, rule.SumaryTime, rule.SumaryTimeEnd);

            // Any positive summary state means the date is still open for changes.
            return (state > 0);
        }

        private bool UpdatePDCAProject(PDCAPlanItemEntity obj)
        {

            // A null entity skips everything and still returns true.
            if (obj != null)
            {
                #region PDCA步部分 检测是否重新提交，新增任务，或者退出回填定工作

                // Checks run in this order, and the first failure shows its tip and returns false
                // without calling the service.
                if (!SetIsAllowAddPdca())
                {
                    ShowBubblingTip("已超时不允许修改", BubbleType.Error, 2000);
                    return false;
                }

                if (string.IsNullOrEmpty(obj.TaskName))
                {
                    ShowBubblingTip("请输入任务名称", BubbleType.Error, 2000);
                    return false;
                }

                // Hours must be positive for tasks that are not cancelled.
                if (obj.CompleteState != 3 && (obj.ActualConsumptionTime == null || obj.ActualConsumptionTime <= 0))
                {
                    ShowBubblingTip("保存失败，非取消状态的任务，工时不能为0", BubbleType.Error, 2000);
                    return false;
                }

                #endregion

                //当小于设定时间可以修改计划 1可以 2不可以 
                var checkRule = PDCAHelper.CheckPlanRule(TxtTitle, PDCAService.Instance.FindWorkLogSet().PlanTime, PDCAService.Instance.FindWorkLogSet().PlanTimeEnd);

                //判断任务的计划性质
                string isPlanning = "1";
                // CheckPlanRule receives TxtTitle, the MM月dd日 string, not the date. Only a result
                // of 1 marks the task as planned with "1", and any other value gives "2".
                if (checkRule != 1)
                {
                    isPlanning = "2";
                }
                // A non-empty Id must be numeric, because int.Parse throws otherwise; an empty one
                // is sent as 0.
                var itemEntity = new JSTXJObRecordDetailDTO
                {
                    TaskId = obj.TaskId,
                    IsImportant = obj.IsImportant,
                    TaskName = obj.TaskName,
                    IsUrgent = obj.IsUrgent,
                    XtbgProjectId = obj.XtbgProjectId,
                    XtgbAssId = obj.XtgbAssId,
                    Planning = isPlanning,
                    Remind = obj.IsTooltip,
                    RemindTime = obj.ToolTipTime,
                    Id = string.IsNullOrEmpty(obj.Id) ? 0 : int.Parse(obj.Id)
                };
                itemEntity.ConsumptionTime = obj.ConsumptionTime.GetValueOrDefault();
                itemEntity.Planning = isPlanning;
                itemEntity.TaskType = obj.TaskType;
                itemEntity.CompleteState = obj.CompleteState;
                itemEntity.ActualConsumptionTime = obj.ActualConsumptionTime.GetValueOrDefault();


                // When no planned hours were given, the planned figure copies the actual one.
                // Example: planned null and actual 3 send 3 for both.
                if (itemEntity.ConsumptionTime == 0)
                {
                    itemEntity.ConsumptionTime = itemEntity.ActualConsumptionTime;
                }
                itemEntity.Modify = obj.IsModify;
                itemEntity.Synchro = obj.Synchro;

                string jsonStr = JsonConvert.SerializeObject(itemEntity);
                // The loading tip is shown before the service call, which this method waits on.
                ShowBubblingTip("正在保存...", BubbleType.Loading, 2000);
                var responBasse = PDCAService.Instance.AddAndEditOnPlanByModel(_showDate.ToString("yyyy-MM-dd"),
                                                                                          jsonStr);
                // Only Status 1 counts as saved here, while Commit accepts any positive Status.
                if (responBasse == null || responBasse.Status != 1)
                {
                    ShowBubblingTip("保存失败", BubbleType.Warning, 2000);
                    return false;
                }
                // The service result becomes the entity's Id, so a later save of the same entity
                // sends that number instead of 0.
                obj.Id = responBasse.Result.ToString();
                obj.Planning = isPlanning;

                // When AddProjectCommand set Index against the current rows, Index - 1 is a valid
                // insert position. The counts are then recomputed because the row went in directly
                // rather than through SetData.
                TaskDataSource.Insert(obj.Index - 1, obj);
                SetProjectCount();
                IsShowAddControl=false;
            }

            return true;
        }
    }
}
