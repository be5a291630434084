using System.Windows.Controls;
using WelriLix.core;
using WelriLix.Ui.Controls.WPF.Controls.TextBox;
using WelriLix.Views.Live.Chat;

namespace WelriLix.mvc.core
{
    /// <summary>
    /// 群聊窗口公共元素：群、项目群、讨论组窗口共有的成员列表、搜索和会议控件
    /// </summary>
    public interface IChatWindowGroupCommonElement : IChatWindowCommonElement
    {
        /// <summary>
        /// 成员列表
        /// </summary>
        ListView LvGroupUser { get; }

        /// <summary>
        /// 成员人数（在线/全部）
        /// </summary>
        Label LblGroupCount { get; }

        /// <summary>
        /// 成员搜索框
        /// </summary>
        SearchTextBox SearchTextBox { get; }

        /// <summary>
        /// 群会议列表
        /// </summary>
        ChatWinMettingList MettingControl { get; }

        /// <summary>
        /// 创建会议按钮
        /// </summary>
        Button BtnCreateMetting { get; }

        /// <summary>
        /// 立项按钮
        /// </summary>
        Button BtnCreatePrjTask { get; }
    }
}
