/*
 * Carries the number a NumericUpDown reports through ValueChanged.
 */
using System.Windows;

namespace WelriLix
{
    public class ValueChangedEventArgs : RoutedEventArgs
    {
        public double changedValue { get; set; }
    }
}
