/*
 * Carries a dialog's title, text, remark and button labels, plus the view it belongs to. The
 * shorter constructors chain into the five-argument one and fill skipped strings with
 * string.Empty.
 */
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Model.MessageParam
{
    public class ShowDialogParam
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Remark { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        /// <summary>
        /// Every constructor sets this to false, so it reads false until something assigns it.
        /// </summary>
        public bool IsOk { get; set; }
        /// <summary>
        /// No constructor sets this, so it starts as ChildQuestionView, the enum's zero value.
        /// </summary>
        public ViewControlType ViewControlType { get; set; }

        public ShowDialogParam(string title,string text)
            :this(title,text,string.Empty)
        { }

        public ShowDialogParam(string title, string text,string remark)
            :this(title,text,remark,string.Empty,string.Empty)
        { }

        /// <summary>
        /// With four strings the last two are button labels, so ("a","b","c","d") gives OkText "c",
        /// CancelText "d" and an empty Remark.
        /// </summary>
        public ShowDialogParam(string title, string text, string okText, string cancelText)
            :this(title,text,string.Empty,okText,cancelText)
        { }

        public ShowDialogParam(string title,string text,string remark,string okText,string cancelText)
        {
            Title = title;
            Text = text;
            Remark = remark;
            OkText = okText;
            CancelText = cancelText;
            IsOk = false;
        }
    }
}
