/*
 * Reports the page a Navigator moved to and the date last chosen in its picker.
 */
using System;
using System.Windows;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    public class PageChangedEventArgs : RoutedEventArgs
    {
        public int CurrentPageIndex { get; set; }

        public Nullable<DateTime> selectTime { get; set; }
    }
}
