namespace WelriLix.PlainObject.Sqlite {
    using System;
   
    /// <summary>
    /// 消息本地化约束接口
    /// </summary>
    public interface IChatMessageModel
    {
        /// <summary>
        /// 主键
        /// </summary>
        Int32 id { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        ChatMesType MessageType { get; set; }

        /// <summary>
        /// 发送人ID
        /// </summary>
        String FromUserNo { get; set; }

        /// <summary>
        /// 接收人ID
        /// </summary>
        String ToUserNo { get; set; }

        /// <summary>
        /// 接收ID
        /// </summary>
        String TargetId { get; }

        /// <summary>
        /// 消息
        /// </summary>
        String Message { get; set; }

        /// <summary>
        /// 消息标题
        /// </summary>
        String Subject { get; set; }

        /// <summary>
        /// 消息时间
        /// </summary>
        String Mtime { get; set; }

        /// <summary>
        /// 是否已经撤销
        /// </summary>
        Boolean IsRevoke { get; set; }

        /// <summary>
        /// 消息GUID
        /// </summary>
        String MsgId { get; set; }

        /// <summary>
        /// 消息是否来自服务器
        /// </summary>
        Boolean IsServer { get; set; }

        /// <summary>
        /// 服务器配发Id
        /// </summary>
        String ServerMsgId { get; set; }

        /// <summary>
        /// Key, like every member except the get-only TargetId, must be both readable and writable
        /// by implementers. MessageType stores a ChatMesType whose members take positional numbers,
        /// so reordering that enum changes what stored rows mean.
        /// </summary>
        String Key{get;set;}

        /// <summary>
        /// 是否第一次加载
        /// </summary>
        Boolean IsFirst { get; set; }
    }
}
