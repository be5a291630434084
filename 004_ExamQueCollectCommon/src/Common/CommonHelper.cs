/*
 * Small shared helpers: readable file sizes and durations, opening a file with its associated
 * program, and converting true/false answers between bool? and their stored "1"/"0" text.
 */
using System;
using System.Diagnostics;

namespace ExamQueCollect.Common.Common
{
    public class CommonHelper
    {
        /// <summary>
        /// 获取文件大小，格式{长度+单位}，例如 1536 得 "1.50 Kb"
        /// </summary>
        public static string GetFileSizeStr(long fileSize)
        {
            // The limits are 1024, 1024² and 1024³ bytes, and every unit shows two decimals: 500
            // gives "500.00 Byte" and 1048576 gives "1.00 M".
            if (fileSize < 1024)
                return fileSize.ToString("F2") + " Byte";
            if (fileSize < 1048576)
                return (fileSize / 1024.00).ToString("F2") + " Kb";
            if (fileSize < 1073741824)
                return (fileSize / 1024.00 / 1024.00).ToString("F2") + " M";
            return (fileSize / 1024.00 / 1024.00 / 1024.00).ToString("F2") + " G";
        }

        /// <summary>
        /// 获取时间，格式 时:分:秒；超过3天的只显示"超过3天"
        /// </summary>
        public static string GetTimeStr(TimeSpan time)
        {
            if (time.TotalDays > 3)
            {
                return "超过3天";
            }
            // Whole hours come from TotalHours, so hours are not capped at 24: 1 day, 2 h, 5 min,
            // 9 s gives 26:05:09.
            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        /// <summary>
        /// 用系统关联的程序打开文件
        /// </summary>
        public static void Openfile(string fileName)
        {
            // UseShellExecute makes the shell open the file with its associated program, rather
            // than starting it as an executable.
            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }

        /// <summary>
        /// 判断题答案转换：存储的"1"为对、"0"为错，其他（含空）为未选
        /// </summary>
        public static bool? TrueOrFalseConvert(string answer)
        {
            // Only the exact strings "1" and "0" match; null, " 1" and "true" all give null.
            switch (answer)
            {
                case "1":
                    return true;
                case "0":
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 判断题答案转换为存储的字符串，未选为空
        /// </summary>
        public static string TrueOrFalseConvert(bool? isTrue)
        {
            if (isTrue == null)
                return string.Empty;
            return isTrue.Value ? "1" : "0";
        }
    }
}
