/*
 * Shared window helpers for the views. RegisterWindow wires a window to its CommonModelBase data
 * object: the model can close the window, can veto a close, and is told when the close has
 * finished, after which the data object is cleaned up. It can also let a left-button press drag
 * the window. The other helpers find a descendant in the visual tree, keep a single instance of a
 * window open, and show a dialog centred over the other window that is active.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace WelriLix.Views
{
    /// <summary>
    /// 窗口公共方法
    /// </summary>
    public static class CommonWindowBase
    {
        /// <summary>
        /// 注册窗口：可拖动时按下左键拖动窗口；关闭时清理其数据对象
        /// </summary>
        public static void RegisterWindow(Window window, bool canDragMove)
        {
            if (canDragMove)
            {
                window.MouseLeftButtonDown += (sender, e) =>
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        try
                        {
                            // DragMove throws InvalidOperationException when the left button is no
                            // longer down by the time it runs; that case is ignored, so a quick
                            // click does nothing.
                            window.DragMove();
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    }
                };
            }
            window.DataContextChanged += (sender, e) =>
            {
                var model = e.NewValue as WelriLix.ViewModels.Common.CommonModelBase;
                if (model != null)
                {
                    // Each new CommonModelBase data context gets a CloseAction that closes this
                    // window through its Dispatcher, so the model can trigger the close from
                    // another thread.
                    model.CloseAction = () => window.Dispatcher.Invoke(window.Close);
                }
            };
            window.Closing += (sender, e) =>
            {
                var model = window.DataContext as WelriLix.ViewModels.Common.CommonModelBase;
                // When the model's Closing returns false, the close is cancelled and the window
                // stays open.
                if (model != null && !model.Closing())
                {
                    e.Cancel = true;
                }
            };
            // After the window has closed, the current data context is first told the close
            // completed and is then cleaned up if it implements ICleanup.
            window.Closed += (sender, e) =>
            {
                (window.DataContext as WelriLix.ViewModels.Common.CommonModelBase)?.CloseCompleted();
                (window.DataContext as ICleanup)?.Cleanup();
            };
        }

        /// <summary>
        /// 是否在设计器中
        /// </summary>
        public static bool IsInDesignMode(DependencyObject element)
        {
            return DesignerProperties.GetIsInDesignMode(element);
        }

        /// <summary>
        /// 查找第一个指定类型的子元素
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                // Depth-first search: a child is tested before its descendants, and its
                // descendants before its later siblings; null comes back when nothing matches or
                // obj is null.
                var found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// 只打开一个窗口：已打开则激活，否则新建并显示，关闭时回调
        /// </summary>
        public static T OpenOnlyOneWindow<T>(T window, Func<T> create, Action closed) where T : Window
        {
            // An existing window is only brought to the front; create and closed are not used in
            // that case.
            if (window != null)
            {
                window.Activate();
                return window;
            }
            window = create();
            // The callback runs after this window closes, so the caller can reset the reference it
            // passes in on the next call.
            window.Closed += (sender, e) => closed?.Invoke();
            window.Show();
            return window;
        }

        /// <summary>
        /// 以当前激活窗口为所有者模态显示
        /// </summary>
        public static bool? ShowDialogOnOwner(Window window)
        {
            // The owner is the first active application window other than the dialog itself; with
            // no active window or no Application, the dialog opens without an owner.
            var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window);
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // Blocks until the window closes and returns its DialogResult.
            return window.ShowDialog();
        }
    }
}
