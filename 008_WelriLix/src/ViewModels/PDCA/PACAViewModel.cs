/*
 * Drives a day-by-day work plan and summary screen. Initialize creates an empty Data list, reads
 * the work-log settings and the date list, then SerachDayData turns each date from PDCAService
 * into a PlanItemModel, or updates an existing one with the same date, and selects today's item.
 * Selecting a day goes through GetPDCADataByDayCommand, whether it comes from the SeleteItem
 * setter, TabItemSelectedChanger or RefreshData. That method fetches the rule and that day's
 * records, numbers them, and hands them to ShowPlanView (submitted plan) or ShowFillPlan (editable
 * form) on the day's PDCATaskViewModel. Messenger handlers refresh on tab messages and switch to
 * the summary pane when a task list arrives. PDCAPlanItemViewModel holds the state for one date
 * and rebuilds its list when its task view model reports a successful submit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using WelriLix.PlainObject.MvcModel.PDCA;
using WelriLix.Services.PDCA;
using WelriLix.ViewModels.Common;
using System.Threading;
using WelriLix.Common;
using WelriLix.PlainObject.Enum;
using System.Windows;
using WelriLix.PlainObject.MvcModel.PDCA.Models;
using WelriLix.PlainObject.MvcModel.Bubble;
using WelriLix.Common.Common.PDCA;
using WelriLix.Common.Login;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WelriLix.Services;
using GalaSoft.MvvmLight.Threading;
namespace WelriLix.ViewModels.PDCA
{
    /// <summary>
    /// PDCA
    /// </summary>
    public class PACAViewModel : CommonModelBase
    {
        #region 变量
        /// <summary>
        /// Receives the task list and selected date from PDCACreateTask messages through SetData;
        /// the backing field starts with a new instance, so it is never null unless reassigned.
        /// </summary>
        public SummaryControlViewModel PdcaSummary
        {
            get { return _pdcaSummary; }
            set
            {
                // MvvmLight's Set stores the value and raises PropertyChanged only when the new
                // value differs from the old one.
                Set(() => PdcaSummary, ref _pdcaSummary, value);
            }
        }

        public PDCATaskViewModel PdcaTaskView
        {
            get { return _pdcaTaskView; }
            set
            {
                Set(() => PdcaTaskView, ref _pdcaTaskView, value);
            }
        }
        /// <summary>
        /// PDCA计划
        /// </summary>
        public PDCAOnPlan PDCAPlan
        {
            get
            {
                return pDCAPlan;
            }
            // Unlike the Set-based properties, this setter raises PropertyChanged on every
            // assignment, even when the value is unchanged.
            set
            {
                pDCAPlan = value;
                RaisePropertyChanged(() => PDCAPlan);
            }
        }
        /// <summary>
        /// Comes from the constructor flag; while true, RefreshData first sends PDCAInitToken, and
        /// the flag is cleared only once SmeUserNo is non-empty.
        /// </summary>
        private bool initPDCAProjectError = false;
        /// <summary>
        /// Gates reloads: RefreshData sets it false before loading, and it becomes true again at
        /// the end of GetPDCADataByDayCommand, or in RefreshData when there is no selection.
        /// </summary>
        private bool isAllowSerach = true;
        private PDCAOnPlan pDCAPlan = null;
        /// <summary>
        /// Holds one PlanItemModel per date; SerachDayData matches entries by WebPDCAItemData.Date,
        /// so repeated searches update entries in place instead of adding duplicates.
        /// </summary>
        private ObservableCollection<PlanItemModel> _data;
        /// <summary>
        /// 计划数据源
        /// </summary>
        public ObservableCollection<PlanItemModel> Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                RaisePropertyChanged(() => Data);
            }
        }

        private bool isShowSummary = false;
        /// <summary>
        /// RefreshData and the messenger handlers read this field directly, which bypasses the
        /// setter and so does not start a reload.
        /// </summary>
        private PlanItemModel seleteItem = null;
        private SummaryControlViewModel _pdcaSummary = new SummaryControlViewModel();
               
        private bool loadError = false;
        private string errorText;
        private PDCATaskViewModel _pdcaTaskView;
        #endregion

        /// <summary>
        /// 页面构造
        /// </summary>
        public PACAViewModel(bool IsError=false)
        {
            // With IsError true the view starts in the error state, and the next RefreshData sends
            // the init message before it searches.
            loadError = IsError;
            initPDCAProjectError = IsError;
            if (IsError)
            {
                ErrorTipText = "获取数据失败，请稍后重试";
            }
            }

        /// <summary>
        /// Both commands are assigned in RegisterEvent and stay null until that runs.
        /// </summary>
        public ICommand TabItemSelectedChanger { get; private set; }
        public ICommand PDCARefreshCommand { get; private set; }

        protected void DataInitComplete(bool ok)
        {
        }

#region 当前日期

        /// <summary>
        /// Set only in SerachDayData, to the newly created item whose date IsToday.
        /// GetPDCADataByDayCommand uses its date as the anchor for the today-or-yesterday fill
        /// window.
        /// </summary>
        private PlanItemModel TodayTaskVo = null;
        private List<TaskDateVo> _taskDateSource;
        public List<TaskDateVo> TaskDateSource
        {
            get
            {
                return _taskDateSource;
            }
            set
            {
                Set(() => TaskDateSource, ref _taskDateSource, value);
            }
        }

        private bool isShowPlan = true;
        /// <summary>
        /// 是否显示计划
        /// </summary>
        public bool IsShowPlan
        {
            get
            {
                return isShowPlan;
            }
            set
            {
                // Writing IsShowPlan also sets IsShowSummary to the opposite value, so the plan
                // and summary panes never show together. Writing IsShowSummary directly does not
                // update IsShowPlan.
                isShowPlan = value;
                IsShowSummary = !value;
                RaisePropertyChanged(() => IsShowPlan);
            }
        }
        /// <summary>
        /// 是否展示总结
        /// </summary>
        public bool IsShowSummary
        {
            get
            {
                return isShowSummary;
            }
            set
            {
                isShowSummary = value;
                RaisePropertyChanged(() => IsShowSummary);
            }
        }

        /// <summary>
        /// 当前选择的数据
        /// </summary>
        public PlanItemModel SeleteItem
        {
            get
            {
                return seleteItem;
            }
            set
            {
                seleteItem = value;
                // A non-null item is marked checked and its day data is loaded synchronously
                // before the change is raised; assigning null only clears the selection.
                if (seleteItem!=null)
                {
                    seleteItem.IsCheck = true;
                    GetPDCADataByDayCommand(seleteItem);
                }
                RaisePropertyChanged(() => SeleteItem);

            }
        }

        /// <summary>
        /// 允许搜索
        /// </summary>
        public bool IsAllowSerach
        {
            get
            {
                return isAllowSerach;
            }
            set
            {
                isAllowSerach = value;
                RaisePropertyChanged(() => IsAllowSerach);
            }
        }

        /// <summary>
        /// 请求数据失败显示
        /// </summary>
        public bool LoadError
        {
            get
            {
                return loadError;
            }
            set
            {
                loadError = value;
                RaisePropertyChanged(() => LoadError);
            }
        }

        public string ErrorTipText
        {
            get
            {
                return errorText;
            }
            set
            {
                errorText = value;
                RaisePropertyChanged(() => ErrorTipText);
            }
        }



        /// <summary>
        /// 获取本地规则
        /// </summary>
        private void FindWorkLogSet()
        {
            // The rule returned here is discarded; GetPDCADataByDayCommand fetches it again for
            // each day it loads.
            PDCAService.Instance.FindWorkLogSet();

            bool isReport = false;
            //配置读取成功；检查是否可以提交【最后一次提交在今天之前】
            //多加一判断，是否之前未成功提交，在规定时间内成功提交则显示计划界面
            isReport = PDCAService.Instance.CheckUserIsReport();

            //获取今日数据
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            //获取成功，刷新列表
            //加载日期规则的时候无法判断是否未提交，这里对其做判断操作
            //按照这里的需求暂时不加分页方式

            Json_FindListDateForPC rs_day = PDCAService.Instance.FindListDateForPC();
            // A null response or Status 0 counts as failure. The early return leaves
            // TaskDateSource as it was, and Initialize still goes on to call SerachDayData.
            if (rs_day == null || rs_day.Status == 0)
            {
                ErrorTipText = "加载计划失败，请重试";
                LoadError = true;
                return;
            }
            else
            {
                LoadError = false;
                TaskDateSource = rs_day.Result;
            }

            #region 检查PDCA数据是否存在 所有提交都需要验证
            // The second argument passed to LoadPDCATasks is simply isReport; both branches load
            // today's date.
            if (!isReport)
            {

                LoadPDCATasks(today,false);
                 
            }
            else
            {
                LoadPDCATasks(today,true);
            }
            #endregion


        }


        /// <summary>
        /// 加载PDCA任务数据
        /// </summary>
        /// <param name="date"></param>
        private void LoadPDCATasks(string date,bool isloadlast)
        {
        }

        /// <summary>
        /// 初始化值
        /// </summary>
        protected override void Initialize()
        {
            // Data must exist before SerachDayData runs, because that method searches it and adds
            // to it. FindWorkLogSet runs first and sets TaskDateSource and LoadError;
            // SerachDayData then requests the date list again on its own.
            base.Initialize();
            Data = new ObservableCollection<PlanItemModel>();
            FindWorkLogSet();
            SerachDayData();
        }
       
        /// <summary>
        /// 加载数据失败重试（有可能是切换用户后服务器连接失败）
        /// </summary>
        private void CheckPDCACreated()
        {

        }

        /// <summary>
        /// 前10条计划以日期为主目标数据
        /// </summary>
        private void SerachDayData()
        {
            //获取日期

            Json_FindListDateForPC rs_day = PDCAService.Instance.FindListDateForPC();
            // As in FindWorkLogSet, a null result or a result with Status 0 counts as failure
            // here.
            if (rs_day != null && rs_day.Status != 0 && rs_day.Result != null)
            {
                // Clears any earlier error before merging. For a date already in Data, only
                // IsSummary, IsPlan and SummaryState are copied from the new response, and the
                // item's other fields and view model are kept.
                LoadError = false;
                foreach (TaskDateVo t in rs_day.Result)
                {
                    // FirstOrDefault takes the first item whose Date equals the response date, so
                    // at most one entry per date is updated.
                    PlanItemModel data = Data.FirstOrDefault(M => { return M.WebPDCAItemData.Date.Equals(t.Date); });
                    if (data != null)
                    {
                        data.WebPDCAItemData.IsSummary = t.IsSummary;
                        data.WebPDCAItemData.IsPlan = t.IsPlan;
                        data.WebPDCAItemData.SummaryState = t.SummaryState;
                    }
                    else
                    {

                        // A new item gets the response entry t both as its own WebPDCAItemData and
                        // as the WebPDCAItemData of a fresh PDCAPlanItemViewModel, and uses the
                        // entry's Alias as its display text.
                        PlanItemModel things = new PlanItemModel
                        {
                            DispalyTime = t.Alias,
                            WebPDCAItemData = t,
                            ItemVModel = new PDCAPlanItemViewModel()
                            {
                                WebPDCAItemData = t
                            }
                        };
                        // Only a newly created today entry is auto-selected. On a later refresh
                        // today's item already exists, so the current selection is left unchanged
                        // here.
                        if (t.IsToday)
                        {
                            TodayTaskVo = things;
                            things.IsCheck = true;
                            GetPDCADataByDayCommand(things);
                            SeleteItem = things;
                        }
                        Data.Add(things);
                    }
                }
            }
            else
            {
                // On failure, Data keeps its previous items and the CheckUserIsReport call below
                // is skipped.
                ErrorTipText = "加载计划失败，请重试";
                LoadError = true;
                return;
            }
            // The result of this call is discarded.
            PDCAService.Instance.CheckUserIsReport();

        }
        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            // A tab change passes the chosen PlanItemModel straight to the day loader; refresh
            // takes no parameter.
            TabItemSelectedChanger = new RelayCommand<PlanItemModel>(GetPDCADataByDayCommand);
            PDCARefreshCommand = new RelayCommand(RefreshData);
        }

        private void RefreshData()
        {
            // The loading tip is shown even when the gate below rejects the refresh.
            ShowBubblingTip("正在加载...", BubbleType.Loading, 2000);

                // While a load is in progress (IsAllowSerach false), a refresh does nothing beyond
                // the tip.
                if (IsAllowSerach)
                {
                    
                    // Only after an error start: the init message goes out with a null payload. If
                    // SmeUserNo is still empty, the method logs and returns with the flag still
                    // set, so the next refresh tries again; the gate stays open.
                    if (initPDCAProjectError)
                    {
                        //取得每日工作日志版块设置数据
                        Messenger.Default.Send<string>(null, MessengerTokenEnum.PDCAInitToken);
                        if (string.IsNullOrEmpty(CommonDataHelper.SmeUserNo))
                        {
                            LogHelper.WriteLog(GetType(), "【获取SmesisUserId出错】");
                            return;
                        }
                        initPDCAProjectError = false;
                    }

                    // Closes the gate before loading. It reopens either in the null-selection
                    // branch below or at the end of GetPDCADataByDayCommand.
                    IsAllowSerach = false;
                    // Blocks the calling thread for 100 ms before the date list is requested.
                    Thread.Sleep(100);
                    SerachDayData();
                    if (seleteItem == null)
                    {
                        IsAllowSerach = true;
                        return;
                    }
                    // Reloads the selected day after the date list is merged, so its flags reflect
                    // the fresh IsPlan and summary values.
                    GetPDCADataByDayCommand(seleteItem);
                }
                
        }

        /// <summary>
        /// 通过日期，获取指定日计划
        /// </summary>
        /// <param name="obj">日期盛放的数据对象</param>
        private void GetPDCADataByDayCommand(PlanItemModel obj)
        {
            // Dispatcher.Invoke runs the bubble on the UI thread and waits for it, so the bubble
            // is visible before the service calls below.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                BubbleEx.Show("正在加载...", 0, 0);
            }));
            //获取工作日志设置数据
            //以前没有获取是因为之前获取时间设置需要获取两个时间【上一周、下一周】，现在只需取得上周数据即可 
            Json_PDCARule a = PDCAService.Instance.FindWorkLogSet();
            //判断总结规则

            //当前状态说明
            //0：计划任务状态
            //1：填写总结状态
            //2：总结显示状态
            int thisDayState = PDCAHelper.CheckPlanRule(obj.WebPDCAItemData.Date, a.PlanTime, a.PlanTimeEnd);

            // Only the sign of thisDayState is used in this method: a negative value marks the day
            // as overtime. IsPlan says whether the day's plan has already been submitted.
            bool isPlan = obj.WebPDCAItemData.IsPlan;
            bool IsSucceed = false;
            
            //请求此日期的数据
            var arrdata = PDCAService.Instance.FindJSTXJObRecordDetailDTOByShowDateAndGet(obj.WebPDCAItemData.Date, ref IsSucceed, !isPlan);

            // IsSucceed is filled through ref by the fetch above. The views use it to choose
            // between their normal state and ErrorView.
            bool isSend = IsSucceed;
            bool isOverTime = thisDayState < 0;
            List<PDCAPlanItemEntity> lstdata = null;
            // A null response leaves lstdata null, and both views accept null. Each row gets Index
            // arrindex+1, so rows are numbered 1..n in response order, and Convert is then called
            // on that entity.
            if (arrdata != null)    //判断当前是否有计划或总结数据
            {
                lstdata = new List<PDCAPlanItemEntity>();
                for (int arrindex = 0; arrindex < arrdata.Count; arrindex++)
                {
                    PDCAPlanItemEntity planItem = new PDCAPlanItemEntity()
                    {
                        //调整Index
                        Index = arrindex + 1
                    }.Convert(arrdata[arrindex], obj.WebPDCAItemData.Date);
                    // Every row of the day carries the same overtime flag.
                    planItem.IsOverTime = isOverTime;
                    lstdata.Add(planItem);
                }
            }
            // Forces the plan pane visible, which through the setter also hides the summary pane.
            IsShowPlan = true;
            // A submitted day always gets ShowPlanView. An unsubmitted day that is not overtime
            // gets ShowFillPlan. An unsubmitted overtime day gets the fill form only if its date
            // is on or after the day before today's item; for example, with today as day D, days D
            // and D-1 can be filled, while D-2 gets IsShowNullTip. When TodayTaskVo is null,
            // nothing is shown.
            if (isOverTime)
            {
                //当前状态是总结状态
                //显示为总结视图
                if (obj.WebPDCAItemData.IsPlan) //已经提交
                {
                    ShowPlanView(obj, lstdata, thisDayState, isSend);
                }
                else
                {
                    //只有今天或昨天才可以填写
                    if (TodayTaskVo!=null)
                    {
                        DateTime todayDate = Convert.ToDateTime(TodayTaskVo.WebPDCAItemData.Date);
                        DateTime yesterdayDate = todayDate.AddDays(-1);
                        if (Convert.ToDateTime(obj.WebPDCAItemData.Date).CompareTo(yesterdayDate)>=0)
                        {
                            ShowFillPlan(obj, lstdata, isSend);
                        }
                        else
                        {
                            obj.ItemVModel.IsShowNullTip = true;
                        }
                        
                    }

                }
            }
            else
            {
                if (obj.WebPDCAItemData.IsPlan) //已经提交
                {
                    ShowPlanView(obj, lstdata, thisDayState, isSend);
                }
                else    //可提交器
                {
                    ShowFillPlan(obj, lstdata, isSend);
                }
            }
            // The gate is reopened before the bubble is hidden, so the next refresh can start as
            // soon as this method returns.
            IsAllowSerach = true;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                BubbleEx.Hide();
            }));
        }

        /// <summary>
        /// 显示PDCA视图
        /// </summary>
        /// <param name="obj">日期数据源</param>
        /// <param name="lstdata"></param>
        /// <param name="planstate"></param>
        private void ShowPlanView(PlanItemModel obj, List<PDCAPlanItemEntity> lstdata, int planstate, bool isSucceed)
        {
            // The view state is set before the data is rebuilt, so an unsuccessful fetch still
            // fills the error view with whatever rows came back.
            if (isSucceed)
                obj.ItemVModel.OnPlanDataVModel.SetViewState(PDCAUIStatusEnum.OnPlanView);
            else
                obj.ItemVModel.OnPlanDataVModel.SetViewState(PDCAUIStatusEnum.ErrorView);

            // The old plan data is cleared, then a fresh PDCAOnPlan is filled and assigned in one
            // step below.
            obj.ItemVModel.OnPlanDataVModel.OnPlanData.ClearAllData();
            PDCAOnPlan onplandata = new PDCAOnPlan();     //当日计划数据
            onplandata.ThisDate = obj.WebPDCAItemData.Date;
            obj.ItemVModel.OnPlanDataVModel.ThisDate = obj.WebPDCAItemData.Date;
            obj.ItemVModel.OnPlanDataVModel.SummaryState = obj.WebPDCAItemData.SummaryState;
            obj.ItemVModel.OnPlanDataVModel.IsSummery = obj.WebPDCAItemData.IsSummary;
            obj.ItemVModel.OnPlanDataVModel.OnPlanData.ThisDate = obj.WebPDCAItemData.Date;
            //判断当前数据是否已删除
            int thisIndex = 1;
            // Deleted items are split into RemovePlanData and the rest are renumbered from 1, so
            // gaps left by deletions do not show. For example, items 1, 2(deleted), 3 become 1 and
            // 2. A null lstdata is treated as empty.
            foreach (PDCAPlanItemEntity tt in lstdata ?? new List<PDCAPlanItemEntity>())
            {
                if (tt.IsDeleted)
                {
                    onplandata.RemovePlanData.Add(tt);
                }
                else
                {
                    tt.Index = thisIndex++;
                    onplandata.PlanDatas.Add(tt);
                }
            }
            // New plan items may be added only while the day has no summary.
            onplandata.IsAllowAddPdca = !obj.WebPDCAItemData.IsSummary;
            obj.ItemVModel.OnPlanDataVModel.OnPlanData = onplandata;
            // Runs after the new OnPlanData is assigned, so the summary rule sees the rebuilt
            // lists.
            obj.ItemVModel.OnPlanDataVModel.RefreshSummeryRule();
        }

        /// <summary>
        /// 填写工作计划
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="lstdata"></param>
        private void ShowFillPlan(PlanItemModel obj, List<PDCAPlanItemEntity> lstdata, bool isSucceed)
        {
            // The fill form uses AddPlanView when the fetch succeeded and ErrorView otherwise.
            if (isSucceed)
                obj.ItemVModel.OnPlanDataVModel.SetViewState(PDCAUIStatusEnum.AddPlanView);
            else
                obj.ItemVModel.OnPlanDataVModel.SetViewState(PDCAUIStatusEnum.ErrorView);

            PDCAPlanControlEntiy planData = new PDCAPlanControlEntiy();
            //数据补足
            List<PDCAPlanItemEntity> arrd = new List<PDCAPlanItemEntity>();
            // Clears the previous editable plan; it is replaced by a new PDCAPlanControlEntiy at
            // the end of this method.
            obj.ItemVModel.OnPlanDataVModel.PlanData.ClearAllData();
            obj.ItemVModel.OnPlanDataVModel.SummaryState = obj.WebPDCAItemData.SummaryState;
            obj.ItemVModel.OnPlanDataVModel.ThisDate = obj.WebPDCAItemData.Date;
            if (lstdata != null)
                arrd.AddRange(lstdata);
            // Pads the editable plan to at least five rows. For example, 2 loaded items get 3
            // blank rows indexed 3, 4 and 5; with five or more items nothing is added. A null
            // lstdata gives five blank rows.
            int count = arrd.Count;
            for (int i = 5, j = count; j < i; j++)
            {
                arrd.Add(new PDCAPlanItemEntity()
                {
                    Index = j + 1
                });
            }
            // The padded list is copied into a new ObservableCollection; the entity objects
            // themselves are shared with lstdata.
            planData.ThisDayPlanData = new ObservableCollection<PDCAPlanItemEntity>(arrd);
            obj.ItemVModel.OnPlanDataVModel.PlanData = planData;
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Two handlers are registered for PDCATabSelectedChanger, so each message runs both. A
            // non-null message refreshes in the first handler and again in the second, while a
            // null message refreshes only through the second.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.PDCATabSelectedChanger, M =>
            {
                if (M != null)
                {
                    // "summaryOk" marks the selected day as summarized before the refresh;
                    // seleteItem must be non-null when this message arrives.
                    if (M == "summaryOk")
                    {
                        seleteItem.ItemVModel.OnPlanDataVModel.IsSummery = true;
                        
                    }
                    IsShowPlan = true;
                    IsShowSummary = false;
                    //刷新数据

                    RefreshData();
                }
            });
            Messenger.Default.Register<string>(this, MessengerTokenEnum.PDCATabSelectedChanger, M =>
                {
                    //绑定显示视图数据
                    RefreshData();
                });
            // Hands the created task list and the selected day's date to the summary view model,
            // then switches to the summary pane. seleteItem must already be set.
            Messenger.Default.Register<List<PDCAPlanItemEntity>>(this, MessengerTokenEnum.PDCACreateTask, M =>
            {
              //点击创建工作计划

                PdcaSummary.SetData(M,seleteItem.ItemVModel.WebPDCAItemData.Date);
                IsShowPlan = false;
                IsShowSummary = true;
            });
        }
        #endregion
    }


    /// <summary>
    /// PDCA计划项数据
    /// </summary>
    public class PDCAPlanItemViewModel : CommonModelBase
    {
        private PresentDayPlanViewModel thisPlanData;
        private PDCATaskViewModel onPlanData;
        private bool isPlan;
        private bool isGetFormerlyData;
        private bool isShowNullTip;
       
       

        /// <summary>
        /// Set by PACAViewModel for an overtime, unsubmitted day that falls before yesterday, where
        /// no form is offered.
        /// </summary>
        public bool IsShowNullTip
        {
            get { return isShowNullTip; }
            set
            {
                isShowNullTip = value;
                RaisePropertyChanged(() => IsShowNullTip);
            }
        }

        /// <summary>
        /// 当前日的计划
        /// </summary>
        public PresentDayPlanViewModel PresentDayVModel
        {
            get
            {
                return thisPlanData;
            }
            set
            {
                thisPlanData = value;
                RaisePropertyChanged(() => PresentDayVModel);
            }
        }

        /// <summary>
        /// 已计划计划
        /// </summary>
        public PDCATaskViewModel OnPlanDataVModel
        {
            // Created in Initialize; PACAViewModel writes the view state, date and plan data into
            // it for each load.
            get
            {
                return onPlanData;
            }
            set
            {
                onPlanData = value;
                RaisePropertyChanged(() => OnPlanDataVModel);
            }
        }

        /// <summary>
        /// 服务器返回的计划中当前所占用的描述
        /// </summary>
        private TaskDateVo webPDCAItemData = null;
        /// <summary>
        /// 服务器返回的计划中当前所占用的描述
        /// </summary>
        public TaskDateVo WebPDCAItemData
        {
            get
            {
                return webPDCAItemData;
            }
            // This setter raises no change notification. SerachDayData assigns it once when it
            // builds the item.
            set
            {
                webPDCAItemData = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PDCAPlanItemViewModel()
        {
            
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Starts with empty plan containers, so the ClearAllData calls in ShowPlanView and
            // ShowFillPlan always have objects to act on.
            OnPlanDataVModel = new PDCATaskViewModel();
            OnPlanDataVModel.OnPlanData = new PDCAOnPlan();
            OnPlanDataVModel.PlanData = new PDCAPlanControlEntiy();
            OnPlanDataVModel.PlanData.ThisDayPlanData = new ObservableCollection<PDCAPlanItemEntity>();
            // Subscribes to the task view model's submit-success callback, which rebuilds this
            // day's list after a submit.
            OnPlanDataVModel.SubmitPlanSucceedCommand += new PresentDayPlanViewModel.SubmitPlanSucceed(PresentDayVModel_SubmitPlanSucceedCommand);
            RegisterEvent();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
        }
        /// <summary>
        /// 数据重新提交，【包括总结、计划】
        /// </summary>
        /// <param name="list"></param>
        private void PresentDayVModel_SubmitPlanSucceedCommand(List<PDCAPlanItemEntity> list)
        {
            //重新整合数据
            OnPlanDataVModel.OnPlanData.ClearAllData();
            // webPDCAItemData must be set before a submit succeeds, or this line throws. The
            // renumbering below matches ShowPlanView: deleted rows go to RemovePlanData, and the
            // rest are numbered from 1.
            OnPlanDataVModel.ThisDate = webPDCAItemData.Date;
            int thisIndex = 1;
            foreach (PDCAPlanItemEntity tt in list)
            {
                if (tt.IsDeleted)
                {
                    OnPlanDataVModel.OnPlanData.RemovePlanData.Add(tt);
                }
                else
                {
                    tt.Index = thisIndex++;
                    OnPlanDataVModel.OnPlanData.PlanDatas.Add(tt);
                }
            }

            // After a resubmission the day is shown as not summarized.
            OnPlanDataVModel.IsSummery = false;
            // Raises a change notification named OnPlanData on the OnPlanData object so bindings
            // on it re-read the rebuilt lists.
            OnPlanDataVModel.OnPlanData.RaisePropertyChanged(() => OnPlanDataVModel.OnPlanData);
            // Marks this item's date as planned, so a later GetPDCADataByDayCommand on it takes
            // the submitted branch.
            webPDCAItemData.IsPlan = true;
        }
       
    }

}
