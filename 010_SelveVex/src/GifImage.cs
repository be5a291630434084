/*
 * A WPF Image that plays an animated GIF by keeping a System.Drawing.Bitmap, turning its current
 * frame into a WPF BitmapSource through a GDI HBITMAP, and redrawing on each ImageAnimator frame
 * tick. When the DataContext becomes a Picture, or on Loaded with no Source, it disposes any
 * earlier bitmap and loads the new file from ImageUri. It starts animating only if the bitmap can
 * animate; otherwise it frees the bitmap and keeps the single converted frame as Source. Frame
 * ticks come in off the UI thread and are sent through the Dispatcher. Setting Stop to true halts
 * the ticks, Unloaded releases everything, and each load reports success or failure through
 * ImageLoadStatusChanged.
 */
using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace SelveVex
{
    public class GifImage : Image
    {
        /// <summary>
        /// The bitmap ImageAnimator advances frame by frame; it stays alive while animating and is
        /// null when nothing is loaded or the image is static.
        /// </summary>
        private System.Drawing.Bitmap gifBitmap;
        private BitmapSource bitmapSource;

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static readonly DependencyProperty StopProperty = DependencyProperty.Register(
            "Stop", typeof(bool), typeof(GifImage), new PropertyMetadata(IsStopChanged));

        private static void IsStopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue == e.OldValue)
            {
                return;
            }

            ((d as GifImage)).ImageDataSourceChangedCommand((bool)e.NewValue);
        }

        /// <summary>
        /// Only a true value acts, by unregistering the frame callback; setting Stop back to false
        /// does not start the animation again.
        /// </summary>
        private void ImageDataSourceChangedCommand(bool newValue)
        {
            if (newValue)
            {
                StopAnimate();
            }
        }
        public bool Stop
        {
            get { return (bool)GetValue(StopProperty); }
            set { SetValue(StopProperty, value); }
        }

        /// <summary>
        /// Called with true after the bitmap loads and converts, and with false when either step
        /// throws.
        /// </summary>
        public Action<bool> ImageLoadStatusChanged { get; set; }

        public GifImage()
        {
            DataContextChanged += GifImage_DataContextChanged;

            Unloaded += OnUnloaded;
            Loaded += OnLoaded;
        }

        /// <summary>
        /// After Unloaded has cleared Source, this reloads the image from the current DataContext;
        /// the default event args are not read by the handler.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Source == null)
            {
                GifImage_DataContextChanged(this, default(DependencyPropertyChangedEventArgs));
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispose();
        }

        private void GifImage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs first so the previous bitmap's frame callback is unregistered and its bitmap is
            // freed before a new one replaces the field.
            Dispose();

            var gifImage = sender as GifImage;
            if (gifImage != null && gifImage.DataContext != null && gifImage.DataContext is SelveVex.Modules.Views.ContentAndNavigation.ViewModel.Picture)
            {
                this.LoadImage((gifImage.DataContext as SelveVex.Modules.Views.ContentAndNavigation.ViewModel.Picture).ImageUri);
                // A static image needs no further frames, so its bitmap is released and the Source
                // already built from it stays on screen.
                if (System.Drawing.ImageAnimator.CanAnimate(gifBitmap))
                {
                    StartAnimate();   //开始动画
                }
                else
                {
                    gifBitmap?.Dispose();
                    gifBitmap = null;
                }
            }
        }

        /// <summary>
        /// 加载图片
        /// </summary>
        public void LoadImage(string gifPath)
        {
            try
            {
                // The same Bitmap object is kept in the field because ImageAnimator advances
                // frames on this instance and GetBitmapSource reads the current frame from it.
                gifBitmap = new System.Drawing.Bitmap(gifPath);   //gifPath 为路径
                Source = GetBitmapSource();
                SetImageLoadStatus(true);
            }
            catch (Exception)
            {
                Source = null;
                SetImageLoadStatus(false);
            }
        }

        private void SetImageLoadStatus(bool isLoad)
        {
            ImageLoadStatusChanged?.Invoke(isLoad);
        }

        /// <summary>
        /// Private cleanup, not IDisposable: Source is always cleared, and when a bitmap exists the
        /// animation is stopped before the bitmap is disposed so no callback uses a disposed
        /// object.
        /// </summary>
        private void Dispose()
        {
            Source = null;
            if (gifBitmap == null)
            {
                return;
            }

            StopAnimate();
            gifBitmap.Dispose();
            gifBitmap = null;
        }

        private BitmapSource GetBitmapSource()
        {
            if (gifBitmap == null)
                return null;
            IntPtr hBitmap = IntPtr.Zero;
            try
            {
                // GetHbitmap creates a GDI bitmap of the current frame; the finally block deletes
                // that handle once the WPF source has been built, so repeated frames do not pile
                // up GDI objects.
                hBitmap = gifBitmap.GetHbitmap();
                var source
                    = Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap,
                        IntPtr.Zero,
                        System.Windows.Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                return source;
            }
            finally
            {
                if (hBitmap != IntPtr.Zero)
                    DeleteObject(hBitmap);
            }
        }
        /// <summary>
        /// 开始动画
        /// </summary>
        public void StartAnimate()
        {
            // Registers OnFrameChanged; ImageAnimator calls it on its own thread each time a
            // frame's delay has passed.
            System.Drawing.ImageAnimator.Animate(gifBitmap, OnFrameChanged);
        }
        /// <summary>
        /// 停止动画
        /// </summary>
        public void StopAnimate()
        {
            System.Drawing.ImageAnimator.StopAnimate(gifBitmap, OnFrameChanged);
        }

        /// <summary>
        /// 重画
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            // Marshals the redraw to the UI thread. UpdateFrames moves the bitmap to the frame
            // that is now due, and the frame is converted again. Exceptions are swallowed, for
            // example when the bitmap was disposed between the tick and the dispatch.
            this.Dispatcher?.BeginInvoke(DispatcherPriority.Normal,
                                        new Action(delegate
                                        {
                                            try
                                            {
                                                System.Drawing.ImageAnimator.UpdateFrames(gifBitmap);
                                                this.Source = this.GetBitmapSource();
                                                this.InvalidateVisual();
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }));
        }
    }
}
