/*
 * Holds one bottom-bar entry: its type, the image paths for normal and hover display, and the URL
 * to open on click, with no change notifications raised.
 */
using System;
using GalaSoft.MvvmLight;
using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.Model
{
    public class BottomAppInfo : ViewModelBase
    {
        public BottomAppType Type { get; set; }
        /// <summary>
        /// 普通显示ICON宽：25，高：23
        /// </summary>
        public string NomalImage { get; set; }
        /// <summary>
        /// 悬停显示图标，宽：25，高：23
        /// </summary>
        public string HoverImage { get; set; }
        /// <summary>
        /// 点击打开URL
        /// </summary>
        public string Url { get; set; }
    }
}
