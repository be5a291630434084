/*
 * Shows modal MessagePopup dialogs and reports which button closed them. Each method builds the
 * popup inside a synchronous Dispatcher.Invoke, so a caller on a background thread blocks until
 * the user answers. The captured result is also written before the method returns. The two bool
 * methods use the application dispatcher and center on the given window, or on the screen when it
 * is null. The MessageBoxResult overload uses the window's own dispatcher, so it needs a non-null
 * window, and it returns the raw result after handing focus back to that window.
 */
using System;
using System.Windows;

namespace WelriLix.mvc.Common.Dialog
{
    /// <summary>
    /// 对话框辅助类
    /// </summary>
    class DialogHelper
    {
        /// <summary>
        /// 确认操作（默认）
        /// </summary>
        /// <param name="window"></param>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="okButtonStr"></param>
        /// <param name="cancelButtonStr"></param>
        /// <returns></returns>
        static internal bool ShowDialogResult(Window window, string text, string caption, string okButtonStr, string cancelButtonStr)
        {
            var isTrue = false;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MessagePopup dlg = new MessagePopup(text, caption, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                dlg.SetButtonContent(okButtonStr, cancelButtonStr);
                
                // Without an owner there is nothing to center on, so the popup falls back to the
                // middle of the screen.
                if (window != null)
                {
                    dlg.Owner = window;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                // Blocks until the popup closes. Only OK counts as confirmation, so Cancel or
                // closing the popup gives false.
                var messageResult = dlg.ShowDialog();

                dlg = null;

                isTrue = messageResult == MessageBoxResult.OK;
            }));

            return isTrue;
        }

        /// <summary>
        /// 确认操作
        /// </summary>
        /// <param name="window"></param>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <param name="okButtonStr"></param>
        /// <returns></returns>
        static internal bool ShowDialog(Window window, string text, string caption = "提示", string okButtonStr = null)
        {
            var isTrue = false;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MessagePopup dlg = new MessagePopup(text, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // No cancel text is passed because this popup is built with an OK button only.
                dlg.SetButtonContent(okButtonStr, null);
                
                if (window != null)
                {
                    dlg.Owner = window;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                var messageResult = dlg.ShowDialog();

                dlg = null;

                // With only an OK button, closing the popup any other way still returns false.
                isTrue = messageResult == MessageBoxResult.OK;
            }));

            return isTrue;
        }

        /// <summary>
        /// 从顶层窗体确认操作
        /// </summary>
        /// <param name="window"></param>
        /// <param name="text"></param>
        /// <param name="caption"></param>
        /// <returns></returns>
        static internal MessageBoxResult ShowDialogResult(Window window, string text, string caption)
        {
            // Holds whatever the popup returns; it stays None only if nothing else is assigned.
            MessageBoxResult dlg = MessageBoxResult.None;

            // Dereferences window directly, so a null window throws here, unlike the two overloads
            // above.
            window.Dispatcher.Invoke(new Action(() =>
            {
                MessagePopup dialog = new MessagePopup(text, caption, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk)
                {
                    Owner = window,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                dlg = dialog.ShowDialog();

                // Gives keyboard focus back to the owner once the modal popup is gone.
                window.Focus();

                dialog = null;
            }));


            return dlg;
        }
    }
}
