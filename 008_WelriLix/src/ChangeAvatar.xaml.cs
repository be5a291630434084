/*
 * Lets the user click a tile in a source image and shows a 60x60 block copied from that tile in a
 * preview image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelriLix
{
    /// <summary>
    /// ChangeAvatar.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeAvatar : Window
    {
        public ChangeAvatar()
        {
            InitializeComponent();
        }

        private void headerSourceImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(sender as Image);
            // The click is snapped down to a 70-pixel grid. For example, a click at (150, 40)
            // gives cell (2, 0) and offset (140, 0), so pixels 140–199 across and 0–59 down are
            // copied.
            int Xangle = (int)point.X / 70;
            int Yangle = (int)point.Y / 70;
            BitmapSource bitmapSrc = (headerSourceImg.Source as BitmapSource);
            int offsetX = Xangle * 70;
            int offsetY = Yangle * 70;
            Int32Rect rect = new Int32Rect(offsetX, offsetY, 60, 60);
            int stride = bitmapSrc.Format.BitsPerPixel * rect.Width / 8;
            byte[] pixels = new byte[rect.Height * stride];
            bitmapSrc.CopyPixels(rect, pixels, stride, 0);
            previewImg.Source = BitmapSource.Create(60, 60, 0, 0, PixelFormats.Bgr32, null, pixels, stride);
        }
    }
}
