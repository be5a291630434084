/*
 * When loaded, the control listens for a bool message under the token "ScreenCaptureViewChange"
 * and resets its text to 3 each time one arrives. A true message starts a background countdown
 * that sleeps one second per step and posts each new number to the UI thread through the
 * Dispatcher, ending on 0; a false message only resets the text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;
using System.Threading;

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
            Loaded += CountDownControl_Loaded;
        }


        private void CountDownControl_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<bool>(this, "ScreenCaptureViewChange", M =>
            {
                txt_time.Text = "3";
                if (M)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // Three passes of the loop show 2, 1 and 0, and the final post writes 0
                        // once more.
                        var i = 3;
                        do
                        {
                            Thread.Sleep(1000);
                            i -= 1;
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                txt_time.Text = i.ToString();
                            }));
                        }
                        while (i > 0);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            txt_time.Text = "0";
                        }));
                    });
                }
            });
        }
    }
}
