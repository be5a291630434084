/*
 * Notification window that shows a trimmed message and closes itself after five seconds through a
 * one-shot DispatcherTimer. A click on its close area instead closes it once the closeWin_effect
 * storyboard finishes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace WelriLix
{
    /// <summary>
    /// CueOnline.xaml 的交互逻辑
    /// </summary>
    public partial class CueOnline : Window
    {
        private DispatcherTimer _timerDelay;
        public CueOnline(string mesg)
        {
            InitializeComponent();
            // mesg must not be null, since Trim is called on it.
            TitleLabel.Text = mesg.Trim();
            this.Left = Location.WindowWidth - 255;
            this.Top = Location.WindowHeight ;
            this._timerDelay = new DispatcherTimer();
            this._timerDelay.Interval = TimeSpan.FromSeconds(5);
            this._timerDelay.Tick += new EventHandler(timer_tick);
            this._timerDelay.Start();
        }

        void timer_tick(object sender, EventArgs arg)
        {
            this._timerDelay.Stop();
            // Stopping the timer and unhooking the handler makes it fire at most once.
            this._timerDelay.Tick -= timer_tick;
            this.Close();
        }

        /// <summary>
        /// Set only when the storyboard completes; after that, clicks no longer start the
        /// animation.
        /// </summary>
        private bool isclose;
        private void WinClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isclose)
            {
                Storyboard sa = Resources["closeWin_effect"] as Storyboard;
                sa.Completed += delegate
                {
                    isclose = true;
                    Close();
                };
                sa.Begin();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        delegate void rollWindow();
    }
}
