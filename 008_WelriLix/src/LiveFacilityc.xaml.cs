/*
 * Shows a camera preview whose start and stop follow the DisplayPictureChange dependency property.
 * A change of that property calls SetVideoDisplayPicture, which asks the DeviceListsVModel in
 * DataContext to preview into the videoPreview handle when the value is true and to stop when it
 * is false. Clicking the image collapses the whole control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.PlainObject.Enum;
using WelriLix.Services;
using WelriLix.PlainObject;
using System.ComponentModel;
using System.Windows.Markup;
using CommonServiceLocator;
using System.Drawing.Imaging;

namespace WelriLix
{
    /// <summary>
    /// LiveFacilityc.xaml 的交互逻辑
    /// </summary>
    public partial class LiveFacilityc : UserControl
    {
        /// <summary>
        /// The change callback runs only when the bool value actually changes through the property
        /// system.
        /// </summary>
        public static readonly DependencyProperty DisplayPictureChangeProperty =
                    DependencyProperty.Register("DisplayPictureChange", typeof(bool), typeof(LiveFacilityc), new PropertyMetadata(new PropertyChangedCallback(DisplayPictureChangeClick)));
        static void DisplayPictureChangeClick(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            (d as LiveFacilityc).SetVideoDisplayPicture(e.NewValue);
        }

        internal void SetNetworkSignalValue(object newValue)
        {
        }

        /// <summary>
        /// Does nothing when the value is null or when DataContext is not a DeviceListsVModel, so
        /// the binding must supply that view model before the property flips.
        /// </summary>
        private void SetVideoDisplayPicture(object newValue)
        {
            if (newValue == null)
                return;
            DeviceListsVModel dlVMObj = this.DataContext as DeviceListsVModel;
            if (dlVMObj == null)
                return;
            if ((bool)newValue)
            {
                dlVMObj.SetPreviewCamera(this.videoPreview.Handle);
            }
            else
            {
                dlVMObj.StopPreviewCamera();

            }
        }
        /// <summary>
        /// 作为控制摄像头显示位置时，可以把Panel隐藏掉
        /// 注意控制隐藏Panel时，摄像头的位置是不是归初始的位置摆放的
        /// </summary>
        public bool DisplayPictureChange { get { return (bool)GetValue(DisplayPictureChangeProperty); } set { SetValue(DisplayPictureChangeProperty, value); } }

        public LiveFacilityc()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(LiveFacilityc_Loaded);
        }

        private void LiveFacilityc_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns early in the designer. Nothing else runs in this handler.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Collapses this control itself, not just the image that was clicked.
            this.Visibility = Visibility.Collapsed;
        }
    }
}
