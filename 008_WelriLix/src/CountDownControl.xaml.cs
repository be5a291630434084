/*
 * Shows a three-second countdown in txt_time whenever a true value arrives under the
 * "ScreenCaptureViewChange" message token. The subscription is made once the control has loaded,
 * and the countdown runs on a worker task that posts every text change back to the UI thread.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// CountDownControl.xaml 的交互逻辑
    /// </summary>
    public partial class CountDownControl : UserControl
    {
        public CountDownControl()
        {
            InitializeComponent();
            this.Loaded += CountDownControl_Loaded;

        }

        private void CountDownControl_Loaded(object sender, RoutedEventArgs e)
        {
            //监听共享屏幕窗口打开
            Messenger.Default.Register<bool>(this, "ScreenCaptureViewChange", M =>
            {
                // Runs for both true and false messages, so a false message only resets the
                // display to 3 and starts no countdown.
                txt_time.Text = "3";
                if (M)
                {
                    // Sleeping on a worker task keeps the UI thread free; txt_time may only be
                    // touched through the Dispatcher.
                    Task.Factory.StartNew(() =>
                    {
                        int time = 3;
                        do
                        {
                            Thread.Sleep(1000);
                            time--;
                            this.Dispatcher.BeginInvoke(new Action(delegate
                            {
                                txt_time.Text = time.ToString();
                            }));

                        } while (time > 0);
                        // The loop shows 2, 1 and 0 at one-second steps and ends when time reaches
                        // 0; this queues a final "0".
                        this.Dispatcher.BeginInvoke(new Action(delegate
                        {
                            txt_time.Text = "0";
                        }));

                    });
                }
            });
        }

    }
}
