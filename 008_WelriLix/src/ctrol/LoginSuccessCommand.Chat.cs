/*
 * Fills the message cache after login. Ordinary chat history is loaded first. LoadLastMessage1
 * returns a notice ID, and when that ID is not blank it is used to fetch unread broadcast notices
 * and load them into the same cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.XMPP;
using WelriLix.PlainObject.XMPP.Json;
using WelriLix.proxys;
using WelriLix.Common.Receive;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.XMPP.Json.User.UserStatus;
using WelriLix.Services;
using WelriLix.PlainObject.XMPP.Json.ChatHistory;
using System.Diagnostics;
using System.Windows.Threading;
using WelriLix.PlainObject;

namespace WelriLix.ctrol
{
    public partial class LoginSuccessCommand
    {
        static partial void LoadChatHistoryToCache(IEnumerable<JsonChatHistoryListInfo> chatHistoryInfos)
        {
            var proxy = MessageCatcheProxy.Instance;
            //先加载普通消息
            var noticeID = proxy.LoadLastMessage1(chatHistoryInfos);
            //在加载广播消息
            if (!string.IsNullOrWhiteSpace(noticeID))
            {
                var noticeMsg = GetUnReadNoticeMessage(noticeID);
                proxy.LoadUnReadNoticeMessage(noticeMsg);
            }
        }
    }
}
