/*
 * Shakes a given window in place: it restores the window if minimized, moves it 2 units diagonally
 * back and forth five times with 50 ms pauses, then returns it to its starting position.
 */
using agsXMPP;
using WelriLix.core;
using WelriLix.Model;
using System.Windows.Controls;

using System.Windows;
using System.Threading;
using agsXMPP.protocol.extensions.filetransfer;
using WelriLix.common;


using WelriLix.Ui.Controls.WPF.Controls.ImageInfo;
using WelriLix.Ui.Controls.WPF.ImageInfo;
using WelriLix.PlainObject.FileTrans;
using agsXMPP.protocol.client;
using WelriLix.util;
using WelriLix.Views.Share;
using WelriLix.Model.FileDownload;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.mvc.ViewModel.MAlert;
using WelriLix.mvc.core;
using WelriLix.mediators;
using WelriLix.Views.ChatHistory;
using WelriLix.mvc.Events;
using WelriLix.Views.MAlert;

namespace WelriLix
{
    public class TalkWinModel
    {
        /// <summary>
        /// Blocks the calling thread for about 500 ms across ten 50 ms sleeps, and must be called
        /// on the window's owning thread because WPF checks access on Left, Top and WindowState.
        /// </summary>
        public static void ShakeWindow(Window talkWindow)
        {
            if (talkWindow.WindowState == WindowState.Minimized)
            {
                talkWindow.WindowState = WindowState.Normal;
            }
            int i = 0;
            double left = talkWindow.Left;
            double top = talkWindow.Top;
            // Starting from Left 100 and Top 50, the window alternates between (98, 48) and (102,
            // 52).
            double left1 = left - 2;
            double left2 = left + 2;
            double top1 = top - 2;
            double top2 = top + 2;
            for (; i < 5; i++)
            {
                talkWindow.Left = left1;
                talkWindow.Top = top1;
                Thread.Sleep(50);
                talkWindow.Left = left2;
                talkWindow.Top = top2;
                Thread.Sleep(50);
            }
            // The saved position is restored, so the shake leaves no net offset.
            talkWindow.Left = left;
            talkWindow.Top = top;
        }
    }
}
