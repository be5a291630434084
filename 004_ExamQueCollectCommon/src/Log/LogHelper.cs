/*
 * Static wrapper over log4net that loads its setup from the application configuration once, before
 * first use. It writes info and error messages to a logger named after the class that called the
 * wrapper. Configure sends the output of the first appender to a per-user folder, but only when
 * that appender is a rolling file appender.
 */
using log4net;
using log4net.Appender;
using log4net.Repository;
using System;
using System.IO;
using System.Linq;

namespace ExamQueCollect.Common.Log
{
    public class LogHelper
    {
        static LogHelper()
        {
            log4net.Config.XmlConfigurator.Configure();
        }

        public static void Configure(string dir, string userNo)
        {
            ILoggerRepository logRepository = LogManager.GetRepository();
            IAppender[] appenders = logRepository.GetAppenders();
            RollingFileAppender rollingAppender = appenders.FirstOrDefault() as RollingFileAppender;
            if (rollingAppender != null)
            {
                rollingAppender.File = string.Format("{0}log\\{1}\\", dir, userNo);
                // The appender does not use the new path until ActivateOptions reopens it.
                rollingAppender.ActivateOptions();
            }
        }

        public static void Info(string message)
        {
            var logger = GetLog();
            logger.Info(message);
        }

        public static void InfoFormat(string format, params object[] args)
        {
            var logger = GetLog();
            logger.InfoFormat(format, args);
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

        public static void ErrorFormat(string format, params object[] args)
        {
            var logger = GetLog();
            logger.ErrorFormat(format, args);
        }

        private static ILog GetLog()
        {
            // Frame 0 is GetLog and frame 1 is the public LogHelper method, so frame 2 is the
            // caller whose class names the logger; GetLog must therefore be called directly from
            // those public methods only.
            var type = new System.Diagnostics.StackTrace().GetFrame(2).GetMethod().ReflectedType;
            ILog log = LogManager.GetLogger(type);
            return log;
        }

  
    }
}
