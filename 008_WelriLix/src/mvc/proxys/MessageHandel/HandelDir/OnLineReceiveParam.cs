/*
 * Pending online-file receive record: the bound helper, the file key used to look it up, the chat
 * message that started it, the sender's file info, and whether the sender connected.
 */
using WelriLix.Common.FileTransfer;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.mvc.proxys.MessageHandel.HandelDir
{
    /// <summary>
    /// 在线接收参数
    /// </summary>
    public class OnLineReceiveParam
    {
        public IFileReceiveHelper FileReceiveHelper { get; set; }//接收助手实例
        public string Key { get; set; }//文件key
        public IChatMessageModel ChatMessageModel { get; set; }//聊天消息

        public OnLineSendFileInfo SendFileInfo { get; set; }//发送文件请求信息

        public bool IsFileReceiveBindCompleted { get; set; }//在线文件接收方绑定端口成功
    }
}
