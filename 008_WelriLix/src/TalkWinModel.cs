/*
 * Shakes a window around its current position, first restoring it to Normal if it is minimized,
 * and then puts it back where it started. The single static method is self-contained and shares no
 * state.
 */
using System.Threading;
using System.Windows;

namespace WelriLix
{
    public class TalkWinModel
    {
        public static void ShakeWindow(Window talkWindow)
        {
            if (talkWindow.WindowState == WindowState.Minimized)
            {
                talkWindow.WindowState = WindowState.Normal;
            }
            int triggers = 0;
            double orig_x = talkWindow.Left;
            double orig_y = talkWindow.Top;
            double offset_low_x = orig_x - 2;
            double offset_high_x = orig_x + 2;
            double offset_low_y = orig_y - 2;
            double offset_high_y = orig_y + 2;

            // Five cycles of a 2-unit jump up-left and then down-right, with a 50 ms pause after
            // each move, block the calling thread for about 500 ms.
            for (; triggers < 5; triggers++)
            {
                talkWindow.Left = offset_low_x;
                talkWindow.Top = offset_low_y;
                Thread.Sleep(50);
                talkWindow.Left = offset_high_x;
                talkWindow.Top = offset_high_y;
                Thread.Sleep(50);
            }
            talkWindow.Left = orig_x;
            talkWindow.Top = orig_y;
        }
    }
}
