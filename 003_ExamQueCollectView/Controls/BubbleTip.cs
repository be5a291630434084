/*
 * A message tip that sits over the top centre of its container and shows white text on a rounded,
 * semi-transparent dark box. It collapses itself three seconds later. ShowMessage may be called
 * from any thread, because it re-posts itself to the control's dispatcher. It then restarts the
 * shared timer, so each new message gets the full three seconds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ExamQueCollect.Controls
{
    /// <summary>
    /// 气泡提示：显示一条消息，几秒后自动隐藏
    /// </summary>
    public class BubbleTip : ContentControl
    {
        private readonly DispatcherTimer hideTimer;
        private readonly TextBlock messageText;

        public BubbleTip()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Top;
            // Clicks pass through to the controls underneath while the tip is shown.
            IsHitTestVisible = false;
            Visibility = Visibility.Collapsed;
            messageText = new TextBlock { TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White };
            Content = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x33, 0x33, 0x33)),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(15, 8, 15, 8),
                Margin = new Thickness(10),
                Child = messageText
            };
            hideTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            hideTimer.Tick += (sender, e) =>
            {
                // Stopping inside the handler makes each start produce a single tick.
                hideTimer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        public void ShowMessage(string message)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => ShowMessage(message)));
                return;
            }
            messageText.Text = message;
            Visibility = Visibility.Visible;
            hideTimer.Stop();
            hideTimer.Start();
        }
    }
}
