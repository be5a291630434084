/*
 * Helpers for the analytics client. They pack text as gzip then Base64 and post it through
 * WebRequestHelper, and they build paths under GarmeNixManager.DataDirectory. They also gather the
 * common device properties and keep the first-start and crash times in the Config section of
 * Config.ini. Times are written and parsed with one invariant format, so a stored value in any
 * other form reads as absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace AlreRa
{
    internal static class GarmeNixExtensions
    {
        /// <summary>
        /// Paired with InvariantCulture on both write and read, so stored times don't depend on the
        /// machine's locale.
        /// </summary>
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        public static string JsonConvert(object value)
        {
            // Uses the delegate stored by GarmeNixManager.GetGarmeNix; until that has run, the
            // delegate is unset.
            return GarmeNixManager.JsonSerializer(value);
        }

        /// <summary>
        /// UTF-8 文本 gzip 压缩后转 Base64
        /// </summary>
        public static string GzipAndBase64(this string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (var ms = new MemoryStream())
            {
                // The gzip stream must be disposed before ms.ToArray so its final block and footer
                // are written; reading earlier would give incomplete data.
                using (var gzip = new GZipStream(ms, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// 发送 gzip+Base64 的数据，失败时抛出异常
        /// </summary>
        public static void SendToServer(this string gzipBase64)
        {
            // Base64 contains '+', '/' and '=', so it is escaped for the form body; otherwise a
            // form decoder reads '+' as a space.
            WebRequestHelper.HttpPost("data_list=" + Uri.EscapeDataString(gzipBase64.Trim()) + "&gzip=1");
        }

        public static string GetLocalDataCacheDir()
        {
            return Path.Combine(GarmeNixManager.DataDirectory, "Cache");
        }

        public static string GetLocalLogFilePath()
        {
            // One log file per local day, named by year, month and day digits.
            return Path.Combine(GarmeNixManager.DataDirectory, "Log", DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        public static string GetConfigFilePath()
        {
            return Path.Combine(GarmeNixManager.DataDirectory, "Config.ini");
        }

        /// <summary>
        /// 桌面端的公共属性：系统、设备ID、.NET 与 VC++ 运行库版本
        /// </summary>
        public static Dictionary<string, object> GetCommonParams(string tempUserId)
        {
            var properties = new Dictionary<string, object>
            {
                { "$lib", "DotNET" },
                { "$os", "Windows" },
                { "$os_version", Environment.OSVersion.Version.ToString() },
                { "$device_id", tempUserId },
            };
            try
            {
                // Both lookups share one try. If the .NET lookup throws, vcVersion is skipped too,
                // the error is logged, and the four base properties are still returned.
                properties["netVersion"] = new FrameworkVersionSearch().GetMaxVersion();
                // Repeated VC++ versions are dropped before the list is joined with commas.
                properties["vcVersion"] = string.Join(",", new VCRedistSearch().GetVCVersions().Distinct());
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex.ToString());
            }
            return properties;
        }

        public static bool TryGetFirstStartTime(out DateTime firstStartTime)
        {
            return TryReadTime("FirstStartTime", out firstStartTime);
        }

        public static void SaveFirstStartTime(DateTime firstStartTime)
        {
            IniHelper.WriteValue(GetConfigFilePath(), "Config", "FirstStartTime", firstStartTime.ToString(TimeFormat, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 上次收集崩溃数据的时间；同时记下本次时间，下次只收集此后的崩溃
        /// </summary>
        public static bool TryGetLastCrashTime(out DateTime lastCrashTime)
        {
            // Reading also stamps the current time, so each call moves the mark; a second call
            // right after sees the first call's time.
            bool has = TryReadTime("LastCrashTime", out lastCrashTime);
            IniHelper.WriteValue(GetConfigFilePath(), "Config", "LastCrashTime", DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture));
            return has;
        }

        private static bool TryReadTime(string key, out DateTime time)
        {
            string value = IniHelper.ReadValue(GetConfigFilePath(), "Config", key);
            // A missing key, or text in any other format, fails the parse and returns false with
            // time left at its default.
            return DateTime.TryParseExact(value, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time);
        }
    }
}
