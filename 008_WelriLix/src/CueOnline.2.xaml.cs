/*
 * Shows a short notification window with a trimmed message, positioned from Location's width and
 * height, that closes itself after five seconds or earlier when the close control is clicked. The
 * constructor sets the text and position, then starts a DispatcherTimer. The tick handler stops
 * and detaches the timer before closing. The click handler plays the closeWin_effect storyboard
 * and closes the window only when it finishes.
 */
using WelriLix.mvc;
using WelriLix.mvc.core;
using WelriLix.mvc.EventType;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using WelriLix.TextControl;
using WelriLix.TextControl.TextFont;
using WelriLix.Services;
using WelriLix.PlainObject;
using WelriLix.Network;
using AgsXMPP.protocol.extensions.nickname;
using System.Windows.Media.Animation;
using WelriLix.utils;
using WelriLix.DataAccess;
using Microsoft.Practices.ServiceLocation;
using WelriLix.Theme;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using WelriLix.ThreeTools;
using System.Timers;
using AuraPhotoViewer;
using WelriLix.Win32;
using AlreRa;
using System.Diagnostics.Contracts;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace WelriLix
{
    /// <summary>
    /// CueOnline.xaml 的交互逻辑
    /// </summary>
    public partial class CueOnline : Window
    {
        private delegate void rollWindow();
        DispatcherTimer _timerDelay = null;

        bool isclose = false;

        public CueOnline(string mesg)
        {
            InitializeComponent();

            // Trim drops surrounding whitespace; a null mesg would throw here, before the timer is
            // created.
            this.TitleLabel.Text = mesg.Trim();

            // Left is 255 less than Location.WindowWidth, so a width of 1920 gives 1665.
            this.Left = Location.WindowWidth - 255; //窗口屏幕宽度减窗口宽      
            this.Top = Location.WindowHeight; ;

            _timerDelay = new DispatcherTimer();
            _timerDelay.Interval = TimeSpan.FromSeconds(5);
            _timerDelay.Tick += new EventHandler(timer_tick);
            _timerDelay.Start();
        }

        private void timer_tick(object sender, EventArgs arg)
        {
            _timerDelay.Stop();
            // Removing a new delegate instance still detaches the handler, because delegate
            // equality compares target and method.
            _timerDelay.Tick -= new EventHandler(timer_tick);
            this.Close();
        }

        /// <summary>
        /// 提前关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isclose)
            {
                // The storyboard comes from the window's resources, and closing waits for its
                // Completed event so the effect plays first.
                System.Windows.Media.Animation.Storyboard sb = this.Resources["closeWin_effect"] as Storyboard;
                sb.Completed += delegate(object a, EventArgs b)
                {
                    isclose = true;
                    this.Close();
                };
                sb.Begin();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
