using System;
using System.Diagnostics;
using System.Management;

namespace WelriLix
{
    /// <summary>
    /// 以管理员身份启动时，经资源管理器重新启动前的处理
    /// </summary>
    public class ChangeExeNameHelper
    {
        /// <summary>
        /// 父进程名；取不到时返回 null
        /// </summary>
        public static string GetParentProcessName()
        {
            try
            {
                // Any failure, such as no matching row or a parent that has already exited, lands
                // in the catch and returns null.
                var currentId = Process.GetCurrentProcess().Id;
                string query = $"SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {currentId}";
                var searcher = new ManagementObjectSearcher("root\\CIMV2", query);
                var first = searcher.Get().GetEnumerator();
                first.MoveNext();
                var parentId = (uint)first.Current["ParentProcessId"];
                var parent = Process.GetProcessById((int)parentId);
                return parent?.ProcessName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// What this renamed before the relaunch is unknown: nothing in the code (its caller, the
        /// updater's moves, the settings) names the exe it would rename, so it does nothing.
        /// </summary>
        public void ChangeExeName()
        {
        }
    }
}
