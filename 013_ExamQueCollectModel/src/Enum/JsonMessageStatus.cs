/*
 * Two-valued result code of interface replies, stored as 0 or 1.
 */
namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 接口返回状态，1为成功
    /// </summary>
    public enum JsonMessageStatus
    {
        Error = 0,
        Success = 1
    }
}
