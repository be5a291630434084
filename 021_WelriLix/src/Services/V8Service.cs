using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;

namespace WelriLix.Services
{
    /// <summary>
    /// The platform ("V8") calls made with the logged-in user's client, which is the AbstractService
    /// registered in SimpleIoc. Instance serves the page and app-center links; the meeting and
    /// project services derive from it.
    /// </summary>
    public class V8Service
    {
        private static readonly V8Service _instance = new V8Service();

        private AbstractService _service;

        private string _openPageUrl;

        private string _appCenterUrl;

        public V8Service()
        {
            _service = SimpleIoc.Default.IsRegistered<AbstractService>() ? SimpleIoc.Default.GetInstance<AbstractService>() : null;
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static V8Service Instance => _instance;

        /// <summary>
        /// 当前登录用户的工号
        /// </summary>
        public string UserNo { get; set; }

        /// <summary>
        /// 资源上传工具地址
        /// </summary>
        public string ResourceUploadToolUrl { get; private set; }

        /// <summary>
        /// 平台地址
        /// </summary>
        public string ThirdUrl => GetThirdUrl();

        /// <summary>
        /// 当前用户的token
        /// </summary>
        public string Token => _service?.Token ?? string.Empty;

        /// <summary>
        /// 重新取登录后注册的服务客户端
        /// </summary>
        public void Init()
        {
            _service = SimpleIoc.Default.GetInstance<AbstractService>();
        }

        /// <summary>
        /// 设置跳转页面、应用中心和资源上传工具的地址
        /// </summary>
        /// <param name="openPageUrl">跳转地址格式：{0} token，{1} 工号，{2} 编码后的url，{3} 0，{4} 终端类型</param>
        /// <param name="appCenterUrl">应用中心地址格式：{0} token，{1} 工号，{2} 0</param>
        /// <param name="resourceUploadToolUrl">资源上传工具地址</param>
        public void Init(string openPageUrl, string appCenterUrl, string resourceUploadToolUrl)
        {
            _openPageUrl = openPageUrl;
            _appCenterUrl = appCenterUrl;
            ResourceUploadToolUrl = resourceUploadToolUrl;
        }

        protected virtual string GetThirdUrl()
        {
            return _service?.GetAddress();
        }

        /// <summary>
        /// 用浏览器打开平台页面
        /// </summary>
        public void OpenPage(string url, string userNo, SourceTerminalType sourceTerminal = default(SourceTerminalType))
        {
            if (_openPageUrl == null)
            {
                return;
            }
            try
            {
                var urlStr = string.Format(_openPageUrl, Token, userNo, HttpUtility.UrlEncode(url), 0, (int)sourceTerminal);
                System.Diagnostics.Process.Start(urlStr);
            }
            catch (Exception ex)
            {
                LogHelper.Error("打开页面失败：" + url, ex);
            }
        }

        /// <summary>
        /// 获取应用中心数据
        /// </summary>
        public string GetAppcenterData(string userNo)
        {
            var token = Token;
            if (string.IsNullOrEmpty(token))
            {
                throw new Exception("获取V8加密信息失败！");
            }
            return HttpHelper.HttpGet(string.Format(_appCenterUrl, token, userNo, 0));
        }

        /// <summary>
        /// 获取向API传参的基类
        /// </summary>
        public Hashtable GetSubmitBaseParams()
        {
            return _service.GetSubmitBaseParams();
        }

        /// <summary>
        /// 通过post方式调用平台接口（地址为GetThirdUrl）
        /// </summary>
        public T QueryStrPostWebService<T>(string method, Hashtable ht, Func<string, string> func = null) where T : Json_ResposeBase, new()
        {
            var dict = new Dictionary<string, object>();
            foreach (DictionaryEntry item in ht)
            {
                dict[item.Key.ToString()] = item.Value;
            }
            return _service.QueryStrPostWebService<T>(GetThirdUrl(), method, dict, func);
        }
    }
}
