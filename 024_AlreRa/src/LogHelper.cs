/*
 * Static logging shared by the library. DebugMessage writes to Trace only while IsDebug is true.
 * Log sends a non-empty message there and also appends it as a line to the file given by
 * GarmeNixExtensions.GetLocalLogFilePath.
 */
using System.Diagnostics;
using System.IO;

namespace AlreRa
{
    internal static class LogHelper
    {
        public static bool IsDebug { get; set; }

        /// <summary>
        /// 打印消息到调试窗口
        /// </summary>
        /// <param name="message"></param>
        public static void DebugMessage(string message)
        {
            if (!IsDebug) return;

            Trace.WriteLine(message);
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="message"></param>
        public static void Log(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            DebugMessage(message);
            WriteMessageToFile(message);
        }

        private static void WriteMessageToFile(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            try
            {
                string file = GarmeNixExtensions.GetLocalLogFilePath();
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Append mode with FileShare.Write lets other writers keep the file open. An I/O
                // failure is caught and written only to the debug output, so a file error does not
                // reach the caller.
                using (FileStream fs = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(message);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.WriteLine(e);
            }
        }
    }
}
