using System;
using agsXMPP.protocol.client;

namespace WelriLix.mvc.Common.ProcessProcotol
{
    class HistoryParam
    {
        public HistoryParam()
        {
            // Each instance gets its own 32-digit hex key ("N" format has no hyphens), so two
            // HistoryParam objects never share a Key.
            Key =Guid.NewGuid().ToString("N");
        }
        public string TargetId { get; set; }
        public string Key { get; set; }
        public string LastServerMessageId { get; set; }
        public MessageType MsgType { get; set; }
    }
}
