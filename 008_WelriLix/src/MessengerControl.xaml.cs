/*
 * Shows a two-button prompt whose texts and panels are driven by dependency properties.
 * DisplayText, GoButText and ConfirmButText pass their new values straight into tb_Content,
 * but_goName and but_Confirm through static change callbacks. IsStartLiveTip switches between the
 * live-stream tip panel and the share tip panel. The two click handlers raise the bubbling
 * CancelCommand and ContinueCommand events with this control as source, so a hosting view reacts
 * by subscribing to them rather than by calling into the control.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// MessengerControl.xaml 的交互逻辑
    /// </summary>
    public partial class MessengerControl : UserControl
    {
        /// <summary>
        /// 1、取消、继续命令事件
        /// </summary>
        public static readonly RoutedEvent ContinueCommandEvent = EventManager.RegisterRoutedEvent(
            "ContinueCommand",                              // 路由事件的名称 
            RoutingStrategy.Bubble,                     // 路由策略 
            typeof(RoutedPropertyChangedEventArgs<object>), // 事件处理程序的类型 
            typeof(MessengerControl));                        // 拥有此路由事件的类型 

        /// <summary>
        /// The wrapper only adds and removes handlers on CancelCommandEvent, which is raised from
        /// but_goName_Click.
        /// </summary>
        public event RoutedEventHandler CancelCommand
        {
            add { this.AddHandler(CancelCommandEvent, value); }
            remove { this.RemoveHandler(CancelCommandEvent, value); }
        }
        /// <summary>
        /// 取消、继续命令事件
        /// </summary>
        public static readonly RoutedEvent CancelCommandEvent = EventManager.RegisterRoutedEvent(
            "CancelCommand",                              // 路由事件的名称 
            RoutingStrategy.Bubble,                     // 路由策略 
            typeof(RoutedPropertyChangedEventArgs<object>), // 事件处理程序的类型 
            typeof(MessengerControl));                        // 拥有此路由事件的类型 

        public event RoutedEventHandler ContinueCommand
        {
            add { this.AddHandler(ContinueCommandEvent, value); }
            remove { this.RemoveHandler(ContinueCommandEvent, value); }
        }
        /// <summary>
        /// 2、控制是否显示发起直播提示
        /// </summary>
        public bool IsStartLiveTip
        {
            // The value lives in IsStartLiveTipProperty, and SetControlTipContent runs only
            // through that property's change callback.
            get { return (bool)GetValue(IsStartLiveTipProperty); }
            set { SetValue(IsStartLiveTipProperty, value); }
        }
        /// <summary>
        /// 底部文本提示信息
        /// </summary>
        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }
        /// <summary>
        /// 文本提示信息
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty =
            DependencyProperty.Register("DisplayText", typeof(string), typeof(MessengerControl), new PropertyMetadata(OnDisplayTextChanged));
        private static void OnDisplayTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Compares the old and new values as object references, so the early return triggers
            // only when both are the same instance.
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as MessengerControl).SetTipText(e.NewValue as string);
        }
        private void SetTipText(string v)
        {
            this.tb_Content.Text = v;
        }

        public string GoButText
        {
            get { return (string)GetValue(GoButTextProperty); }
            set { SetValue(GoButTextProperty, value); }
        }

        /// <summary>
        /// 右确认按钮提示信息显示
        /// </summary>
        public static readonly DependencyProperty GoButTextProperty =
            DependencyProperty.Register("GoButText", typeof(string), typeof(MessengerControl), new PropertyMetadata(GoButTextChanged));

        /// <summary>
        /// Keeps the right button's label in step with GoButText; but_goName is also the button
        /// whose click raises CancelCommand.
        /// </summary>
        private static void GoButTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as MessengerControl).SetGoButName(e.NewValue as string);
        }

        private void SetGoButName(string v)
        {
            this.but_goName.Content = v;
        }

        /// <summary>
        /// 控制显示发起直播提示的控件
        /// </summary>
        public static readonly DependencyProperty IsStartLiveTipProperty =
            DependencyProperty.Register("IsStartLiveTip", typeof(bool), typeof(MessengerControl), new PropertyMetadata(IsStartLiveTipChanged));

        /// <summary>
        /// The new value is unboxed to bool. The property is typed bool with a default of false, so
        /// this callback runs when the value moves between true and false.
        /// </summary>
        private static void IsStartLiveTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as MessengerControl).SetControlTipContent((bool)e.NewValue);
        }

        /// <summary>
        /// Both branches collapse tb_Content, so after any switch the DisplayText line stays
        /// hidden. With true, the live tip is visible and the share tip is collapsed; with false,
        /// it is the reverse.
        /// </summary>
        private void SetControlTipContent(bool obj)
        {
            if (obj)
            {
                this.grd_liveTip.Visibility = Visibility.Visible;
                this.grd_SharePcTip.Visibility = Visibility.Collapsed;
                this.tb_Content.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.grd_liveTip.Visibility = Visibility.Collapsed;
                this.grd_SharePcTip.Visibility = Visibility.Visible;
                this.tb_Content.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 左按钮提示信息显示
        /// </summary>
        public string ConfirmButText
        {
            get { return (string)GetValue(ConfirmButTextProperty); }
            set { SetValue(ConfirmButTextProperty, value); }
        }
        /// <summary>
        /// 左按钮提示信息显示
        /// </summary>
        public static readonly DependencyProperty ConfirmButTextProperty =
            DependencyProperty.Register("ConfirmButText", typeof(string), typeof(MessengerControl), new PropertyMetadata(ConfirmButTextChanged));

        /// <summary>
        /// Copies ConfirmButText into the Content of but_Confirm, the left button, in the same way
        /// as the other text callbacks.
        /// </summary>
        private static void ConfirmButTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            (d as MessengerControl).SetConfirmButName(e.NewValue as string);
        }

        private void SetConfirmButName(string str)
        {
            this.but_Confirm.Content = str;
        }




        public MessengerControl()
        {
            // InitializeComponent creates the named elements that the change callbacks write into.
            InitializeComponent();
        }

        private void but_goName_Click(object sender, RoutedEventArgs e)
        {
            // Bubbles CancelCommandEvent up from this control, so a parent's handler sees this
            // MessengerControl as Source.
            RoutedEventArgs args = new RoutedEventArgs(CancelCommandEvent, this);
            this.RaiseEvent(args);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Raises ContinueCommandEvent, the counterpart of the cancel click, along the same
            // bubbling route.
            RoutedEventArgs args = new RoutedEventArgs(ContinueCommandEvent, this);
            this.RaiseEvent(args);
        }
    }
}
