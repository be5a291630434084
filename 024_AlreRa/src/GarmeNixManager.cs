/*
 * Static settings for data collection and the factory that creates a GarmeNix. GetGarmeNix stores
 * the JSON serializer that GarmeNixExtensions uses and wires a SensorsAnalytics to a
 * ServerConsumer that sends in batches. It then initialises the instance with the product line
 * name, code and version, and registers start and end tracking in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AlreRa
{
    /// <summary>
    /// GarmeNix 的设置与创建
    /// </summary>
    public static class GarmeNixManager
    {
        /// <summary>
        /// 批量发送的间隔（秒）
        /// </summary>
        private const long RequestIntervalSecond = 5;

        /// <summary>
        /// 采集数据的接收地址
        /// </summary>
        public static string ServiceUrl { get; set; }

        /// <summary>
        /// 本地配置、日志和发送失败数据的目录
        /// </summary>
        public static string DataDirectory { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElleTia", "GarmeNix");

        /// <summary>
        /// 另外要收集崩溃数据的程序名（含 .exe）
        /// </summary>
        public static List<string> CustomCollectCrashProgramName { get; } = new List<string>();

        /// <summary>
        /// 是否收集当前程序的崩溃数据
        /// </summary>
        public static bool IsCollectCurrentProcessCrashData { get; set; } = true;

        /// <summary>
        /// JSON 序列化方法
        /// </summary>
        internal static Func<object, string> JsonSerializer { get; set; }

        /// <summary>
        /// 创建 GarmeNix：注册产品信息，记录启动并收集崩溃数据，程序退出时结束
        /// </summary>
        /// <param name="jsonSerializer">JSON 序列化方法</param>
        public static GarmeNix GetGarmeNix(Func<object, string> jsonSerializer, ProductLine productLine, string productCode, string productVersion)
        {
            // Overwritten on each call, so the last caller's serializer is used process-wide.
            JsonSerializer = jsonSerializer;
            // The consumer's batch interval is given in seconds.
            var sensorsAnalytics = new SensorsAnalytics(new ServerConsumer(RequestIntervalSecond));
            return new GarmeNix(sensorsAnalytics)
                .Init(productLine.ToString(), productCode, productVersion)
                .RegisterApplicationStartTrack()
                .RegisterApplicationEndTrack();
        }
    }
}
