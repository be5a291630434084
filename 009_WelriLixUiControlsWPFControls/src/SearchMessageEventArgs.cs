/*
 * Carries a Navigator search: the time-range combo index and the trimmed search text.
 */
using System;
using System.Windows;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    public class SearchMessageEventArgs : RoutedEventArgs
    {
        public int searchTimeRange { get; set; }

        public String searchMessageContent { get; set; }
    }
}
