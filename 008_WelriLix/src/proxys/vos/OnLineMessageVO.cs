/*
 * Wraps a received XMPP chat message with its type, read count, send time and origin flags, and
 * derives the sender's bare name. Instances sort by the message's SendTime through DateTimeUtil.
 */
using agsXMPP.protocol.client;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.PlainObject;
using System;

namespace WelriLix.proxys.vos
{
    public class OnLineMessageVO:IComparable
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        public ChatMesType messageType;

        /// <summary>
        /// 真实的V1版本message
        /// </summary>
        public Message message;

        /// <summary>
        /// 已读消息数量
        /// </summary>
        public int Readed;

        /// <summary>
        /// 消息发送者
        /// </summary>
        private string strfrom = null;

        public string MessageFrom
        {
            get
            {

                // Computed on the first read and then cached, so later changes to message are not
                // reflected. The text before the last '@' is kept: 10001@server/pc becomes 10001,
                // and a sender without '@' is used whole.
                if (strfrom == null)
                {
                    string from = message.From.ToString();
                    int index = from.LastIndexOf("@");
                    if (index >= 0)
                    {
                        string ss = from.Substring(0, index);
                        strfrom = ss;
                    }
                    else
                    {
                        strfrom = from;
                    }
                }
                return strfrom;
            }
        }
     

        /// <summary>
        /// 发送时间
        /// </summary>
        public string sendTime;

        /// <summary>
        /// 是否是离线消息
        /// </summary>
        public bool isOfflineMsg = false;

        /// <summary>
        /// 是否是从数据库加载的
        /// </summary>
        public bool FromDB = false;




        public int CompareTo(object obj)
        {
            // Any object that is not an OnLineMessageVO compares as equal.
            if (!(obj is OnLineMessageVO)) return 0;
            return DateTimeUtil.DateTimeCompare(this.message.SendTime, (obj as OnLineMessageVO).message.SendTime);
        }
    }
}
