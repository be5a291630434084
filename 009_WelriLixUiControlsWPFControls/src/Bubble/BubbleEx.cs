using GalaSoft.MvvmLight.Messaging;

namespace WelriLix.PlainObject.MvcModel.Bubble
{
    /// <summary>
    /// Shows or hides the main window's bubble tip. The main window listens for the "ShowBubble"
    /// and "HideBubble" messages.
    /// </summary>
    public static class BubbleEx
    {
        /// <summary>
        /// type is the tip style; activeTime is how many milliseconds the tip stays, a negative
        /// value keeps it until Hide.
        /// </summary>
        public static void Show(string text, int type, int activeTime)
        {
            Messenger.Default.Send(new BubbleMsg { Text = text, Type = type, ActiveTime = activeTime }, "ShowBubble");
        }

        public static void Hide()
        {
            Messenger.Default.Send(string.Empty, "HideBubble");
        }
    }
}
