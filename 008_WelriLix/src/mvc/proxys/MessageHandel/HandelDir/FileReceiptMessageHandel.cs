/*
 * Sets IsBreak only for file-receipt messages that the message cache does not yet record as
 * received; all other messages leave IsBreak false.
 */
using WelriLix.Common.Receive;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.MessageHandel.HandelDir
{
    /// <summary>
    /// 文件发送消息回执
    /// </summary>
    public class FileReceiptMessageHandel : IMessageHandel
    {
        public void Handel(MessageContext msgContext)
        {
            //增加缓存条件
            msgContext.IsBreak = !MessageCatcheProxy.GetMessageIsReceive(msgContext.ChatModel) && ChatProcess2.IsFileReceipt(msgContext.MsgData);
        }
    }
}
