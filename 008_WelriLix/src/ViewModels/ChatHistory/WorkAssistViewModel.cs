namespace WelriLix.ViewModels.ChatHistory
{
    /// <summary>
    /// 工作助手窗口：所有会议群的工作视频（直播会议）
    /// </summary>
    public class WorkAssistViewModel : WorkVideosModel
    {
    }
}
