/*
 * Carries one plan task in the server's format. PDCAPlanItemEntity.Convert copies it into the
 * bindable item: Id 0 becomes an empty string, Planning "1" sets IsOnPlanschedule, and
 * CompleteState 2 sets IsCompleteState.
 */
namespace WelriLix.PlainObject.MvcModel.PDCA
{
    /// <summary>
    /// 工作计划任务明细（提交到服务端的格式）
    /// </summary>
    public class JSTXJObRecordDetailDTO
    {
        /// <summary>
        /// Convert reads 0 as an unsaved task and gives the item an empty Id.
        /// </summary>
        public int Id { get; set; }

        public string TaskId { get; set; }

        public string TaskName { get; set; }

        public bool IsUrgent { get; set; }

        public bool IsImportant { get; set; }

        public string XtbgProjectId { get; set; }

        public string XtgbAssId { get; set; }

        /// <summary>
        /// 1 事先计划，2 延后登记
        /// </summary>
        public string Planning { get; set; }

        public bool? Remind { get; set; }

        public string RemindTime { get; set; }

        /// <summary>
        /// 计划耗用工时
        /// </summary>
        public double? ConsumptionTime { get; set; }

        /// <summary>
        /// 实际耗用工时
        /// </summary>
        public double? ActualConsumptionTime { get; set; }

        public int? TaskType { get; set; }

        /// <summary>
        /// 1 未完成，2 完成，3 任务取消
        /// </summary>
        public int? CompleteState { get; set; }

        public bool Del { get; set; }

        public bool Modify { get; set; }

        public bool? Synchro { get; set; }
    }
}
