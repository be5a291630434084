namespace WelriLix.PlainObject.MvcModel.Message
{
    using System;

    public interface IThirdMessage
    {
        /// <summary>
        /// 业务连接
        /// </summary>
        String Url { get; set; }
        /// <summary>
        /// 元业务链接
        /// </summary>
        String UrlToSource { get; set; }
        /// <summary>
        /// UrlType and EmDegree are nullable ints, so null means no value was given.
        /// </summary>
        Nullable<Int32> UrlType { get; set; }
        /// <summary>
        /// 紧急程度
        /// </summary>
        Nullable<Int32> EmDegree { get; set; }
    }
}
