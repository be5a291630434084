/*
 * Shows a four-bar signal strength indicator driven by the int NetworkSignalValue property. Each
 * change goes through SignalValueChange and SetNetworkSignalValue to DrawRectangle, which colours
 * bars LawnGreen from singa1 upward according to fixed thresholds and colours the remaining bars
 * Gray.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common.Refer;

namespace WelriLix
{
    /// <summary>
    /// NetworkSignal.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkSignal : UserControl
    {
        public NetworkSignal()
        {
            InitializeComponent();

        }

        #region DataContent -   网络灵敏度值
        /// <summary>
        /// The int default is 0 and no change callback runs for a default, so the bar colours come
        /// from the XAML until a value is first set.
        /// </summary>
        public static readonly DependencyProperty NetworkSignalValueProperty =
             DependencyProperty.Register("NetworkSignalValue", typeof(int), typeof(NetworkSignal),
             new PropertyMetadata(SignalValueChange));

        public int NetworkSignalValue
        {
            set { SetValue(NetworkSignalValueProperty, value); }
            get { return (int)GetValue(NetworkSignalValueProperty); }
        }

        private static void SignalValueChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //newvalue为当前值，oldvalue为原始值，相等则不变化？
            if (e.NewValue == e.OldValue)
                return;
            var my = d as NetworkSignal;
            my.SetNetworkSignalValue(e.NewValue);
        }

        /// <summary>
        /// The value arrives boxed from the change event; a non-null box is unboxed to int before
        /// drawing.
        /// </summary>
        private void SetNetworkSignalValue(object newValue)
        {
            if (newValue != null)
            {
                DrawRectangle((int)newValue);
            }
        }
        /// <summary>
        /// Bands: 90 and up lights four bars, 75 to 89 three, 51 to 74 two, 26 to 50 one, and
        /// anything lower, negatives included, none. Example: 60 lights singa1 and singa2 only.
        /// </summary>
        private void DrawRectangle(int wif)
        {
            if (90 <= wif)
            {
                // Every call assigns fresh brushes to all four bars, so no colour from an earlier
                // value carries over.
                singa4.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
                singa3.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
                singa2.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
                singa1.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
            }
            else if (75 <= wif & wif < 90)
            {
                singa4.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                singa3.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
                singa2.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
                singa1.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
            }
            else if (51 <= wif & wif < 75)
            {
                singa4.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                singa3.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                singa2.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
                singa1.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
            }
            else if (26 <= wif & wif < 51)
            {
                singa4.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                singa3.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                singa2.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                singa1.Fill = new SolidColorBrush(System.Windows.Media.Colors.LawnGreen);
            }
            else
            {
                // Values below 26 reach this branch and grey out every bar, the same look as a
                // zero signal.
                singa4.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                singa3.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                singa2.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
                singa1.Fill = new SolidColorBrush(System.Windows.Media.Colors.Gray);
            }
        }

        #endregion
    }
}
