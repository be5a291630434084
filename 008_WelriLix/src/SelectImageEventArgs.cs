using System;

namespace WelriLix
{
    /// <summary>
    /// 表情面板选中表情的事件参数
    /// </summary>
    public class SelectImageEventArgs : EventArgs
    {
        public SelectImageEventArgs(string facePath, string tip, string id, string shortcut, string frame)
        {
            FacePath = facePath;
            Tip = tip;
            Id = id;
            Shortcut = shortcut;
            Frame = frame;
        }

        /// <summary>
        /// 表情图片路径
        /// </summary>
        public string FacePath { get; private set; }

        public string Tip { get; private set; }

        /// <summary>
        /// 表情编码
        /// </summary>
        public string Id { get; private set; }

        public string Shortcut { get; private set; }

        public string Frame { get; private set; }
    }
}
