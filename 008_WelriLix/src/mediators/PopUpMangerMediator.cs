/*
 * The base class for popup window mediators. InitUI finds the WMbtClose and WMbtMin buttons by
 * name in the view and hooks them to close and minimise, and when the window closes, window_Closed
 * calls Dispose, which unhooks them. Subclasses that override Dispose call base.Dispose so the
 * buttons are released.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace WelriLix.mediators
{
    /// <summary>
    /// 弹出窗口调停者基类：关闭、最小化按钮，窗口关闭时释放
    /// </summary>
    public abstract class PopUpMangerMediator : MediatorBase, IDisposable
    {
        protected PopUpMangerMediator(string name, DispatcherObject ui)
            : base(name, ui)
        {
        }

        protected override void InitUI()
        {
            base.InitUI();
            // A view that is not a Window, or that lacks a button with this name, is skipped.
            var close = FindButton("WMbtClose");
            if (close != null)
            {
                close.Click += WMbtClose_Click;
            }
            var min = FindButton("WMbtMin");
            if (min != null)
            {
                min.Click += WMbtMin_Click;
            }
        }

        /// <summary>
        /// Returns null when the view is not a Window or when FindName finds no ButtonBase with
        /// that name.
        /// </summary>
        private ButtonBase FindButton(string name)
        {
            var window = _viewUI as Window;
            return window == null ? null : window.FindName(name) as ButtonBase;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        protected virtual void WMbtClose_Click(object sender, EventArgs e)
        {
            // The window is closed through CloseWindow from MediatorBase; closing it raises
            // window_Closed, which leads to Dispose.
            CloseWindow();
        }

        /// <summary>
        /// 最小化
        /// </summary>
        protected virtual void WMbtMin_Click(object sender, EventArgs e)
        {
            var window = _viewUI as Window;
            if (window != null)
            {
                window.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Dispose runs once the base has handled the close, so the handlers are removed only when
        /// the window has actually closed.
        /// </summary>
        protected override void window_Closed(object sender, EventArgs e)
        {
            base.window_Closed(sender, e);
            Dispose();
        }

        /// <summary>
        /// 释放按钮事件
        /// </summary>
        public virtual void Dispose()
        {
            // The buttons are looked up again by name, so they are unhooked only if the view still
            // finds them.
            var close = FindButton("WMbtClose");
            if (close != null)
            {
                close.Click -= WMbtClose_Click;
            }
            var min = FindButton("WMbtMin");
            if (min != null)
            {
                min.Click -= WMbtMin_Click;
            }
        }
    }
}
