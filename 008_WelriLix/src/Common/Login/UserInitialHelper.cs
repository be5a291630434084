using System.Threading;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.proxys;
using WelriLix.Services;

namespace WelriLix.Common.Login
{
    /// <summary>
    /// 登录时读取用户初始化数据
    /// </summary>
    public static class UserInitialHelper
    {
        /// <summary>
        /// 等待服务器返回的最长时间（毫秒）
        /// </summary>
        public static int Timeout = 40000;

        /// <summary>
        /// 读取初始化数据，等待返回；超时时 Status 为 TimeOut
        /// </summary>
        public static XmppIqReturnEventArgs GetUserInitialData(XMPPServerProxy proxy)
        {
            XmppIqReturnEventArgs result = null;
            using (var received = new ManualResetEvent(false))
            {
                proxy.GetUserInitialData(arg =>
                {
                    result = arg;
                    received.Set();
                });
                if (!received.WaitOne(Timeout) || result == null)
                {
                    return new XmppIqReturnEventArgs { Status = IqReceiveStatus.TimeOut };
                }
            }
            return result;
        }

        /// <summary>
        /// 保存初始化数据，并把其中的地址用于文件传输和应用中心
        /// </summary>
        public static void UserInitialDataSuccess(UserInitDataModel initModel)
        {
            AppInitProxy.Instance.LoadServerData(initModel);
            var setting = LocalSettingProxy.GetInstance();
            var codeInfo = XMPPServerProxy.Instance.CompanyCodeInfo;
            if (codeInfo != null)
            {
                setting.FileTranslatePort = codeInfo.OpenfireFilePort.ToString();
                setting.FileTranslateAddress = codeInfo.LoginIp;
            }
            V8Service.Instance.Init(AppInitProxy.Instance.GetServer(AddressKeyEnum.V8_JUMP_PAGE, "跳转指定页面"),
                AppInitProxy.Instance.GetServer(AddressKeyEnum.V8CenterMenuUrl, "v8应用中心菜单地址"),
                AppInitProxy.Instance.GetServer(AddressKeyEnum.ResourceUploadTool, "资源上传工具地址"));
        }
    }
}
