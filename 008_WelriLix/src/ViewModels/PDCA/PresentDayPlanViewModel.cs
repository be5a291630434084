/*
 * Edits and submits the plan for one day. Initialize loads the persisted screen-tip setting and
 * wires OpenTipCommand, which writes the choice back to local settings. SubmitPlanCommand turns
 * the selected, named rows plus the removed rows into JSON records and sends them for ThisDate. It
 * then reads that day back from the service, converts the records to entities and hands them to
 * SubmitPlanSucceedCommand subscribers before broadcasting refresh messages. Feedback goes through
 * bubble tips, and the bool result tells the caller whether the submit went through.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.Common.Common.PDCA;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel.Bubble;
using WelriLix.PlainObject.MvcModel.PDCA;
using WelriLix.PlainObject.MvcModel.PDCA.Models;
using WelriLix.Services.PDCA;
using WelriLix.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using WelriLix.proxys;
using Newtonsoft.Json;

namespace WelriLix.ViewModels.PDCA
{
    /// <summary>
    /// 功能:[当天计划]
    /// </summary>
    public class PresentDayPlanViewModel : CommonModelBase
    {
        #region 属性 

        /// <summary>
        /// Subscribers receive the entities read back after a successful submit; since the event is
        /// invoked directly, at least one handler must be attached before a submit succeeds.
        /// </summary>
        public delegate void SubmitPlanSucceed(List<PDCAPlanItemEntity> list);

        public event SubmitPlanSucceed SubmitPlanSucceedCommand;
        private PDCAPlanControlEntiy planData = new PDCAPlanControlEntiy();
        public PDCAPlanControlEntiy PlanData
        {
            get
            {
                return planData;
            }
            set
            {
                planData = value;
                RaisePropertyChanged(() => PlanData);
            }
        }

        /// <summary>
        /// Day being planned, as a yyyy-MM-dd string; it keys the submit and the read-back and is
        /// compared with today's date to decide on the today refresh. It raises no change
        /// notification.
        /// </summary>
        private string thisDate;
        public string ThisDate
        {
            get
            {
                return thisDate;
            }
            set
            {
                thisDate = value;
            }
        }
        /// <summary>
        /// 屏幕提示是否显示
        /// </summary>
        private bool _isShowTip = true;
        public bool IsShowTip
        {
            get
            {
                return _isShowTip;
            }
            set
            {
                Set(ref _isShowTip, value);
            }
        }
        /// <summary>
        /// 是否开启屏幕提示
        /// </summary>
        public ICommand OpenTipCommand { get; private set; }


        private bool isAllowSearch = true;

        public bool IsAllowSearch
        {
            get { return isAllowSearch; }
            set { isAllowSearch = value; RaisePropertyChanged(() => IsAllowSearch); }
        }

        #endregion

        #region 方法

        protected override void Initialize()
        {
            base.Initialize();
            string config = LocalSettingProxy.GetInstance().PDCAShowTip;
            // A missing or empty setting counts as "1", so the tip is shown by default; any value
            // other than "1" hides it.
            if (string.IsNullOrEmpty(config))
            {
                config = "1";
            }
            IsShowTip = config == "1";
            RegisterEvent();
        }

        protected override void RegisterEvent()
        {
            // The int command parameter is passed to OpenTip as the on/off value.
            OpenTipCommand = new RelayCommand<int>(OpenTip);
        }



        /// <summary>
        /// 提交计划 
        /// </summary>
        public bool SubmitPlanCommand()
        {
            if (PlanData != null && PlanData.ThisDayPlanData != null)
            {
                int count = PlanData.ThisDayPlanData.Count;
                //把不是空格的数据找出来后再提交
                List<PDCAPlanItemEntity> Data = PlanData.ThisDayPlanData
                    .Where(M => !string.IsNullOrEmpty(M.TaskName) && !M.IsDeleted&& M.IsSelect).ToList();
                if (Data.Count <= 0)
                {
                    this.ShowBubblingTip("请至少输入一项任务", BubbleType.Error, 2000);
                    return false;
                }

                // The loading bubble is closed by BubbleEx.Hide only on the success path.
                this.ShowBubblingTip("正在提交...", BubbleType.Loading, 2000);
                // The plan-rule result for this day and the configured plan time window is kept as
                // a string; a value of "-1" later marks every read-back entity as overtime.
                string Planning = PDCAHelper.CheckPlanRule(ThisDate,PDCAService.Instance.FindWorkLogSet().PlanTime,PDCAService.Instance.FindWorkLogSet().PlanTimeEnd).ToString();
                List<JSTXJObRecordDetailDTO> jSTXJObRecordDetailDTOList = new List<JSTXJObRecordDetailDTO>();

                //除了增加的任务还要把删除的任务也上传
                List<PDCAPlanItemEntity> alltask = new List<PDCAPlanItemEntity>();
                alltask.AddRange(Data);
                // Removed rows are appended so the server receives deletions; each one's own
                // IsDeleted value is sent as Del.
                alltask.AddRange(PlanData.RemoveData);
                foreach (var task in alltask)
                {
                    var tsak = new JSTXJObRecordDetailDTO
                    {
                        TaskId = task.TaskId,
                        IsImportant = task.IsImportant,
                        TaskName = task.TaskName,
                        IsUrgent = task.IsUrgent,
                        XtbgProjectId = task.XtbgProjectId,
                        XtgbAssId = task.XtgbAssId,
                        Planning = Planning,
                        Remind = task.IsTooltip
                    };
                    jSTXJObRecordDetailDTOList.Add(tsak);
                    var time = (double)task.ConsumptionTime;
                    if(task.ToolTipTime != null)
                    {
                        tsak.RemindTime = task.ToolTipTime.ToString();
                    }
                    tsak.ActualConsumptionTime = task.ActualConsumptionTime;
                    tsak.RemindTime = task.ToolTipTime;
                    tsak.ConsumptionTime = time;
                    tsak.Planning = Planning;
                    tsak.TaskType = task.TaskType;
                    tsak.CompleteState = task.CompleteState;
                    tsak.Del = task.IsDeleted;
                    tsak.Modify = task.IsModify;
                    tsak.Synchro = task.Synchro;
                }
                // All records go in one JSON array in a single call; a null response or any Status
                // other than 1 is treated as failure.
                string submitJson = JsonConvert.SerializeObject(jSTXJObRecordDetailDTOList);
                var resp = PDCAService.Instance.CreateOrModifyPlan(ThisDate, submitJson);
                if (resp == null || resp.Status != 1)
                {
                    this.ShowBubblingTip("提交失败！", BubbleType.Error, 2000);
                    return false;
                }
                else
                {
                    bool succcess = false;
                    // The day is re-read from the service so subscribers get the stored records
                    // rather than the edited rows.
                    List<JSTXJObRecordDetailDTO> list =  PDCAService.Instance.FindJSTXJObRecordDetailDTOByShowDateAndGet(thisDate,ref succcess);
                    if (succcess == false)
                    {
                        Console.WriteLine("ERROR:LoadToday方法返回异常######################行92！");
                    }
                    bool IsOverTime = Planning == "-1";
                    List<PDCAPlanItemEntity> listEntity = new List<PDCAPlanItemEntity>();
                    // If the read-back fails and returns null, it is treated as an empty list.
                    foreach(var item in list ?? new List<JSTXJObRecordDetailDTO>())
                    {
                        // Each record is converted with the plan date and flagged with the shared
                        // overtime result.
                        PDCAPlanItemEntity entity = new PDCAPlanItemEntity().Convert(item,ThisDate);
                        entity.IsOverTime = IsOverTime;
                        listEntity.Add(entity);
                    }
                    SubmitPlanSucceedCommand.Invoke(listEntity);
                    BubbleEx.Hide();
                    // Only a plan for today sends RefreshTodayPDCAData, which makes
                    // PDCATodayNoteViewModel reload its list; GetOnPDCADataCompleted is sent after
                    // every successful submit.
                    if (thisDate.Equals(DateTime.Now.ToString("yyyy-MM-dd")))
                    {
                        Messenger.Default.Send<string>("RefreshPDCAData", MessengerTokenEnum.RefreshTodayPDCAData);
                    }
                    Messenger.Default.Send<string>(null, MessengerTokenEnum.GetOnPDCADataCompleted);
                    return true;
                }
            }
            else
            {
                // Null plan data or a null row list gets the same message as an empty selection.
                this.ShowBubblingTip("请至少输入一项任务", BubbleType.Error, 2000);
                return false;
            }
        }

        /// <summary>
        /// 是否开启屏幕提示
        /// </summary>
        private void OpenTip(int isopen)
        {
            // Only 1 turns the tip on; the value is stored as its decimal string, which Initialize
            // reads on a later load.
            IsShowTip = isopen == 1;
            LocalSettingProxy.GetInstance().PDCAShowTip = $"{isopen}";
        }

        #endregion
    }
}
