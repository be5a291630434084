using System.Windows.Controls;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.Views.ChatHistory;

namespace WelriLix.core
{
    /// <summary>
    /// 聊天窗口公共元素：单聊与群聊窗口共用的输入、显示和历史消息控件
    /// </summary>
    public interface IChatWindowCommonElement
    {
        /// <summary>
        /// 回车发送菜单项
        /// </summary>
        MenuItem SpEnterSendMenuItem { get; }

        /// <summary>
        /// Ctrl+回车发送菜单项
        /// </summary>
        MenuItem SpCtrlEnterSendMenuItem { get; }

        /// <summary>
        /// 字体设置栏
        /// </summary>
        FontStyleEx FontColumn { get; }

        /// <summary>
        /// 消息输入框
        /// </summary>
        RichTextBox MyMessageBox { get; }

        /// <summary>
        /// 消息显示框
        /// </summary>
        RichTextBox ViewMessgeBox { get; }

        Button CloseButton { get; }

        SplitButton SpSendMessage { get; }

        /// <summary>
        /// 快捷回复按钮
        /// </summary>
        SplitButton SbQuickReply { get; }

        /// <summary>
        /// 表情按钮
        /// </summary>
        ImageExt Img_Biaoqing { get; }

        Button Img_SendPic { get; }

        SplitButton ScreenShot { get; }

        MenuItem Img_ScreenShot { get; }

        MenuItem Img_HideWin { get; }

        Button Img_Font { get; }

        /// <summary>
        /// 消息目标资料按钮
        /// </summary>
        Button BtnMessageInfo { get; }

        /// <summary>
        /// 历史消息栏（收起时不显示）和它的消息记录页
        /// </summary>
        TabControl HistoryTableControl { get; }

        TabItem TbItemHistory { get; }

        /// <summary>
        /// 历史消息翻页控件
        /// </summary>
        Navigator NavigatorHistoryMeg { get; }

        /// <summary>
        /// 历史消息显示框
        /// </summary>
        RichTextBox HistoryMessageBox { get; }

        /// <summary>
        /// 搜索结果的返回栏
        /// </summary>
        StackPanel PupReturn { get; }

        Button BtReturn { get; }

        /// <summary>
        /// 搜索结果提示
        /// </summary>
        TextBlock TbSearchResult { get; }

        /// <summary>
        /// 历史消息加载中的遮罩
        /// </summary>
        Grid GridLoading { get; }

        Label LabelLoading { get; }

        /// <summary>
        /// 搜索结果的上下文
        /// </summary>
        MessageContextControl MsgContextControl { get; }

        /// <summary>
        /// 发送文件按钮
        /// </summary>
        Button BtnSendFile { get; }

        /// <summary>
        /// 文件发送列表和它所在的栏
        /// </summary>
        ListView FileSendListView { get; }

        DockPanel SendFileDockPanel { get; }
    }
}
