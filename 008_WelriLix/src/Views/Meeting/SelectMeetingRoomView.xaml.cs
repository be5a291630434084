using System.Windows;
using System.Windows.Controls;
using WelriLix.PlainObject.Meeting;

namespace WelriLix.Views.Meeting
{
    /// <summary>
    /// SelectMeetingRoomView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMeetingRoomView : Window
    {
        /// <summary>
        /// Window for picking a meeting room.
        /// </summary>
        public SelectMeetingRoomView()
        {
            InitializeComponent();
            // Called after InitializeComponent, so the XAML content already exists when the window
            // is registered.
            CommonWindowBase.RegisterWindow(this, true);
            // The model closes the dialog when a room is confirmed or the pick is cancelled.
            DataContextChanged += (sender, args) =>
            {
                if (args.NewValue is ViewModels.Meeting.SelectMeetingRoomViewModel model)
                {
                    model.CloseAction = Close;
                }
            };
        }
    }
}
