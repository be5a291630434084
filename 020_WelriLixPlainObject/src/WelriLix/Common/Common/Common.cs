/*
 * Enums tagged with DataAnalysis keys and names for chat-type and message-type analytics. In
 * AnalysisChatType the keys do not follow numeric order (Group 3 has E10002), so look them up by
 * attribute, not by value. AnalysisMessageType uses the distinct bits 1, 2, 4 and 8, and None is 0
 * with no tag.
 */
using WelriLix.PlainObject.DataAnalysis;

namespace WelriLix.Common.Common
{
    /// <summary>
    /// 聊天类型
    /// </summary>
	public enum AnalysisChatType
    {
        [DataAnalysis("E10001", "单人会话")]
        Talking = 1,
        [DataAnalysis("E10003", "讨论组会话")]
        DiscussGroup = 2,
        [DataAnalysis("E10002", "群会话")]
        Group = 3,

        [DataAnalysis("E10004", "项目组会话")]
        ProjectGroup = 4,

        [DataAnalysis("E10005", "广播消息")]
        Broadcast = 5
    }
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum AnalysisMessageType
    {
        None = 0,
        [DataAnalysis("E10007", "发送文字")]
        String = 1,
        [DataAnalysis("E10006", "发送语音")]
        Voice = 2,
        [DataAnalysis("E10009", "发送图片")]
        Image = 4,
        [DataAnalysis("E10008", "发送文件")]
        File = 8
    }
}
