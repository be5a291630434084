/*
 * Meeting strip at the top of a group chat, hidden until a ChatWinMettingListViewModel becomes the
 * data context. Its visibility is then bound to HasMetting.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.ViewModels.Live.Chat;

namespace WelriLix.Views.Live.Chat
{
    /// <summary>
    /// 群聊窗口顶部的群会议：有会议时显示第一个会议
    /// </summary>
    public partial class ChatWinMettingList : UserControl
    {
        public ChatWinMettingList()
        {
            InitializeComponent();
            Visibility = Visibility.Collapsed;
            DataContextChanged += (sender, e) =>
            {
                var model = e.NewValue as ChatWinMettingListViewModel;
                if (model != null)
                {
                    // This binding replaces the initial Collapsed value; the converter maps true
                    // to Visible and false to Collapsed.
                    SetBinding(VisibilityProperty, new System.Windows.Data.Binding("HasMetting") { Converter = new BooleanToVisibilityConverter() });
                }
            };
        }
    }
}
