/*
 * Wraps log4net for the program. Configure points the repository's first rolling file appender, or
 * a new daily one when there is none, at a per-user log folder. Info and both Error overloads name
 * their logger after the class that called them, which GetLog finds through the stack, while
 * WriteLog takes that type from its argument.
 */
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository;
using System;
using System.Linq;

namespace Reloader.Common
{
    public class LogHelper
    {
        /// <summary>
        /// Points the first appender at "{dir}log\{userNo}\"; dir must already end in a path
        /// separator. With no appender configured, a daily rolling file appender is set up there.
        /// </summary>
        public static void Configure(string dir, string userNo)
        {
            ILoggerRepository logRepository = LogManager.GetRepository();
            IAppender[] appenders = logRepository.GetAppenders();
            RollingFileAppender rollingAppender = appenders.FirstOrDefault() as RollingFileAppender;
            // A new appender is built only when the repository has none at all; if the first
            // appender is of another kind, neither branch runs and logging stays as it was
            // configured.
            if (rollingAppender == null && appenders.Length == 0)
            {
                rollingAppender = new RollingFileAppender
                {
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Date,
                    DatePattern = "yyyyMMdd'.log'",
                    StaticLogFileName = false,
                    Layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline")
                };
                // With dir "C:\app\" and userNo "42" the path is "C:\app\log\42\". Because
                // StaticLogFileName is false, each day's file in that folder is named by the
                // yyyyMMdd'.log' pattern.
                rollingAppender.File = string.Format("{0}log\\{1}\\", dir, userNo);
                rollingAppender.ActivateOptions();
                log4net.Config.BasicConfigurator.Configure(logRepository, rollingAppender);
                return;
            }
            if (rollingAppender != null)
            {
                rollingAppender.File = string.Format("{0}log\\{1}\\", dir, userNo);
                rollingAppender.ActivateOptions();
            }
        }

        public static void Info(string message)
        {
            var logger = GetLog();
            logger.Info(message);
        }

        public static void Error(string message, Exception ex)
        {
            var logger = GetLog();
            logger.Error(message, ex);
        }

        public static void Error(Exception ex)
        {
            var logger = GetLog();
            logger.Error(string.Empty, ex);
        }

        /// <summary>
        /// Logs the exception under the logger of the given type.
        /// </summary>
        public static void WriteLog(Type type, Exception ex)
        {
            LogManager.GetLogger(type).Error(ex.Message, ex);
        }

        private static ILog GetLog()
        {
            // Frame 0 is GetLog, frame 1 is Info or Error, and frame 2 is their caller. These
            // wrappers must therefore call GetLog directly, or the logger takes the wrong class.
            var type = new System.Diagnostics.StackTrace().GetFrame(2).GetMethod().ReflectedType;
            ILog log = LogManager.GetLogger(type);
            return log;
        }
    }
}
