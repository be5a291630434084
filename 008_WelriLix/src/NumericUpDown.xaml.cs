/*
 * A numeric spinner. Value starts at 500 and changes by Increment when the up and down buttons are
 * clicked, clamped to MaxValue and MinValue; it can also change by typing in ValueText. Typed text
 * that fails to parse or falls outside the range turns the border red and resets both the text and
 * Value to 0. Every Value assignment raises PropertyChanged so bindings follow, while ValueChanged
 * fires only from text edits that parse. DoubleValueConverter turns the double into text and back
 * for such a binding.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace WelriLix
{
	/// <summary>
	/// NumericUpDown.xaml 的交互逻辑
	/// </summary>
	public partial class NumericUpDown : UserControl, INotifyPropertyChanged
	{
        private double numericValue=500.0;

        /// <summary>
        /// Increment, MaxValue and MinValue are plain properties defaulting to 0, so the host must
        /// set them. With MaxValue left at 0, an up click from 500 gives Value 0.
        /// </summary>
        public double Increment { get; set; }

        public double MaxValue { get; set; }

        public double MinValue { get; set; }

        public delegate void ValueChangedRouteEventHandler(object sender, ValueChangedEventArgs e);


        public event ValueChangedRouteEventHandler ValueChanged;

        public double Value
        {
            get
            {
                return numericValue;
            }
            set
            {
                // No range check is done here; only the buttons and the text handler clamp or
                // reset.
                numericValue = value;
                NotifyPropertyChanged("Value");
            }
        }

		public NumericUpDown()
		{
			this.InitializeComponent();
          
        }

        //点击向上按钮事件
        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Example: Value 500, Increment 10 and MaxValue 505 give 510, which is over the limit,
            // so Value becomes 505.
            double newForecast = Value + Increment;
            if (newForecast > MaxValue)
            {
                Value = MaxValue;
            }
            else
            {
                Value= newForecast; 
            }
        }

        //点击向下按钮事件
        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the up button: with MinValue 0, Increment 10 and Value 4, the result -6 is
            // clamped to 0.
            double newForecast = Value - Increment;
            if (newForecast < MinValue)
            {
                Value = MinValue;
            }
            else
            {
                Value = newForecast; 
            }
        }

        //输入框TextChanged事件

        private void ValueText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The new text is parsed first and the range checks read the parsed number.
            try
            {
                // Double.Parse reads the text with the current culture; empty or non-numeric text
                // throws and lands in the catch branch.
                double parsedValue = Double.Parse(ValueText.Text);
                if (parsedValue < MinValue)
                {
                    // An out-of-range entry is not clamped; it is replaced by 0 both in the box
                    // and in Value. Example: with MinValue 1 and MaxValue 100, typing 150 gives
                    // text "0" and Value 0.
                    ValueText.BorderThickness = new System.Windows.Thickness(1);
                    ValueText.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    ValueText.Text = "0";
                    Value = 0;
                }
                else if (parsedValue > MaxValue)
                {
                    ValueText.BorderThickness = new System.Windows.Thickness(1);
                    ValueText.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    ValueText.Text = "0";
                    Value = 0;
                }
                else
                {
                    // An accepted entry hides the error border again.
                    ValueText.BorderThickness = new System.Windows.Thickness(0);
                    ValueText.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Black);
                    
                    Value = parsedValue;
                }
                // Raised after any parsed entry, including one reset to 0, but not after a parse
                // failure.
                if (ValueChanged != null)
                {
                    ValueChanged.Invoke(this, new ValueChangedEventArgs { changedValue = Value });
                }               
            }
            catch (Exception)
            {
                ValueText.BorderThickness = new System.Windows.Thickness(1);
                ValueText.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Red);
                ValueText.Text = "0";
                Value = 0;
            }            
        }

        //输入框失去焦点事件
        private void ValueText_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Re-parses the final text without range checks; text that does not parse sets
                // Value to 0.
                Value = Double.Parse(ValueText.Text);
            }
            catch (Exception)
            {
                Value = 0;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
	}

    /// <summary>
    /// 用于将double数据绑定为字符串
    /// </summary>
    [ValueConversion(typeof(double), typeof(String))]
    public class DoubleValueConverter : IValueConverter
    {

        public Object Convert(Object value, Type targetType,
            Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value throws here and is returned as "0".
                return value.ToString(); 
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public Object ConvertBack(Object value, Type targetType,
            Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Text that does not parse converts back as 0.
                return Double.Parse((String)value);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
