/*
 * Names the kinds of segment a message's content can be split into.
 */
namespace WelriLix.Common
{
    /// <summary>
    /// 消息内容分段的种类
    /// </summary>
    public enum MesKind
    {
        Msg,
        Font,
        Face,
        Img,
        Image,
        ImageNewLine,
        File,
        Shake,
        Error,
    }
}
