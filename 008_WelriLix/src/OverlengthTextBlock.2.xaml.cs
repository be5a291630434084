/*
 * Shows a text in a short view (txt_brief) and a full view (txt_allinfo), both holding the same
 * string, with an optional button that toggles between them. DataContent feeds both text blocks,
 * IsDisplayOperate shows or hides the button, and OnApplyTemplate reapplies the text and resets
 * the control to the short view.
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

        #region 依赖属性

        #region DataContent -   数据内容

        /// <summary>
        /// Registered under the name "DataContent" although the field is called
        /// ItemsSourceProperty; the DataContent wrapper below reads and writes through it.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
             DependencyProperty.Register("DataContent", typeof(string), typeof(OverlengthTextBlock),
             new PropertyMetadata(OnDataContentChanged));

        private static void OnDataContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //newvalue为当前值，oldvalue为原始值，相等则不变化？
            if (e.NewValue == e.OldValue)
                return;
            var my = d as OverlengthTextBlock;
            my.SetDataContent(e.NewValue as string);
        }
        void SetDataContent(string v)
        {
            txt_brief.Text = v;
            txt_allinfo.Text = v;
        }
       
        public string DataContent
        {
            set { SetValue(ItemsSourceProperty, value); }
            get { return (string)GetValue(ItemsSourceProperty); }
        }
        #endregion

        #region IsDisplayOperate -   操作按钮是否显示

        public static readonly DependencyProperty IsDisplayOperateProperty =
            DependencyProperty.Register("IsDisplayOperate", typeof(bool), typeof(OverlengthTextBlock),
            new PropertyMetadata(SetIsDisplayOperateChanged));
        /// <summary>
        /// The bool default is false and its callback does not run for a default, so the button
        /// keeps its XAML state until the property is set.
        /// </summary>
        private static void SetIsDisplayOperateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            var my = d as OverlengthTextBlock;
            my.SetsDisplayOperate((bool)e.NewValue);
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
                // Hidden rather than Collapsed, so the button's layout space is kept.
                but_operate.Visibility = Visibility.Hidden;
                but_operate.Content = "隐藏 ▼";
            }
        }

        public bool IsDisplayOperate
        {
            set { SetValue(IsDisplayOperateProperty, value); }
            get { return (bool)GetValue(IsDisplayOperateProperty); }
        }

        #endregion


        #endregion

        #region 重载
        /// <summary>
        /// Pushes the current DataContent into both text blocks and forces the short view, whatever
        /// state the toggle was in.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            SetDataContent(DataContent);
            txt_brief.Visibility = Visibility.Visible;
            txt_allinfo.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region 操作

        private void OperateClick(object sender,RoutedEventArgs e)
        {
            // The toggle state is read from txt_allinfo: collapsed means the short view is
            // showing, so the click expands to the full text and relabels the button to hide.
            if (txt_allinfo.Visibility == Visibility.Collapsed)
            {
                but_operate.Content = "隐藏 ▼";
                txt_brief.Visibility = Visibility.Hidden;
                txt_allinfo.Visibility = Visibility.Visible;
            }
            else
            {
                but_operate.Content = "展开▼";
                txt_brief.Visibility = Visibility.Visible;
                txt_allinfo.Visibility = Visibility.Collapsed;
            }
        }

        #endregion
    }
}
