/*
 * Nests recipient lists inside a message; JsonBroadCast's org and user lists stay null until
 * assigned.
 */
using System.Collections.Generic;

namespace WelriLix.Common.Request
{
    public class BroadCastMessage
    {
        public string subject { get; set; }

        public JsonBroadCast jBroadCast { get; set; }

        public string body { get; set; }

    }

    public class JsonBroadCast
    {
        public List<string> orgList { get; set; }

        public List<string> userList { get; set; }

    }

}
