/*
 * Draws a six-bar signal meter from the integer NetworkSignalValue. Setting the property goes
 * through the dependency-property change callback, then SetNetworkSignalValue, then DrawRectangle.
 * DrawRectangle picks a band for the value and paints the bars singal0 to singal5, LawnGreen from
 * the lowest bar up and Gray for the rest. The callback does not run for the default value 0, so
 * until the property is first set the bars keep whatever fill the XAML gives them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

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

        #region 自定义属性

        /// <summary>
        /// 网络信号值
        /// </summary>
        public int NetworkSignalValue
        {
            get { return (int)GetValue(NetworkSignalValueProperty); }
            set
            {
                SetValue(NetworkSignalValueProperty, value);
            }
        }

        /// <summary>
        /// The metadata supplies only a change callback, so the default value is 0.
        /// </summary>
        public static readonly DependencyProperty NetworkSignalValueProperty = DependencyProperty.Register("NetworkSignalValue",
            typeof(int), typeof(NetworkSignal), new PropertyMetadata(SignalValueChange));

        /// <summary>
        /// WPF raises this callback only after the stored value has changed; it forwards the boxed
        /// new value to the instance that owns the property.
        /// </summary>
        private static void SignalValueChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //判断新值
            if (e.NewValue == e.OldValue) return;
            (d as NetworkSignal).SetNetworkSignalValue(e.NewValue);
        }


        #endregion

        #region method

        /// <summary>
        /// 设置信号控件的值
        /// </summary>
        private void SetNetworkSignalValue(object newValue)
        {
            // The value is unboxed to int here; any non-null value is drawn.
            if (newValue != null)
                DrawRectangle((int)newValue);
        }

        /// <summary>
        /// 显示信号差距
        /// </summary>
        /// <param name="wif">信号值</param>
        private void DrawRectangle(int wif)
        {
            // The branches test the value from high to low, and each one sets all six bars. Lit
            // bars by band: 90 and above, 6; 75 to 89, 5; 51 to 74, 4; 26 to 50, 3; 1 to 25, 2; 0
            // or below, none. Example: 60 fails the first two tests and passes 51 <= 60 < 75, so
            // singal0 to singal3 turn green and singal4 and singal5 turn gray. The
            // non-short-circuit & gives the same result as && here.
            if (90 <= wif)//1级 极好 
            {
                singal0.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal1.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal2.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal3.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal4.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal5.Fill = new SolidColorBrush(Colors.LawnGreen);
            }
            else if (75 <= wif & wif < 90)//2级 很好
            {
                singal0.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal1.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal2.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal3.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal4.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal5.Fill = new SolidColorBrush(Colors.Gray);
            }
            else if (51 <= wif & wif < 75)//3级 好
            {
                singal0.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal1.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal2.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal3.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal4.Fill = new SolidColorBrush(Colors.Gray);
                singal5.Fill = new SolidColorBrush(Colors.Gray);
            }
            else if (26 <= wif & wif < 51)//4级 一般
            {
                singal0.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal1.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal2.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal3.Fill = new SolidColorBrush(Colors.Gray);
                singal4.Fill = new SolidColorBrush(Colors.Gray);
                singal5.Fill = new SolidColorBrush(Colors.Gray);
            }
            else if (0 < wif & wif < 26)//5级 差
            {
                singal0.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal1.Fill = new SolidColorBrush(Colors.LawnGreen);
                singal2.Fill = new SolidColorBrush(Colors.Gray);
                singal3.Fill = new SolidColorBrush(Colors.Gray);
                singal4.Fill = new SolidColorBrush(Colors.Gray);
                singal5.Fill = new SolidColorBrush(Colors.Gray);
            }
            else
            {
                singal0.Fill = new SolidColorBrush(Colors.Gray);
                singal1.Fill = new SolidColorBrush(Colors.Gray);
                singal2.Fill = new SolidColorBrush(Colors.Gray);
                singal3.Fill = new SolidColorBrush(Colors.Gray);
                singal4.Fill = new SolidColorBrush(Colors.Gray);
                singal5.Fill = new SolidColorBrush(Colors.Gray);
            }
        }

        #endregion method
    }
}
