namespace WelriLix.PlainObject.MvcModel.Message
{
    /// <summary>
    /// 第三方消息接口
    /// </summary>
    public interface IThirdMessage
    {
        /// <summary>
        /// 消息清单url
        /// </summary>
        string Url { get; set; }

        /// <summary>
        /// 最底链接
        /// </summary>
        string UrlToSource { get; set; }

        /// <summary>
        /// url打开方式 1：新窗口，2=Webview打开
        /// </summary>
        int? UrlType { get; set; }

        /// <summary>
        /// 紧急程度
        /// </summary>
        int? EmDegree { get; set; }
    }
}
