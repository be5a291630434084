/*
 * Lets PageChanging handlers see the old and new page numbers and veto the move through IsCancel.
 */
using System.Windows;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    public class PageChangingEventArgs : RoutedEventArgs
    {
        public int OldPageIndex { get; set; }
        public int NewPageIndex { get; set; }

        public bool IsCancel { get; set; }
    }
}
