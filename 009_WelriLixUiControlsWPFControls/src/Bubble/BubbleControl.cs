using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// The main window's bubble tip: shows Text; Type is the tip style (the template colours
    /// types 2 and 3) and IsBusy shows a busy bar under the text.
    /// </summary>
    public class BubbleControl : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BubbleControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(int), typeof(BubbleControl), new PropertyMetadata(0));

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(BubbleControl), new PropertyMetadata(false));

        static BubbleControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BubbleControl), new FrameworkPropertyMetadata(typeof(BubbleControl)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public int Type
        {
            get { return (int)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }
    }
}
