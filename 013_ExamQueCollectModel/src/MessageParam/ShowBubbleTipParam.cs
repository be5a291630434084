/*
 * Carries a bubble tip's message, the view it is meant for, and a free-form tag.
 */
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Model.MessageParam
{
    public class ShowBubbleTipParam
    {
        public ViewControlType ViewControlType { get; set; }
        public string Message { get; set; }
        public object Tag { get; set; }
    }
}
