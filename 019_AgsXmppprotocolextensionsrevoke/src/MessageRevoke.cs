using AgsXmpp.protocol.extensions.revoke;

namespace agsXMPP.protocol.client
{
    /// <summary>
    /// Message.Revoke: the unmark element of a recall. It stands here because Revoke is built in
    /// this assembly, which the client library's Message cannot see.
    /// </summary>
    public static class MessageRevoke
    {
        extension(Message msg)
        {
            public Revoke Revoke
            {
                get { return msg.SelectSingleElement<Revoke>(); }
            }
        }
    }
}
