/*
 * Reply kinds: automatic reply (0) or quick reply (1).
 */
namespace WelriLix.PlainObject.Sqlite
{
    public enum ReplyType
    {
        AutoReply = 0,
        QuickReply = 1
    }
}
