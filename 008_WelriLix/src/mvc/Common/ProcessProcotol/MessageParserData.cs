using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel.Message;

namespace WelriLix.mvc.Common.ProcessProcotol
{
    /// <summary>
    /// 消息解析数据：一条聊天消息拆成的一段（文本、表情、图片、换行、链接、文件、抖动、语音、视频...）
    /// </summary>
    public class MessageParserData
    {
        /// <summary>
        /// 段类型
        /// </summary>
        public MessageParserType MessageParserType { get; set; }

        /// <summary>
        /// 文本（文本、链接文字、系统提示）
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 链接地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 表情编码
        /// </summary>
        public string FaceCode { get; set; }

        /// <summary>
        /// 原始内容
        /// </summary>
        public string Source { get; set; }

        public Imagevo Imagevo { get; set; }

        public Filevo FileVo { get; set; }

        public OnLineFileVo OnLineFile { get; set; }

        public VideoVo Video { get; set; }

        public VoiceVo Voice { get; set; }
    }
}
