/*
 * Holds dialog text, a caption and two button labels, plus a boolean Result.
 */
namespace WelriLix.PlainObject.Common
{
    public class ShowMessageResultParam
    {
        public string Text { get; set; }
        public string Caption { get; set; }
        public string OkButtonStr { get; set; }
        public string CancelButtonStr { get; set; }
        public bool Result { get; set; }
    }
}
