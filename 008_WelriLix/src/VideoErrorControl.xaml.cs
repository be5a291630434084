/*
 * Shows a camera or stream error state chosen by the ErrorType dependency property and turns its
 * retry button into a bubbling ReTryClick routed event. A change of ErrorType calls
 * SetVideoErrorTypel, which switches between the loading animation and an error message. That
 * method also decides whether the retry button is visible.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.PlainObject.Enum;

namespace WelriLix
{
    /// <summary>
    /// VideoErrorControl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoErrorControl : UserControl
    {
        /// <summary>
        /// Runs only when the property system sees ErrorType change. The initial default value does
        /// not call it, so the markup's initial visibility stays in place until ErrorType is first
        /// set to a different value.
        /// </summary>
        static void OnErrorTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;
            (d as VideoErrorControl).SetVideoErrorTypel(e.NewValue);
        }
        /// <summary>
        /// The value arrives boxed and is cast straight to VideoErrorType. The retry button is
        /// shown only for lost-camera, push-failure and low-memory errors.
        /// </summary>
        private void SetVideoErrorTypel(object newValue)
        {
            
            // Load shows only the animated image and returns early, skipping the shared
            // tail below. Every other case falls through to that tail, which hides the image and
            // shows the text. A value with no case keeps the old text and retry button but still
            // shows the text.
            switch ((VideoErrorType)newValue)
            {
                case VideoErrorType.Load:
                       
                    this.gifImage.Visibility = Visibility.Visible;
                    this.tb_ErrorContrnt.Visibility = Visibility.Collapsed;
                    this.but_Retry.Visibility = Visibility.Collapsed;
                    return;
                case VideoErrorType.VideoNoPlug:
                    this.tb_ErrorContrnt.Text = "没有接入摄像头";
                    this.but_Retry.Visibility = Visibility.Collapsed;
                    break;
                case VideoErrorType.VideoLostAndError:
                    this.tb_ErrorContrnt.Text = "摄像头异常或已被拔出";
                    this.but_Retry.Visibility = Visibility.Visible;
                    break;
                case VideoErrorType.VideoStopped:
                    this.tb_ErrorContrnt.Text = "已关闭视频";
                    this.but_Retry.Visibility = Visibility.Collapsed;
                    break;
                case VideoErrorType.RTMPServerError:
                    this.tb_ErrorContrnt.Text = "推送音视频失败";
                    this.but_Retry.Visibility = Visibility.Visible;
                    break;
                case VideoErrorType.PCConditionError:
                    this.tb_ErrorContrnt.Text = "可用内存不足,请清理内存后重新发言";
                    this.but_Retry.Visibility = Visibility.Visible;
                    break;
            }
            this.gifImage.Visibility = Visibility.Collapsed;
            this.tb_ErrorContrnt.Visibility = Visibility.Visible;
        }
        public VideoErrorType ErrorType
        {
            get { return (VideoErrorType)GetValue(ErrorTypeProperty); }
            set { SetValue(ErrorTypeProperty, value); }
        }
        /// <summary>
        /// Registered with a change callback and no explicit default, so the default is the enum's
        /// zero value.
        /// </summary>
        public static readonly DependencyProperty ErrorTypeProperty =
                    DependencyProperty.Register("ErrorType", typeof(VideoErrorType), typeof(VideoErrorControl), new PropertyMetadata(OnErrorTypeChanged));
        //auto set to bubble.
        public static readonly RoutedEvent ReTryClickEvent = EventManager.RegisterRoutedEvent("ReTryClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VideoErrorControl));
        /// <summary>
        /// Handlers are kept in the routed event store rather than in a delegate field, so they can
        /// also be attached on ancestor elements through ReTryClickEvent.
        /// </summary>
        public event RoutedEventHandler ReTryClick
        {
            add { AddHandler(ReTryClickEvent, value); }
            remove { RemoveHandler(ReTryClickEvent, value); }
        }
        public VideoErrorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-raises the inner button's click as ReTryClick with this control as source. Because
        /// the event bubbles, ancestors that handle ReTryClick can react without knowing about the
        /// inner button.
        /// </summary>
        private void but_ReTryClick(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs eventArgs = new RoutedEventArgs(ReTryClickEvent, this);
            RaiseEvent(eventArgs);
        }
    }
}
