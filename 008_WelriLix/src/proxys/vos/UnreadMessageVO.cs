/*
 * Plain holder pairing an id and a type with an unread count and the OnLineMessageVO list behind
 * it.
 */
using System;
using System.Collections.Generic;

namespace WelriLix.proxys.vos
{
    /// <summary>
    /// 未读消息Vo
    /// </summary>
    public class UnreadMessageVO
    {
        public string Id;
        public string Type;
        public int UnReadCount;
        public List<OnLineMessageVO> Messages;
    }
}
