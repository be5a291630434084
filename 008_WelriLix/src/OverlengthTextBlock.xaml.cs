/*
 * Shows one string in two text blocks, a brief view in txt_brief and a full view in txt_allinfo.
 * The button but_operate switches between the two views. DataContent feeds both blocks through its
 * change callback and again when the template is applied. IsDisplayOperate shows or hides the
 * button and resets its label. OnApplyTemplate always starts the control in the brief view, and
 * OperateClick then swaps the views on each press.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// OverlengthTextBlock.xaml 的交互逻辑
    /// </summary>
    public partial class OverlengthTextBlock : UserControl
    {
        public OverlengthTextBlock()
        {
            InitializeComponent();
        }

        #region Dependency Property

        //申明绑定属性
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("DataContent",//依赖属性的名称
              typeof(string),//依赖属性的类型
              typeof(OverlengthTextBlock),//依赖属性的属性
              new PropertyMetadata(OnDataContentChanged)//依赖属性的改变事件处理函数
            );
        //依赖属性的改变事件处理函数
        static void OnDataContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //判断新值
            if (e.NewValue == e.OldValue) return;
            (d as OverlengthTextBlock).SetDataContent(e.NewValue as string);
        }

        /// <summary>
        /// 是否显示操作按钮
        /// </summary>
        public static readonly DependencyProperty IsDisplayOperateProperty = DependencyProperty.Register("IsDisplayOperate",//依赖属性的名称
              typeof(bool),//依赖属性的类型
              typeof(OverlengthTextBlock),//依赖属性的属性
              new PropertyMetadata(SetIsDisplayOperateChanged)//依赖属性的改变事件处理函数
            );
        /// <summary>
        /// This callback is not raised for the default value false, so the button's initial
        /// visibility comes from the XAML until the property is first set.
        /// </summary>
        private static void SetIsDisplayOperateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //判断新值
            if (e.NewValue == e.OldValue) return;
            (d as OverlengthTextBlock).SetsDisplayOperate((bool)e.NewValue);
        }
        private void SetsDisplayOperate(bool newValue)
        {
            if (newValue)
            {
                but_operate.Visibility = Visibility.Visible;
                but_operate.Content = "展开 ▼";
            }
            else
            {
                // Hidden still reserves the button's layout space; Collapsed would not.
                but_operate.Visibility = Visibility.Hidden;
                but_operate.Content = "隐藏 ▼";
            }
        }

        /// <summary>
        /// Both blocks always hold the same text; only their visibility decides which one the user
        /// sees.
        /// </summary>
        private void SetDataContent(string v)
        {
            txt_brief.Text = v;
            txt_allinfo.Text = v;
        }

        //CLR属性包装
        public string DataContent
        {
            get
            {
                return (string)GetValue(OverlengthTextBlock.ItemsSourceProperty);
            }
            set
            {
                SetValue(OverlengthTextBlock.ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// 是否显示操作按钮
        /// </summary>
        public bool IsDisplayOperate
        {
            get
            {
                return (bool)GetValue(OverlengthTextBlock.IsDisplayOperateProperty);
            }
            set
            {
                SetValue(OverlengthTextBlock.IsDisplayOperateProperty, value);
            }
        }


        #endregion Dependency Property

        #region ApplyTemplate

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Pushes the current DataContent into both blocks again. This covers a value that was
            // assigned before the template was applied.
            this.SetDataContent(this.DataContent);
            // Every template application returns the control to the brief view, whatever state it
            // was in before.
            txt_brief.Visibility = Visibility.Visible;
            txt_allinfo.Visibility = Visibility.Collapsed;
        }

        #endregion ApplyTemplate

        #region Event

        private void OperateClick(object sender, RoutedEventArgs e)
        {
            // The state is read from txt_allinfo's visibility, not stored in a field. Starting
            // from the brief view, the first click shows the full text and the second click
            // returns to the brief view.
            if (txt_allinfo.Visibility == Visibility.Collapsed)
            {
                but_operate.Content = "隐藏 ▼";
                txt_brief.Visibility = Visibility.Collapsed;
                txt_allinfo.Visibility = Visibility.Visible;
            }
            else
            {
                but_operate.Content = "展开▼";
                txt_brief.Visibility = Visibility.Visible;
                txt_allinfo.Visibility = Visibility.Collapsed;
            }
        }

        #endregion Event
    }
}
