/*
 * Hosts a microphone picker and a mute toggle image. Once the control has loaded, picking an item
 * stores the chosen Guid/name pair in Tag and raises the bubbling MicrophoneSelectedChange event
 * from this control. Clicking the image flips a true/false flag kept in the image's Tag and passes
 * the new value to the VideoMeetingVModel found in DataContext. IsInit, set by the Loaded handler,
 * is the state that links construction to selection handling.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.ViewModels.Meeting.VideoMeeting;

namespace WelriLix
{
    /// <summary>
    /// AudioControl.xaml 的交互逻辑
    /// </summary>
    public partial class AudioControl : UserControl
    {
        /// <summary>
        /// 声音选择
        /// </summary>
        public event RoutedEventHandler MicrophoneSelectedChange
        {
            // Handlers are kept by the routed event system, so a parent element can also listen as
            // the event bubbles up.
            add { this.AddHandler(MicrophoneSelectedChangeEvent, value); }
            remove { this.RemoveHandler(MicrophoneSelectedChangeEvent, value); }
        }
        /// <summary>
        /// 麦克风选择更改事件
        /// </summary>
        public static readonly RoutedEvent MicrophoneSelectedChangeEvent = EventManager.RegisterRoutedEvent(
            "MicrophoneSelectedChange",                              // 路由事件的名称 
            RoutingStrategy.Bubble,                     // 路由策略 
            typeof(RoutedPropertyChangedEventArgs<object>), // 事件处理程序的类型 
            typeof(MessengerControl));                        // 拥有此路由事件的类型 

        /// <summary>
        /// 设置初始化
        /// </summary>
        private bool IsInit = false;

        /// <summary>
        /// 选择的麦克风设备
        /// </summary>
        private KeyValuePair<Guid, string> SelctedMicrophone { get; set; }

        public AudioControl()
        {
            InitializeComponent();
            // Loaded is hooked only after InitializeComponent; selection changes that happen
            // before it fires are dropped by the IsInit check.
            this.Loaded += new RoutedEventHandler(MicrophoneControl_Loaded);
        }
        private void MicrophoneControl_Loaded(object sender, RoutedEventArgs e)
        {
            IsInit = true;
        }

        /// <summary>
        /// 选择项变更
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selections made before Loaded, such as an initial SelectedItem set during
            // setup, so no event goes out while the control is being built.
            if (!IsInit)
            {
                return;
            }
            if (this.cb_MicrophoneControl.SelectedItem != null)
            {
                // SelectedItem must be a KeyValuePair<Guid, string>, or the cast throws. Listeners
                // read the choice from Tag, since the raised args carry only this control as
                // source.
                this.Tag = (KeyValuePair<Guid, string>)(this.cb_MicrophoneControl.SelectedItem);
                RoutedEventArgs args = new RoutedEventArgs(MicrophoneSelectedChangeEvent, this);
                this.RaiseEvent(args);
            }
        }
        /// <summary>
        /// 禁用启用麦克风
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Image image = sender as System.Windows.Controls.Image;
            if (image == null)
            {
                return;
            }
            var viewModel = (this.DataContext as VideoMeetingVModel);
            if (viewModel == null)
            {
                Console.WriteLine("禁用/启用麦克风获取viewmodel对象为空");
                LogHelper.SaveLogInfo(this.GetType(), "禁用/启用麦克风获取viewmodel对象为空", LogHelper.LogLevel.Error);
                return;
            }
            // Tag holds the current state as a bool or as true/false text; a null Tag or any other
            // text throws. Example: Tag "True" becomes false and the command runs with false,
            // while "False" becomes true.
            if (image != null && bool.Parse(image.Tag.ToString()))
            {
                image.Tag = false;
                viewModel.MicrophoneStatusChangeICommand?.Execute(false);
            }
            else
            {
                image.Tag = true;
                viewModel.MicrophoneStatusChangeICommand?.Execute(true);
            }
        }
    }
}
