/*
 * Static facade over log4net. Overloads without a Type write to one logger named after LogHelper,
 * while those taking a Type fetch a logger for that type. The level is fixed by the method chosen,
 * or by the LogLevel argument in SaveLogInfo, which maps it to the matching log4net call.
 */
using log4net;
using System;

namespace WelriLix.Common
{
    /// <summary>
    /// 日志助手类，写入log4net（配置由程序启动时读取）
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// 日志级别
        /// </summary>
        public enum LogLevel
        {
            Debug,
            Info,
            Warn,
            Error,
            /// <summary>
            /// The upper-case aliases share values with the first four members, so Exception and
            /// ERROR both equal Error and reach the same switch case.
            /// </summary>
            DEBUG = Debug,
            INFO = Info,
            NORMAL = Info,
            ERROR = Error,
            Exception = Error,
        }

        private static readonly ILog defaultLog = LogManager.GetLogger(typeof(LogHelper));

        public static void WriteLog(string msg)
        {
            defaultLog.Info(msg);
        }

        public static void WriteLog(string msg, Exception ex)
        {
            defaultLog.Error(msg, ex);
        }

        public static void WriteLog(Type type, string msg)
        {
            LogManager.GetLogger(type).Info(msg);
        }

        public static void WriteLog(Type type, Exception ex)
        {
            LogManager.GetLogger(type).Error(string.Empty, ex);
        }

        public static void SaveLogInfo(Type type, string msg, LogLevel level = LogLevel.Info)
        {
            ILog log = LogManager.GetLogger(type);
            switch (level)
            {
                case LogLevel.Debug:
                    log.Debug(msg);
                    break;
                case LogLevel.Warn:
                    log.Warn(msg);
                    break;
                case LogLevel.Error:
                    log.Error(msg);
                    break;
                // Info and every other value, including the INFO and NORMAL aliases and
                // out-of-range casts, log at Info level.
                default:
                    log.Info(msg);
                    break;
            }
        }

        public static void Info(string msg)
        {
            defaultLog.Info(msg);
        }

        public static void Error(Exception ex)
        {
            defaultLog.Error(string.Empty, ex);
        }

        public static void Error(string msg, Exception ex)
        {
            defaultLog.Error(msg, ex);
        }
    }
}
