/*
 * Only loads the markup of the live-meeting card in chat history; its behaviour comes from the
 * data context.
 */
using System.Windows.Controls;

namespace WelriLix.Views.Live.Chat
{
    /// <summary>
    /// 聊天记录中的直播会议卡片（数据上下文为 ChatLiveControlModel）
    /// </summary>
    public partial class ChatLiveControl : UserControl
    {
        public ChatLiveControl()
        {
            InitializeComponent();
        }
    }
}
