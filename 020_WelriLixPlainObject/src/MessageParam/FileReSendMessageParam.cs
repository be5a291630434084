using WelriLix.PlainObject.MvcModel.Message;

namespace WelriLix.PlainObject.MessageParam
{
    /// <summary>
    /// 文件消息重新发送的参数（打开聊天窗口后由Messenger发给该窗口）
    /// </summary>
    public class FileReSendMessageParam
    {
        public string TargetId { get; set; }

        /// <summary>
        /// 按路径重发的文件
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 重发已有的文件消息
        /// </summary>
        public Filevo Filevo { get; set; }

        /// <summary>
        /// 是否需要重新上传文件
        /// </summary>
        public bool IsNeedSendFile { get; set; }

        /// <summary>
        /// 接收方处理后的结果
        /// </summary>
        public bool IsResendResult { get; set; }
    }
}
