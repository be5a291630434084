/*
 * Bundles what one online file receipt needs: the receive helper, the transfer key, the chat
 * record and the send-file parameters. The class is only settable properties and holds no logic.
 */
using WelriLix.Common.FileTransfer;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.proxys
{
    public class OnLineReceiveParam
    {
        /// <summary>
        /// 接收帮助类
        /// </summary>
        public IFileReceiveHelper FileReceiveHelper { get; set; }

        /// <summary>
        /// 文件传输KEY
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 接收记录
        /// </summary>
        public IChatMessageModel ChatMessageModel { get; set; }

        /// <summary>
        /// 发送文件的参数对象
        /// </summary>
        public OnLineSendFileInfo SendFileInfo { get; set; }
    }
}
