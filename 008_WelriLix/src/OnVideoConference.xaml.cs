/*
 * Connects a conference view to a hidden WinForms video window, which the view model opens and
 * closes by message. On load it takes the OnVideoConferenceVModel from DataContext and hands the
 * host window handle to the device view model. It then registers for a bool message whose token is
 * "OpenPlugWindow" plus the meeting id: true creates a borderless, off-screen VideoForm wired to
 * the model's RTMP change event, and false unwires and closes it. On unload it removes every
 * registration this control made with the default messenger.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using TextBox = System.Windows.Controls.TextBox;
using WelriLix.ViewModels.Live;
using WelriLix.Views;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using WelriLix.Views.Live;

namespace WelriLix
{
    /// <summary>
    /// OnVideoConference.xaml 的交互逻辑
    /// </summary>
    public partial class OnVideoConference : UserControl
    {
        /// <summary>
        /// 是否横向显示
        /// </summary>
        private bool IsStretch = false;

        /// <summary>
        /// 当前会场窗口
        /// </summary>
        private VideoForm form;
        /// <summary>
        /// 当前会场的VM指向
        /// </summary>
        private OnVideoConferenceVModel vmodel;
        //是否全屏
        private bool isFullScreen = false;
        public OnVideoConference()
        {
            InitializeComponent();
            this.Loaded += OnVideoConference_Loaded;

            this.Unloaded += OnVideoConference_Unloaded;
            
        }
        //退出命令
        private void OnVideoConference_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this);
        }

        private void OnVideoConference_Loaded(object sender, RoutedEventArgs e)
        {
            // The designer has no view model or real window handle, so all setup is skipped there.
            if (CommonWindowBase.IsInDesignMode(this)) return;

            // The as-cast gives null for any other DataContext type; then nothing is registered
            // and no window can be opened.
            vmodel = (this.DataContext as OnVideoConferenceVModel);

            if (vmodel != null)
            {
                //获取窗口句柄 为设备安装时使用
                //获取窗口句柄
                IntPtr hander =((HwndSource)PresentationSource.FromVisual(this)).Handle;

                // The handle belongs to the top-level window hosting this control, not to the
                // control itself.
                vmodel.FacilitycVModel.ControlHandle = hander;
                
                // The meeting id in the token means only messages for this meeting reach the
                // handler.
                Messenger.Default.Register<bool>(this, "OpenPlugWindow" + vmodel._mettingId, M =>
                {
                    // The work is queued on the UI dispatcher, so the WinForms window is created
                    // and closed on the UI thread whichever thread sends the message, and the
                    // sender does not wait.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                   {
                       try
                       {
                           if (!M)
                           {

                               // A close message that arrives before any window was opened is
                               // ignored.
                               if (form == null) return;
                               // Unsubscribing before Close stops the model from calling into a
                               // closed form.
                               vmodel.RTMPVideoChangeCommand -= form.Vmodel_RTMPVideoChangeCommand;
                               form.IsError = false;
                               form.Close();
                           }
                           else
                           {
                               form = new VideoForm();
                               form.Text = vmodel.PlugWinName;
                               form.ShowInTaskbar = false;
                               form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                               form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                               
                               form.Width = vmodel.FacilitycVModel.CameraHelper.WinFrameSize.Width;
                               form.Height = vmodel.FacilitycVModel.CameraHelper.WinFrameSize.Height;

                               // The window sits above the top of the screen, so it exists without
                               // being seen: with a height of 480 its top edge is at -680.
                               form.Location = new System.Drawing.Point(0, -form.Height - 200);
                               vmodel.RTMPVideoChangeCommand += form.Vmodel_RTMPVideoChangeCommand;
                               form.PresenterId = vmodel._presenterId;
                               form.Show();
                           }


                       }
                       catch (Exception ex)
                       {
                           // The failure is logged and then rethrown, so it still surfaces from
                           // the dispatcher callback.
                           LogHelper.SaveLogInfo(this.GetType(), "###99##,隐藏窗口报错：" + ex,
                                                    LogHelper.LogLevel.Error);
                           throw;
                       }
                   }));
                });

               
               
            }
        }

        private void img_userVideo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && img_userVideo.HorizontalAlignment == HorizontalAlignment.Stretch)
            {
            }
        }
    }
}
