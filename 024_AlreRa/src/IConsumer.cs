/*
 * Receives the event messages that SensorsAnalytics assembles; its Flush and Shutdown are
 * forwarded here.
 */
using System.Collections.Generic;

namespace AlreRa
{
    /// <summary>
    /// 采集数据的发送方
    /// </summary>
    internal interface IConsumer
    {
        void Send(Dictionary<string, object> message);

        void Flush();

        void Close();
    }
}
