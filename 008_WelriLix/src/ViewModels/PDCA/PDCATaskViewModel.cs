/*
 * Drives the task view of a daily plan in a four-step plan–do–check–act cycle, with the base
 * PresentDayPlanViewModel holding the day's editable rows in PlanData. OnPlanData holds the saved
 * plan and its items. Commands built by RegisterEvent, which runs from Initialize, let the user
 * load tasks from PDCAService, pick some, submit a new plan or edit single items, delete items,
 * and open the summary popup. SetViewState switches the visible panel and sets IsArrangedProject,
 * which decides whether saving creates a plan or updates an item. Each change to the server is
 * followed by Messenger broadcasts that ask other parts of the UI to reload today's data and the
 * plan state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel.PDCA;
using WelriLix.PlainObject.MvcModel.PDCA.Models;
using System.Collections.ObjectModel;
using WelriLix.Services.PDCA;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.MvcModel.Bubble;
using Newtonsoft.Json;

using WelriLix.Common.Common.PDCA;

namespace WelriLix.ViewModels.PDCA
{
    public class PDCATaskViewModel : PresentDayPlanViewModel
    {
        /// <summary>
        /// Backing store for OnPlanData. Setting it through the property also recounts the
        /// finished, unfinished and cancelled items.
        /// </summary>
        PDCAOnPlan planData;
        /// <summary>
        /// Plan date as text. Convert.ToDateTime parses it in RefreshSummeryRule, and a null or
        /// empty value makes that method return early.
        /// </summary>
        private string thisDate;
        private bool isSummery;
        private int accomplishDataCount;
        private int unfinishedProjectCount;
        private int abrogateProjectCount;
        /// <summary>
        /// Visibility flags for the panels. Only SetViewState and the command handlers change them,
        /// and each change raises PropertyChanged for the bound view.
        /// </summary>
        bool isShowAddPlanView = false;
        bool isShowOnPlanView = false;
        bool isShowAddPDCAProject = false;
        bool isShowErrorTipView = false;
        bool isShowAddProjectListView = false;
        string summaryButText;
        /// <summary>
        /// Candidate tasks shown in the pick list. AddProject rebuilds it from
        /// PlanData.ThisDayPlanData, and SubmitUnfinishedPlanCommand reads the IsSelect flag of
        /// each entry.
        /// </summary>
        ObservableCollection<UnfinishedProjectPlan> unfinishedProjectPlans;
        /// <summary>
        /// Item bound to the add/edit form. It is either a fresh entity or the very list item
        /// passed to ItemPDCAProjectUpdate, so edits in the form change that item directly.
        /// </summary>
        PDCAPlanItemEntity addPDCAProject;
        bool _isShowTip = true;
        private int unfinishedProjectPlanCount;
        private bool isShowAbrogateProjectTextTip;
        //当前计划是否已安排
        private bool IsArrangedProject { get; set; }

        bool isShowSummaryControl = true;

        /// <summary>
        /// Summary state compared with 1, 2 and 3 in RefreshSummeryRule. Any other value falls into
        /// that method's final locked branch.
        /// </summary>
        public int SummaryState { get; set; }

        /// <summary>
        /// 是否开启提示
        /// </summary>
        public bool IsShowTip
        {
            get { return _isShowTip; }
            set
            {
                Set(nameof(IsShowTip), ref _isShowTip, value);
            }
        }
        string _txtSummeryRule;
        bool _isSummeyEnabled = true;
        /// <summary>
        /// Saved plan for the date. The setter recounts before raising change, so bindings that
        /// react to OnPlanData already see the updated counters.
        /// </summary>
        public PDCAOnPlan OnPlanData
        {
            get
            {
                return this.planData;
            }
            set
            {
                this.planData = value;

                SourceChangerCommand();
                RaisePropertyChanged(() => this.OnPlanData);
            }
        }

        public string TxtSummeryRule
        {
            get { return _txtSummeryRule; }
            set
            {
                Set(nameof(TxtSummeryRule), ref _txtSummeryRule, value);
            }
        }
        /// <summary>
        /// Hides the base ThisDate without raising change. The value is always kept locally, but it
        /// is copied to the base and to OnPlanData only when OnPlanData is already set, so set
        /// OnPlanData first.
        /// </summary>
        public string ThisDate
        {
            get { return thisDate; }
            set
            {
                thisDate = value;
                if (OnPlanData != null)
                {
                    base.ThisDate = value;
                    this.OnPlanData.ThisDate = value;
                }
            }
        }

        public bool IsSummeyEnabled
        {
            get { return _isSummeyEnabled; }
            set
            {
                Set(nameof(IsSummeyEnabled), ref _isSummeyEnabled, value);
            }
        }

        public bool IsShowAddPlanView
        {
            get { return isShowAddPlanView; }
            set
            {
                isShowAddPlanView = value;
                RaisePropertyChanged(() => this.IsShowAddPlanView);
            }
        }

        public bool IsShowOnPlanView
        {
            get { return isShowOnPlanView; }
            set
            {
                isShowOnPlanView = value;
                RaisePropertyChanged(() => this.IsShowOnPlanView);
            }
        }
        public bool IsShowAddPDCAProject
        {
            get { return isShowAddPDCAProject; }
            set
            {
                isShowAddPDCAProject = value;
                RaisePropertyChanged(() => this.IsShowAddPDCAProject);
            }
        }
        /// <summary>
        /// Setting this rebuilds the summary text and lock flags through RefreshSummeryRule. That
        /// method writes to OnPlanData in most branches, so OnPlanData must be set before this when
        /// a date is present.
        /// </summary>
        public bool IsSummery
        {
            get { return isSummery; }
            set
            {
                isSummery = value;
                RefreshSummeryRule();
            }
        }
        public int AccomplishDataCount
        {
            get { return accomplishDataCount; }
            set
            {
                accomplishDataCount = value;
                RaisePropertyChanged(() => (this.AccomplishDataCount));
            }
        }

        public int UnfinishedProjectCount
        {
            get { return unfinishedProjectCount; }
            set
            {
                unfinishedProjectCount = value;
                RaisePropertyChanged(() => (this.UnfinishedProjectCount));
            }
        }

        public bool IsShowErrorTipView
        {
            get { return isShowErrorTipView; }
            set
            {
                isShowErrorTipView = value;
                RaisePropertyChanged(() => this.IsShowErrorTipView);
            }
        }

        public bool IsShowAddProjectListView
        {
            get { return isShowAddProjectListView; }
            set
            {
                isShowAddProjectListView = value;
                RaisePropertyChanged(() => this.IsShowAddProjectListView);
            }
        }

        public ObservableCollection<UnfinishedProjectPlan> UnfinishedProjectPlans
        {
            get { return unfinishedProjectPlans; }
            set
            {
                unfinishedProjectPlans = value;
                RaisePropertyChanged(() => this.UnfinishedProjectPlans);
            }
        }

        /// <summary>
        /// All commands stay null until Initialize calls RegisterEvent. Views that bind before then
        /// get no command.
        /// </summary>
        public ICommand GetXtgbAssPlan { get; private set; }
        public ICommand AddPrjectCommand { get; private set; }
        public ICommand CommitSummeryCommand { get; set; }
        public ICommand DataChangerCommand { get; private set; }
        public ICommand CloseUnfinishedProjectAddViewCommand { get; private set; }
        public ICommand SubmitPlan { get; private set; }
        public ICommand AddNewPdcaProjectCommand { get; private set; }
        public ICommand CloseAddNewPdcaProjectView { get; private set; }

        public ICommand PDCAItemUpdateCommand { get; private set; }

        /// <summary>
        /// 删除任务命令
        /// </summary>
        public ICommand DeletePDCAPlanCommand { get; private set; }

        /// <summary>
        /// Raises change on each set, so replacing the entity rebinds the whole form.
        /// </summary>
        public PDCAPlanItemEntity AddPDCAProject
        {
            get { return addPDCAProject; }
            set
            {
                addPDCAProject = value;
                RaisePropertyChanged(() => this.AddPDCAProject);
            }
        }

        public bool IsShowSummaryControl
        {
            get { return isShowSummaryControl; }
            set
            {
                isShowSummaryControl = value;
                RaisePropertyChanged(() => this.IsShowSummaryControl);
            }
        }

        public string SummaryButText
        {
            get { return summaryButText; }
            set
            {
                summaryButText = value;
                RaisePropertyChanged(() => this.SummaryButText);
            }
        }

        public int AbrogateProjectCount
        {
            get { return abrogateProjectCount; }
            set
            {
                abrogateProjectCount = value;
                RaisePropertyChanged(() => this.AbrogateProjectCount);
            }
        }

        public int UnfinishedProjectPlanCount
        {
            get { return unfinishedProjectPlanCount; }
            set { unfinishedProjectPlanCount = value; RaisePropertyChanged(() => UnfinishedProjectPlanCount); }
        }

        public ICommand HideUnfinishedProjectViewCommand { get; private set; }

        public bool IsShowAbrogateProjectTextTip
        {
            get { return isShowAbrogateProjectTextTip; }
            set
            {
                isShowAbrogateProjectTextTip = value;
                RaisePropertyChanged(() => IsShowAbrogateProjectTextTip);
            }
        }

        /// <summary>
        /// Wraps each handler in a RelayCommand. Only PDCAItemUpdateCommand takes a parameter,
        /// which is the item to edit.
        /// </summary>
        private void RegisterEvent()
        {
            AddPrjectCommand = new RelayCommand(AddProject);
            CommitSummeryCommand = new RelayCommand(CommitSummery);
            DataChangerCommand = new RelayCommand(SourceChangerCommand);
            CloseUnfinishedProjectAddViewCommand = new RelayCommand(CloseUnfinishedListView);
            SubmitPlan = new RelayCommand(SubmitUnfinishedPlanCommand);

            AddNewPdcaProjectCommand = new RelayCommand(AddNewPDCACommand);
            CloseAddNewPdcaProjectView = new RelayCommand(CloseAddNewPdcaProjectCommand);
            PDCAItemUpdateCommand = new RelayCommand<PDCAPlanItemEntity>(ItemPDCAProjectUpdate);

            GetXtgbAssPlan = new RelayCommand(GetPDCAProjectCommand);

            this.DeletePDCAPlanCommand = new RelayCommand(DeletePDCAProject);
            this.HideUnfinishedProjectViewCommand = new RelayCommand(HideUnfinishedViewCommand);
        }

        private void HideUnfinishedViewCommand()
        {
            this.IsShowAddProjectListView = false;
        }
        /// <summary>
        /// Deletes the item in OnPlanData.EditOnPDCAProject. If it is the plan's only item, the
        /// whole plan for thisDate is deleted on the server. Otherwise the single record is deleted
        /// by its numeric Id. A plan-state broadcast follows unless the whole-plan delete fails.
        /// </summary>
        private void DeletePDCAProject()   //删除PDCA
        {
            PDCAPlanItemEntity deleteData = this.OnPlanData.EditOnPDCAProject;
            if (deleteData != null)
            {
                // With one item or none left, removing it would leave an empty plan, so the user
                // confirms deleting the plan itself.
                if (OnPlanData.PlanDatas.Count <= 1)
                {
                    if (ShowMessenge("删除此条任务后整个计划都将被删除，确定要删除？", "确定删除", "取消") == MessageBoxResult.OK)
                    {
                        Json_ResponseBase responseBase = PDCAService.Instance.DeletePlanByInfo(this.thisDate);
                        // A null response and any status other than 1 are both treated as failure,
                        // and the method returns before the plan-state broadcast.
                        if ((responseBase == null) || (responseBase.Status != 1))
                        {
                            ShowBubblingTip("删除计划失败！", BubbleType.Error, 2000);
                            return;
                        }
                    }
                }
                else
                {
                    // The matching item is looked up by TaskId. Its server Id, not the edit
                    // object, is used for the delete call.
                    var entity = this.OnPlanData.PlanDatas.FirstOrDefault(M => M.TaskId.Equals(OnPlanData.EditOnPDCAProject.TaskId));

                    if (entity != null)
                    {
                        // An item with no Id was never saved, so there is nothing to delete on the
                        // server and the method returns silently.
                        if (string.IsNullOrEmpty(entity.Id))
                        {
                            return;
                        }

                        // SetIsOvertime refreshes planData.IsOvertime from the current time, so
                        // the check below reflects now and not a stale value.
                        SetIsOvertime();
                        if (this.planData.IsOvertime)
                        {
                            Console.WriteLine("##############超时#162");
                            ShowBubblingTip("已超时不允许修改", BubbleType.Error, 2000);
                            return;
                        }
                        if (ShowMessenge("删除任务无法恢复，确定要删除？", "确定删除", "取消") == MessageBoxResult.OK)
                        {
                            ShowBubblingTip("正在删除...", BubbleType.Loading, 2000);
                            // int.Parse throws if Id is not numeric. Id comes from the server
                            // result stored in UpdatePDCAProject.
                            var os = PDCAService.Instance.DeleteDetailsById(int.Parse(entity.Id));
                            // A null response matches neither branch, so it falls through to the
                            // refresh broadcasts just like a success.
                            if ((os != null) && (os.Status == 1))
                            {
                                ShowBubblingTip("正在成功", BubbleType.Success, 2000);
                            }
                            else if ((os != null) && (os.Status < 1))
                            {
                                ShowBubblingTip("删除出错!", BubbleType.Error, 2000);
                                return;
                            }
                        }
                    }

                    // The plan date is compared as text with today's date formatted yyyy-MM-dd.
                    // Today's view is refreshed only when the stored date uses that exact format.
                    if (this.planData.ThisDate.Equals(DateTime.Now.ToString("yyyy-MM-dd")))
                    {
                        // 刷新任务状态内容
                        Messenger.Default.Send("RefreshPDCAData", MessengerTokenEnum.RefreshTodayPDCAData);
                    }
                }
                // 重新获取下计划状态
                Messenger.Default.Send((string)null, MessengerTokenEnum.GetPlanState);
            }
        }

        // 通过App查询待安排的任务
        private void GetPDCAProjectCommand()
        {
            // IsAllowSearch acts as a re-entry guard. It is cleared while the service call runs
            // and set again at the end, so a second click during a fetch does nothing.
            if (this.IsAllowSearch)
            {
                // 先把UI上已有的任务信息全部清除，重新添加，防止有重复提示
                this.PlanData.ThisDayPlanData.Clear();

                this.IsAllowSearch = false;
                ShowBubblingTip("正在获取...", BubbleType.Loading, 0);
                int count = 0;
                // Returns candidate tasks for the date. Each is skipped if it already exists in
                // the saved plan, matched first by XtbgProjectId and then by XtgbAssId.
                var results = PDCAService.Instance.FindTaskFromProject(this.ThisDate);

                if (results != null && results.Count > 0)
                {
                    foreach (var item in results)
                    {
                        PDCAPlanItemEntity old = null;
                        // Empty ids are excluded on both sides, so two items with blank ids never
                        // count as the same task.
                        if (!string.IsNullOrEmpty(item.XtbgProjectId))
                        {
                            old = this.OnPlanData.PlanDatas.FirstOrDefault(M => !string.IsNullOrEmpty(M.XtbgProjectId) && M.XtbgProjectId.Equals(item.XtbgProjectId));
                        }

                        if (old == null && !string.IsNullOrEmpty(item.XtgbAssId))
                        {
                            old = this.OnPlanData.PlanDatas.FirstOrDefault(M => !string.IsNullOrEmpty(M.XtgbAssId) && M.XtgbAssId.Equals(item.XtgbAssId));
                        }

                        // Only new tasks are counted and added. For example, 3 results with one
                        // already in the plan give count 2.
                        if (old == null)
                        {
                            count = count + 1;

                            // A blank row (no TaskName) is filled in place before a new row is
                            // appended, so the list does not grow while empty rows remain.
                            PDCAPlanItemEntity entity = this.PlanData.ThisDayPlanData.FirstOrDefault(c => string.IsNullOrEmpty(c.TaskName));
                            if (entity != null)
                            {
                                entity.Convert(item, this.ThisDate);
                            }
                            else
                            {
                                entity = new PDCAPlanItemEntity().Convert(item, this.ThisDate);
                                // Index is 1-based and follows append order. With 2 rows present,
                                // the new row gets 3.
                                entity.Index = this.PlanData.ThisDayPlanData.Count + 1;
                                this.PlanData.ThisDayPlanData.Add(entity);
                            }
                        }
                    }

                    // Raised on PlanData itself so that views bound to the whole object refresh
                    // after rows were filled in place.
                    this.PlanData.RaisePropertyChanged(() => this.PlanData);
                }

                if (count <= 0)
                {
                    ShowBubblingTip("没有获取到任务", BubbleType.Success, 2000);
                }
                else
                {
                    // When tasks were found, AddProject opens the pick list built from the filled
                    // rows.
                    ShowBubblingTip(string.Format("成功获取{0}条数据", count), BubbleType.Success, 2000);

                    // 添加一个任务
                    this.AddProject();
                }
                // This becomes the number of new tasks. AddProject may already have set it to the
                // pick-list size just before.
                UnfinishedProjectPlanCount = count;
                this.IsAllowSearch = true;
            }
        }

        /// <summary>
        /// Opens the edit form on the given item instance. Saving then runs through
        /// AddNewPDCACommand, and a null argument is ignored.
        /// </summary>
        private void ItemPDCAProjectUpdate(PDCAPlanItemEntity obj)
        {
            if (obj != null)
            {
                this.AddPDCAProject = obj;
                this.IsShowAddPDCAProject = true;
            }
        }

        /// <summary>
        /// Validates the item, sends it to the server as a JSON record, and stores the returned Id
        /// in the item. It returns false on any failed check or failed save, leaving the form open.
        /// A null item skips straight to the broadcasts and returns true.
        /// </summary>
        bool UpdatePDCAProject(PDCAPlanItemEntity obj)
        {
            //修改
            if (obj != null)
            {
                // Both flags are refreshed from the current time. Only IsAllowAddPdca, which is
                // true when GetSummaryState returns above 0, blocks the save here.
                SetIsOvertime();
                SetIsAllowAddPdca();
                if (!this.planData.IsAllowAddPdca)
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
                if ((obj.CompleteState != 3) && ((obj.ActualConsumptionTime == null) || (obj.ActualConsumptionTime <= 0)))
                {
                    ShowBubblingTip("保存失败，非取消状态的任务，工时不能为0", BubbleType.Error, 2000);
                    return false;
                }
                // CheckPlanRule is given the plan date and the plan window from FindWorkLogSet. A
                // negative result is sent as "2", and any other result is sent as its own number.
                // For example, -1 becomes "2" and 1 stays "1".
                int per = WelriLix.Common.Common.PDCA.PDCAHelper.CheckPlanRule(planData.ThisDate, PDCAService.Instance.FindWorkLogSet().PlanTime, PDCAService.Instance.FindWorkLogSet().PlanTimeEnd);
                string planning = per.ToString();
                if (per < 0)
                {
                    planning = "2";
                }
                // A missing Id is sent as 0, and a missing planned time as 0.
                var modifyeEntity = new JSTXJObRecordDetailDTO
                {
                    TaskId = obj.TaskId,
                    IsImportant = obj.IsImportant,
                    TaskName = obj.TaskName,

                    IsUrgent = obj.IsUrgent,
                    XtbgProjectId = obj.XtbgProjectId,
                    XtgbAssId = obj.XtgbAssId,
                    Planning = planning,
                    Remind = obj.IsTooltip,
                    RemindTime = obj.ToolTipTime,
                    Id = string.IsNullOrEmpty(obj.Id) ? 0 : int.Parse(obj.Id),
                    ConsumptionTime = obj.ConsumptionTime ?? 0
                };

                modifyeEntity.TaskType = obj.TaskType;
                modifyeEntity.CompleteState = obj.CompleteState;
                modifyeEntity.ActualConsumptionTime = obj.ActualConsumptionTime ?? 0;
                // A planned time of 0 falls back to the actual time. For example, a null
                // ConsumptionTime with ActualConsumptionTime 2 sends 2 for both.
                if (modifyeEntity.ConsumptionTime == 0)
                {
                    modifyeEntity.ConsumptionTime = modifyeEntity.ActualConsumptionTime;
                }
                modifyeEntity.Modify = obj.IsModify;
                modifyeEntity.Synchro = obj.Synchro;

                var jsonStr = JsonConvert.SerializeObject(modifyeEntity);
                ShowBubblingTip("正在保存...", BubbleType.Loading, 2000);
                // The server creates or updates the record depending on Id, within the plan for
                // this date.
                var responseEntity = PDCAService.Instance.AddAndEditOnPlanByModel(this.planData.ThisDate, jsonStr);
                if ((responseEntity == null) || (responseEntity.Status != 1))
                {
                    ShowBubblingTip("保存失败", BubbleType.Warning, 2000);
                    return false;
                }
                else
                {
                    // Storing the returned Id lets later edits and deletes of this item target the
                    // server record.
                    obj.Id = responseEntity.Result.ToString();
                    this.IsShowAddPDCAProject = false;
                }
            }
            // Today's view is reloaded only for today's plan, but the plan state is requested for
            // every save.
            if (this.planData.ThisDate.Equals(DateTime.Now.ToString("yyyy-MM-dd")))
            {
                // 刷新任务状态内容
                Messenger.Default.Send("RefreshPDCAData", MessengerTokenEnum.RefreshTodayPDCAData);
            }
            // 重新获取下计划状态
            Messenger.Default.Send((string)null, MessengerTokenEnum.GetPlanState);
            return true;
        }

        /// <summary>
        /// Hides the form and replaces the bound entity, so the next open starts blank and is no
        /// longer tied to any list item.
        /// </summary>
        private void CloseAddNewPdcaProjectCommand()
        {
            this.IsShowAddPDCAProject = false;
            this.AddPDCAProject = new PDCAPlanItemEntity();
        }

        /// <summary>
        /// The base runs first, then the form entity, the pick list and the commands are created.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Init();
        }

        void Init()
        {
            this.AddPDCAProject = new PDCAPlanItemEntity();
            UnfinishedProjectPlans = new ObservableCollection<UnfinishedProjectPlan>();
            RegisterEvent();
        }

        /// <summary>
        /// With no plan yet, the form's item becomes the only row and is submitted as a new plan
        /// through the base SubmitPlanCommand. With a plan, it is saved as a single item through
        /// UpdatePDCAProject.
        /// </summary>
        void AddNewPDCACommand()
        {
            if (!this.IsArrangedProject)
            {
                // Clearing first makes the new plan contain just this item, marked selected so the
                // submit includes it.
                PlanData.ThisDayPlanData.Clear();
                AddPDCAProject.IsSelect = true;
                PlanData.ThisDayPlanData.Add(AddPDCAProject);
                if (SubmitPlanCommand())
                {
                    IsShowAddPDCAProject = false;
                }

                // 重新获取下计划状态
                Messenger.Default.Send((string)null, MessengerTokenEnum.GetPlanState);
            }
            else
            {
                // On success the form gets a fresh entity, so the next open does not edit the
                // saved item again.
                if (UpdatePDCAProject(AddPDCAProject))
                {
                    AddPDCAProject = new PDCAPlanItemEntity();
                    IsShowAddPDCAProject = false;
                }
            }
        }

        /// <summary>
        /// Submits the tasks ticked in the pick list. At least one must be selected. When a plan
        /// already exists, all its saved items are added as well, so the submitted plan keeps them
        /// alongside the new ones.
        /// </summary>
        void SubmitUnfinishedPlanCommand()
        {
            if (UnfinishedProjectPlans.FirstOrDefault(M => M.IsSelect) == null)
            {
                ShowBubblingTip("请选择需要添加的任务", BubbleType.Error, 2000);
                return;
            }
            //将是否选择用于添加的字段复制到PDCAItem中
            UnfinishedProjectPlans.Where(M => M.IsSelect).ToList().
                ForEach(M =>
                {
                    // Selection is copied back by TaskId to the matching row in ThisDayPlanData,
                    // which is what SubmitPlanCommand reads.
                    var entity = PlanData.ThisDayPlanData.FirstOrDefault(P => P.TaskId.Equals(M.ItemData.TaskId));
                    if (entity != null)
                    {
                        entity.IsSelect = true;
                    }
                });
            //IsArrangedProject状态为真是当前已有计划，将计划添加入计划列表中
            if (IsArrangedProject)
            {
                // The plan's items are added to ThisDayPlanData after the picked rows, each marked
                // selected.
                OnPlanData.PlanDatas.ToList().ForEach(M =>
                {
                    M.IsSelect = true;
                    PlanData.ThisDayPlanData.Add(M);
                });
            }

            if (SubmitPlanCommand())
            {
                IsShowAddProjectListView = false;
                // The enum is parsed from its own integer text, which yields OnPlanView. That view
                // also sets IsArrangedProject to true for later saves.
                SetViewState((PDCAUIStatusEnum)Enum.Parse(typeof(PDCAUIStatusEnum), ((int)PDCAUIStatusEnum.OnPlanView).ToString()));
            }
        }
        /// <summary>
        /// Closing the pick list before any plan exists opens the single-task form, so the user can
        /// still create a plan.
        /// </summary>
        private void CloseUnfinishedListView()
        {
            this.IsShowAddProjectListView = false;
            if (!IsArrangedProject)
            {
                IsShowAddPDCAProject = true;
            }
        }

        /// <summary>
        /// Lists every named row in PlanData.ThisDayPlanData as a candidate. If any exist, the pick
        /// list is shown. With none, or with PlanData or its rows missing, the single-task form is
        /// shown.
        /// </summary>
        public void AddProject()
        {
            // Cleared on every call so repeated calls never duplicate candidates.
            UnfinishedProjectPlans.Clear();
            if (PlanData != null)
            {
                if (PlanData.ThisDayPlanData != null && PlanData.ThisDayPlanData.Count > 0)
                {
                    foreach (var item in PlanData.ThisDayPlanData)
                    {
                        if (!string.IsNullOrEmpty(item.TaskName))
                        {
                            UnfinishedProjectPlans.Add(new UnfinishedProjectPlan { ItemData = item });
                            if (UnfinishedProjectPlans != null)
                            {
                                // Updated after each add, so it ends equal to the number of
                                // candidates.
                                UnfinishedProjectPlanCount = UnfinishedProjectPlans.ToList().Count(M => true);
                            }
                            else
                            {
                                UnfinishedProjectPlanCount = 0;
                            }
                        }
                    }

                    if (UnfinishedProjectPlans.Count > 0)
                    {
                        this.IsShowAddProjectListView = true;
                        return;
                    }
                }
            }

            IsShowAddPDCAProject = true;
        }

        /// <summary>
        /// Recounts OnPlanData.PlanDatas, ignoring deleted items. Completed items go into
        /// AccomplishDataCount. Items not complete with CompleteState 1 go into
        /// UnfinishedProjectCount. Items with CompleteState 3 go into AbrogateProjectCount. A null
        /// or empty plan sets all three to 0.
        /// </summary>
        private void SourceChangerCommand()
        {
            if (OnPlanData != null)
            {
                if (OnPlanData.PlanDatas != null && OnPlanData.PlanDatas.Count > 0)
                {
                    AccomplishDataCount = OnPlanData.PlanDatas.Where(M => !M.IsDeleted && M.IsCompleteState).ToList().Count;
                    UnfinishedProjectCount = OnPlanData.PlanDatas.Where(M => !M.IsDeleted && !M.IsCompleteState && M.CompleteState == 1).ToList().Count;
                    // An item can be counted both here and as completed if it has IsCompleteState
                    // set and CompleteState 3.
                    AbrogateProjectCount = OnPlanData.PlanDatas.Where(M => !M.IsDeleted && M.CompleteState == 3).ToList().Count;
                    return;
                }
            }

            AccomplishDataCount = 0;
            UnfinishedProjectCount = 0;
            AbrogateProjectCount = 0;
        }

        /// <summary>
        /// Sets the summary button text, the rule text and the lock flags from SummaryState and
        /// from GetSummaryState for the plan date and the summary window. A result of -1 is handled
        /// apart from every other result. Every branch except SummaryState 3 ends with a recount.
        /// </summary>
        public void RefreshSummeryRule()
        {
            if (string.IsNullOrEmpty(thisDate))
            {
                return;
            }

            var results = PDCAService.Instance.FindWorkLogSet();
            DateTime todayDate = Convert.ToDateTime(thisDate);
            // GetSummaryState is given the plan date and the summary start and end times from
            // FindWorkLogSet.
            var sumaryState = WelriLix.Common.Common.PDCA.PDCAHelper.GetSummaryState(todayDate, results.SumaryTime, results.SumaryTimeEnd);
            //延期未总结
            if (this.SummaryState == 3)
            {
                // For SummaryState 3, editing the summary stays enabled while GetSummaryState is
                // not -1. Adding items is locked and the summary control is hidden either way.
                if (sumaryState != -1)
                {
                    this.SummaryButText = "修改总结";
                    this.IsSummeyEnabled = true;
                    this.TxtSummeryRule = "已延期总结计划，"+ results.SumaryTimeEnd +"前可以修改总结";
                    
                }
                else
                {
                    this.TxtSummeryRule = "已延期总结计划";
                    this.IsSummeyEnabled = false;
                }
                this.OnPlanData.IsAllowAddPdca = false;
                this.IsShowSummaryControl = false;
                return;
            }

            string lastDate;
            // SummaryState 1 with the window open keeps the summary editable. The summary control
            // stays visible unless CheckPlanRule returns -1.
            if (sumaryState != -1 && this.SummaryState == 1)
            {
                int state = WelriLix.Common.Common.PDCA.PDCAHelper.CheckPlanRule(this.thisDate, results.PlanTime, results.PlanTimeEnd);

                this.IsShowSummaryControl = state != -1;

                this.IsShowAbrogateProjectTextTip = false;
                this.SummaryButText = "总结";
                this.IsSummeyEnabled = true;
                // The summary deadline shown is on the day after the plan date, written as month
                // and day followed by SumaryTimeEnd.
                DateTime yestodayDate = todayDate.AddDays(1);
                string summaryFormat = yestodayDate.ToString("MM月dd日") + results.SumaryTimeEnd;

                // A CheckPlanRule result below 0 or equal to 2 shows the summary deadline. Other
                // results pick a second text, also filled with the summary deadline as {0}.
                if (state < 0 || state == 2)
                {
                    lastDate = "计划已经创建，请在{0}前总结计划";
                    this.TxtSummeryRule = string.Format(lastDate, summaryFormat);
                }
                else
                {
                    lastDate = "计划已经创建，{0}前可修改任务";
                    string planFormat = todayDate.ToString("MM月dd日") + results.PlanTimeEnd;
                    this.TxtSummeryRule = string.Format(lastDate, summaryFormat, planFormat);
                }
            }
            else if(sumaryState!=-1&&this.SummaryState == 2)
            {
                // SummaryState 2 with the window open allows changing the summary, locks adding
                // items and shows the cancelled-item tip.
                this.IsSummeyEnabled = true;
                this.OnPlanData.IsAllowAddPdca = false;
                this.IsShowAbrogateProjectTextTip = true;
                this.SummaryButText = "修改总结";
                this.IsShowSummaryControl = false;
                lastDate = "已按时总结计划，{0}可以修改总结";
                string time = todayDate.AddDays(1).ToString("MM月dd日前") + results.SumaryTimeEnd;
                this.TxtSummeryRule = string.Format(lastDate, time);
            }
            else if(sumaryState==-1&&this.SummaryState==2)
            {
                // SummaryState 2 after the window closed locks everything.
                this.OnPlanData.IsAllowAddPdca = false;
                this.IsShowSummaryControl = false;
                this.IsSummeyEnabled = false;
                this.TxtSummeryRule = "已按时总结计划";
            }
            else
            {
                // Reached for every other pair, such as SummaryState 1 with GetSummaryState
                // returning -1, or any state value besides 1, 2 and 3.
                this.OnPlanData.IsAllowAddPdca = false;
                this.IsShowSummaryControl = false;
                this.IsSummeyEnabled = false;
                this.TxtSummeryRule = "延期未总结计划";
            }
            // The recount runs after the rule text is set, so the counters match OnPlanData after
            // any refresh.
            this.SourceChangerCommand();
        }

        /// <summary>
        /// Builds the summary rule text from the configured summary start and end times. The
        /// settings are fetched once for each value.
        /// </summary>
        void InitSummeryRule()
        {
            string text = "请在{0}完成总结，如需修改任务请在{1}前操作";
            string SumaryTime = PDCAService.Instance.FindWorkLogSet().SumaryTime;
            string SumaryTimeEnd = PDCAService.Instance.FindWorkLogSet().SumaryTimeEnd;

            this.TxtSummeryRule = string.Format(text, SumaryTime, SumaryTimeEnd);
        }

        /// <summary>
        /// Sends the items that already have a server Id to the summary popup through the
        /// messenger.
        /// </summary>
        private void CommitSummery()
        {
            var saveDatas = this.OnPlanData.PlanDatas.Where(M => !string.IsNullOrEmpty(M.Id)).ToList();//已经保存到服务端的
            var accountDatas = new List<PDCAPlanItemEntity>();
            accountDatas.AddRange(saveDatas);
            accountDatas.AddRange(this.OnPlanData.RemovePlanData);//已经删除到服务端的
            // The popup receives the list of saved items.
            Messenger.Default.Send(saveDatas, MessengerTokenEnum.PopupMessageWindow);
        }

        /// <summary>
        /// Switches the visible panel. The add-plan view marks the date as having no plan and the
        /// on-plan view marks it as having one, which steers AddNewPDCACommand and
        /// SubmitUnfinishedPlanCommand.
        /// </summary>
        public void SetViewState(PDCAUIStatusEnum pdcaStatus)
        {
            switch (pdcaStatus)
            {
                // The error view also hides the add-task form and leaves IsArrangedProject
                // unchanged.
                case PDCAUIStatusEnum.ErrorView:
                    this.IsShowErrorTipView = true;
                    this.IsShowAddPlanView = false;
                    this.IsShowAddPDCAProject = false;
                    this.IsShowOnPlanView = false;
                    break;
                case PDCAUIStatusEnum.AddPlanView:
                    this.IsShowErrorTipView = false;
                    this.IsShowAddPlanView = true;
                    this.IsShowOnPlanView = false;
                    this.IsArrangedProject = false;
                    break;
                case PDCAUIStatusEnum.OnPlanView:
                    this.IsShowErrorTipView = false;
                    this.IsShowAddPlanView = false;
                    this.IsShowOnPlanView = true;
                    this.IsArrangedProject = true;
                    break;
                // Any other value changes nothing.
                default:
                    break;
            }
        }

        /// <summary>
        /// 设置总结状态
        /// </summary>
        public void SetIsAllowAddPdca()
        {
            // Allows adding or editing items only while GetSummaryState returns above 0. Both 0
            // and -1 lock the plan, and planData must already be set.
            var results = PDCAService.Instance.FindWorkLogSet();
            DateTime todayDate = Convert.ToDateTime(planData.ThisDate);
            var sumaryState =  WelriLix.Common.Common.PDCA.PDCAHelper.GetSummaryState(todayDate, results.SumaryTime, results.SumaryTimeEnd);
            planData.IsAllowAddPdca = sumaryState > 0;
        }

        /// <summary>
        /// 设置是否可以操作
        /// </summary>
        public void SetIsOvertime()
        {
            // Uses the date-only overload of CheckPlanRule. Only -1 marks the plan overtime.
            planData.IsOvertime = WelriLix.Common.Common.PDCA.PDCAHelper.CheckPlanRule(planData.ThisDate) == -1;
        }

        /// <summary>
        /// pdca 弹出窗口
        /// </summary>
        public MessageBoxResult ShowMessenge(string text, string yesStr, string nostr)
        {

            // A modal popup, centered, topmost and shown in the taskbar, with custom texts on the
            // OK and Cancel buttons.
            MessagePopup messagePudal = new MessagePopup(text, "提示", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
            messagePudal.SetButtonContent(yesStr, nostr);
            messagePudal.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            messagePudal.Topmost = true;
            messagePudal.ShowInTaskbar = true;
            // Every result other than OK, closing the window included, comes back as No, so
            // callers need only compare with OK.
            if (messagePudal.ShowDialog() == MessageBoxResult.OK) { return MessageBoxResult.OK; }
            return MessageBoxResult.No;

        }
        
    }
}
