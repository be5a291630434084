using System;
using GalaSoft.MvvmLight;
using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.Model
{
    /// <summary>
    /// 底部应用信息
    /// </summary>
    public class BottomAppInfo : ViewModelBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        public BottomAppType Type { get; set; }

        /// <summary>
        /// 正常图片
        /// </summary>
        public string NomalImage { get; set; }

        /// <summary>
        /// 悬浮图片
        /// </summary>
        public string HoverImage { get; set; }

        /// <summary>
        /// 对应Url
        /// </summary>
        public string Url { get; set; }
    }
}
