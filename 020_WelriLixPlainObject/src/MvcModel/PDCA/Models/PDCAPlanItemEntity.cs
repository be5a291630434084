/*
 * Models one plan task as a bindable item. Every setter stores its field and raises
 * PropertyChanged with the property's name, even when the value is unchanged, so a single Convert
 * call fires about twenty notices. Convert fills an existing item from a JSTXJObRecordDetailDTO
 * and returns that same instance, deriving IsOnPlanschedule, IsCompleteState and the full reminder
 * timestamp TipShowTime from the raw values. Clone gives a shallow copy with no subscribers.
 */
using System.ComponentModel;

namespace WelriLix.PlainObject.MvcModel.PDCA.Models
{
    /// <summary>
    /// 工作计划中的一项任务
    /// </summary>
    public class PDCAPlanItemEntity : INotifyPropertyChanged
    {
        private string id;
        private string taskId;
        private int index;
        private string taskName;
        private bool isModify;
        private bool isUrgent;
        private bool isImportant;
        /// <summary>
        /// Convert derives this from completeState. Setting either property afterwards does not
        /// update the other.
        /// </summary>
        private bool isCompleteState;
        private int? completeState;
        private bool isDeleted;
        private double? consumptionTime;
        private double? actualConsumptionTime;
        private bool? isTooltip;
        private string toolTipTime;
        private string tipShowTime;
        private string xtbgProjectId;
        private string xtgbAssId;
        /// <summary>
        /// Convert derives this from planning. The two setters do not keep each other in step.
        /// </summary>
        private bool isOnPlanschedule;
        private string planning;
        private bool isOverTime;
        private int? taskType;
        private bool? synchro;
        private bool isShowAddPDCAControl;
        private bool isSelect;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 服务端的Id，未保存时为空
        /// </summary>
        public string Id { get { return id; } set { id = value; OnPropertyChanged("Id"); } }

        public string TaskId { get { return taskId; } set { taskId = value; OnPropertyChanged("TaskId"); } }

        /// <summary>
        /// 第几项任务
        /// </summary>
        public int Index { get { return index; } set { index = value; OnPropertyChanged("Index"); } }

        public string TaskName { get { return taskName; } set { taskName = value; OnPropertyChanged("TaskName"); } }

        /// <summary>
        /// 是否可以修改任务内容
        /// </summary>
        public bool IsModify { get { return isModify; } set { isModify = value; OnPropertyChanged("IsModify"); } }

        public bool IsUrgent { get { return isUrgent; } set { isUrgent = value; OnPropertyChanged("IsUrgent"); } }

        public bool IsImportant { get { return isImportant; } set { isImportant = value; OnPropertyChanged("IsImportant"); } }

        public bool IsCompleteState { get { return isCompleteState; } set { isCompleteState = value; OnPropertyChanged("IsCompleteState"); } }

        /// <summary>
        /// 1 未完成，2 完成，3 任务取消
        /// </summary>
        public int? CompleteState { get { return completeState; } set { completeState = value; OnPropertyChanged("CompleteState"); } }

        public bool IsDeleted { get { return isDeleted; } set { isDeleted = value; OnPropertyChanged("IsDeleted"); } }

        /// <summary>
        /// 计划耗用工时
        /// </summary>
        public double? ConsumptionTime { get { return consumptionTime; } set { consumptionTime = value; OnPropertyChanged("ConsumptionTime"); } }

        /// <summary>
        /// 实际耗用工时
        /// </summary>
        public double? ActualConsumptionTime { get { return actualConsumptionTime; } set { actualConsumptionTime = value; OnPropertyChanged("ActualConsumptionTime"); } }

        /// <summary>
        /// 是否到时提醒
        /// </summary>
        public bool? IsTooltip { get { return isTooltip; } set { isTooltip = value; OnPropertyChanged("IsTooltip"); } }

        /// <summary>
        /// 提醒时间（时:分）
        /// </summary>
        public string ToolTipTime { get { return toolTipTime; } set { toolTipTime = value; OnPropertyChanged("ToolTipTime"); } }

        /// <summary>
        /// 提醒的日期和时间
        /// </summary>
        public string TipShowTime { get { return tipShowTime; } set { tipShowTime = value; OnPropertyChanged("TipShowTime"); } }

        public string XtbgProjectId { get { return xtbgProjectId; } set { xtbgProjectId = value; OnPropertyChanged("XtbgProjectId"); } }

        public string XtgbAssId { get { return xtgbAssId; } set { xtgbAssId = value; OnPropertyChanged("XtgbAssId"); } }

        /// <summary>
        /// 是否事先计划（否则为延后登记）
        /// </summary>
        public bool IsOnPlanschedule { get { return isOnPlanschedule; } set { isOnPlanschedule = value; OnPropertyChanged("IsOnPlanschedule"); } }

        /// <summary>
        /// 1 事先计划，2 延后登记
        /// </summary>
        public string Planning { get { return planning; } set { planning = value; OnPropertyChanged("Planning"); } }

        public bool IsOverTime { get { return isOverTime; } set { isOverTime = value; OnPropertyChanged("IsOverTime"); } }

        public int? TaskType { get { return taskType; } set { taskType = value; OnPropertyChanged("TaskType"); } }

        public bool? Synchro { get { return synchro; } set { synchro = value; OnPropertyChanged("Synchro"); } }

        /// <summary>
        /// 该项是“添加任务”的占位项
        /// </summary>
        public bool IsShowAddPDCAControl { get { return isShowAddPDCAControl; } set { isShowAddPDCAControl = value; OnPropertyChanged("IsShowAddPDCAControl"); } }

        /// <summary>
        /// 是否选中（提交计划时只提交选中的任务）
        /// </summary>
        public bool IsSelect { get { return isSelect; } set { isSelect = value; OnPropertyChanged("IsSelect"); } }

        /// <summary>
        /// “添加任务”占位项的提交命令
        /// </summary>
        public System.Windows.Input.ICommand SubmitPlanCommand { get; set; }

        /// <summary>
        /// 用服务端的任务明细填充本项，thisDate 是任务所在的日期（yyyy-MM-dd）
        /// </summary>
        public PDCAPlanItemEntity Convert(JSTXJObRecordDetailDTO dto, string thisDate)
        {
            // Index, IsSelect, IsOverTime, IsShowAddPDCAControl and SubmitPlanCommand are not set
            // here and keep whatever the item already held. A nonzero Id is kept as its decimal
            // text; for example, 57 becomes "57".
            Id = dto.Id == 0 ? string.Empty : dto.Id.ToString();
            TaskId = dto.TaskId;
            TaskName = dto.TaskName;
            IsUrgent = dto.IsUrgent;
            IsImportant = dto.IsImportant;
            XtbgProjectId = dto.XtbgProjectId;
            XtgbAssId = dto.XtgbAssId;
            Planning = dto.Planning;
            // Only the exact string "1" sets true. "2", null or any other value sets false.
            IsOnPlanschedule = dto.Planning == "1";
            // A null Remind passes through as null rather than becoming false.
            IsTooltip = dto.Remind;
            ToolTipTime = dto.RemindTime;
            // Joins the plan date and the reminder time with one space. For a date D and
            // RemindTime "09:30" this gives "D 09:30". A null RemindTime gives "D " with a
            // trailing space, because string.Format writes null as empty.
            TipShowTime = string.Format("{0} {1}", thisDate, dto.RemindTime);
            ConsumptionTime = dto.ConsumptionTime;
            ActualConsumptionTime = dto.ActualConsumptionTime;
            TaskType = dto.TaskType;
            CompleteState = dto.CompleteState;
            // Only state 2 sets the flag. States 1, 3 and null give false, because comparing a
            // null int? with 2 yields false rather than throwing.
            IsCompleteState = dto.CompleteState == 2;
            IsDeleted = dto.Del;
            IsModify = dto.Modify;
            Synchro = dto.Synchro;
            // Returns this instance so the call can be chained, as in new
            // PDCAPlanItemEntity().Convert(dto, date).
            return this;
        }

        /// <summary>
        /// 复制一份，副本不带原对象的事件订阅
        /// </summary>
        public PDCAPlanItemEntity Clone()
        {
            // MemberwiseClone copies every field as-is. Strings and the SubmitPlanCommand
            // reference are shared with the original, and the PropertyChanged delegate is copied
            // too.
            var copy = (PDCAPlanItemEntity)MemberwiseClone();
            // Without this line, edits to the copy would fire handlers subscribed to the original,
            // such as a view bound to it. The original keeps its own subscribers.
            copy.PropertyChanged = null;
            return copy;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
