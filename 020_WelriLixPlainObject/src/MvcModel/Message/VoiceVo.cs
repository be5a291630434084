namespace WelriLix.PlainObject.MvcModel.Message
{
    /// <summary>
    /// 消息中的语音
    /// </summary>
    public class VoiceVo
    {
    }
}
