/*
 * Keeps UserDock's MaxHeight at half the control's height, but never below 300, and recomputes it
 * on every size change; a height of 900 gives 450 and a height of 500 gives 300.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Views.Meeting.MeetingUser
{
    /// <summary>
    /// MeetingUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingUserControl : UserControl
    {
        public MeetingUserControl()
        {
            InitializeComponent();
            this.SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UserDock.MaxHeight = Math.Max(300, this.ActualHeight / 2);
        }
    }
}
