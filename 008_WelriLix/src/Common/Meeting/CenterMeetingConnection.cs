using System.Configuration;
using CenterMeetingLibrary;
using WelriLix.proxys;

namespace WelriLix.Common.Common.Meeting
{
    /// <summary>
    /// 视频会议的服务器：会议服务（CenterMeetingHelper）与会议室的 IM 服务器
    /// </summary>
    public static class CenterMeetingConnection
    {
        /// <summary>
        /// 会议室的 IM 服务器（连接地址、域名、端口）：CenterImAddress、CenterImServer、CenterImPort
        /// 三个 app setting，未设置的用 XmppClient 自己的
        /// </summary>
        public static string CenterImAddress { get; set; } = ConfigurationManager.AppSettings["CenterImAddress"];

        public static string CenterImServer { get; set; } = ConfigurationManager.AppSettings["CenterImServer"];

        public static int? CenterImPort { get; set; } = int.TryParse(ConfigurationManager.AppSettings["CenterImPort"], out int port) ? port : (int?)null;

        /// <summary>
        /// 中央会议
        /// </summary>
        static CenterMeetingHelper centerHelper = null;
        public static CenterMeetingHelper Helper
        {
            get
            {
                // The helper is created on first use with the company code held at that moment.
                // Later changes to the code are not picked up.
                if (centerHelper == null)
                {
                    centerHelper = new CenterMeetingHelper(XMPPServerProxy.Instance.CompanyCodeInfo.Code);
                    // The meeting server's address: the CenterMeetingAddress app setting, else 001's.
                    string address = ConfigurationManager.AppSettings["CenterMeetingAddress"];
                    if (!string.IsNullOrEmpty(address))
                    {
                        centerHelper.Meeting_Live_Address = address;
                    }
                }
                return centerHelper;
            }
        }

        /// <summary>
        /// 会议室的 IM 客户端（房间名为会议的房间号）
        /// </summary>
        public static XmppClient CreateXmppClient(string roomNo)
        {
            var client = new XmppClient(roomNo);
            if (!string.IsNullOrEmpty(CenterImAddress))
            {
                client.ServerAddress = CenterImAddress;
            }
            if (!string.IsNullOrEmpty(CenterImServer))
            {
                client.Server = CenterImServer;
            }
            if (CenterImPort.HasValue)
            {
                client.Port = CenterImPort.Value;
            }
            return client;
        }
    }
}
