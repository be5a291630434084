/*
 * Runs work on the WPF dispatcher: DoEvents pumps the current thread's queue until waiting work
 * above Background priority has run, while Invoke and BeginInvoke hand an action to the
 * application's dispatcher, waiting for it or only queueing it.
 */
using System;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Threading;

namespace WelriLix.mvc.Common.ClassInfo
{
    /// <summary>
    /// 用于强制界面刷新
    /// </summary>
    public class DispatcherHelper
    {
        /// <summary>
        /// 强制刷新界面
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            // ExitFrames is queued at Background priority, so it runs only after higher-priority
            // items and then ends the nested loop started by PushFrame.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
            // PushFrame throws InvalidOperationException when the dispatcher cannot process
            // messages, and DoEvents then simply returns.
            try { Dispatcher.PushFrame(frame); }
            catch (InvalidOperationException) { }
        }

        private static object ExitFrames(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }

        /// <summary>
        /// 主线程执行调用
        /// </summary>
        /// <param name="action"></param>
        public static void Invoke(System.Action action)
        {
            // When Application.Current is null, the action is skipped without error.
            var thread = Application.Current?.Dispatcher;
            thread?.Invoke(action);
        }

        /// <summary>
        /// 主线程执行调用
        /// </summary>
        /// <param name="action"></param>
        public static void BeginInvoke(System.Action action)
        {
            var thread = Application.Current?.Dispatcher;
            thread?.BeginInvoke(action);
        }
    }
}
