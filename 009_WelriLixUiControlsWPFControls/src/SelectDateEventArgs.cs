/*
 * Carries the date picked in a Navigator, null when the selection is cleared.
 */
using System;
using System.Windows;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    public class SelectDateEventArgs : RoutedEventArgs
    {

        public DateTime? selectDateTime { get; set; }
    }
}
