using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelriLix.Common;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// Image control that loads a picture or animated emoticon from an absolute path or an
    /// application resource, scales it to MaxWidth by MaxHeight and plays GIF frames through
    /// ImageAnimator.
    /// </summary>
    public class ImageExtendControl : System.Windows.Controls.Image, IDisposable
    {
        public static readonly DependencyProperty GifSourceProperty =
            DependencyProperty.Register(
                "GifSource", typeof(string), typeof(ImageExtendControl),
                new UIPropertyMetadata(null, (s, e) =>
                                                 {
                                                     var i = s as ImageExtendControl;
                                                     if (i != null)
                                                     {
                                                         // Runs on every GifSource change; a null value
                                                         // leaves the current image as it is.
                                                         if (i.GifSource == null) return;
                                                         var source = i.GifSource.ToString();
                                                         i.CreateFromSourceString(source);
                                                     }
                                                 }));

        /// <summary>
        /// Assigning Image shows that picture like GifSource does; the control animates a copy, so
        /// the assigned image stays usable.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(System.Drawing.Image), typeof(ImageExtendControl), new UIPropertyMetadata(null, ImagePropertyChanged));

        private static void ImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var i = d as ImageExtendControl;
            if (i != null && i.Image != null)
            {
                i.CreateGifAnimation((Bitmap)i.Image.Clone());
            }
        }

        private bool _isAnimate;
        private bool _isAnimating;

        // The animation Bitmap (if animated)
        private Bitmap m_Bitmap;
        private BitmapSource bitmapSource;
        private bool isCalc;
        private int errorCount;
        public ImageExtendControl()
        {
            // Default bounds that CalcSize scales against; set MaxWidth and MaxHeight before
            // GifSource to change them.
            MaxHeight = 150;
            MaxWidth = 200;
            // Set the default ImageExtendType to Image, in case it is not set
            ImageExtendType = ImageExtendType.Image;
        }
        #region 属性

        //用于判断图片是表情，还是普通图片
        public ImageExtendType ImageExtendType { get; set; }

        /// <summary>
        /// 获取或设置图片的路径
        /// </summary>
        public string GifSource
        {
            get { return (string)this.GetValue(ImageExtendControl.GifSourceProperty); }
            set { this.SetValue(ImageExtendControl.GifSourceProperty, value); }
        }

        /// <summary>
        /// 表情代码
        /// </summary>
        public string FaceCode { get; set; }
        /// <summary>
        /// 图片所在的位置：1发送消息框，2接收消息框
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// 缩略图的Id暂不使用
        /// </summary>
        private string SamllImageId { get; set; }
        public System.Drawing.Image Image
        {
            get { return (System.Drawing.Image)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
        /// <summary>
        /// 图片本身的Id
        /// </summary>
        public string ImageId { get; set; }
        #endregion
        #region 私有方法
        /// <summary>
        /// 生成动画显示
        /// </summary>
        /// <param name="path">GIF文件路径或资源路径</param>
        private void AnimatedImageControl(string path)
        {
            // Only the file-path route disposes the bitmap on unload; resource-stream images keep
            // animating until Dispose is called.
            Unloaded += UnloadHandler;
            CreateGifAnimation(((Bitmap)System.Drawing.Bitmap.FromFile(path)));
        }

        private void UnloadHandler(object sender, RoutedEventArgs e)
        {
            Unloaded -= UnloadHandler;
            Dispose();
        }

        private void AnimatedImageControl(StreamResourceInfo imageStream)
        {
            // System.Drawing.Bitmap needs its stream left open for its lifetime, so the resource
            // stream is not closed here.
            CreateGifAnimation((new System.Drawing.Bitmap(imageStream.Stream)));
        }

        private void CalcSize()
        {
            //需要计算
            var w = bitmapSource.Width;
            var h = bitmapSource.Height;
            //只有当宽度或高度超出范围时进行缩放
            if (w > MaxWidth || h > MaxHeight)
            {
                Stretch = Stretch.Uniform;

                // Both sides too big: the smaller ratio wins. For 400x300 with 200x150 bounds both
                // ratios are 0.5, so the else branch gives 200x150.
                if (w > MaxWidth && h > MaxHeight)
                {
                    var widthby = MaxWidth / w;
                    var heightby = MaxHeight / h;
                    // A smaller height ratio means height is the tighter bound, so height is
                    // pinned and width follows.
                    if (heightby < widthby)
                    {
                        Height = MaxHeight;
                        Width = heightby * w;
                    }
                    else
                    {
                        Width = MaxWidth;
                        Height = widthby * h;
                    }
                }
                else if (w > MaxWidth && h <= MaxHeight)
                {
                    Width = MaxWidth;
                    // Only width overflows: 400x100 becomes 200x50.
                    Height = MaxWidth * h / w;
                }
                else
                {
                    Height = MaxHeight;
                    // Only height overflows: 100x300 becomes 50x150.
                    Width = MaxHeight * w / h;
                }
            }
            else
            {
                // Images within bounds keep their natural size and are never scaled up.
                Width = bitmapSource.Width;
                Height = bitmapSource.Height;
            }

        }

        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        private bool CreateGifAnimation(Bitmap bitmap)
        {
            // Determine if the Image has any time-based dimensions
            // Release any earlier animated bitmap before taking the new one
            Dispose();
            _isAnimate = ImageAnimator.CanAnimate(bitmap);

            // Conversion and sizing happen before Source is set so the first frame already has its
            // final size.
            bitmapSource = GetBitmapSource(bitmap);
            CalcSize();
            // Set the source to the first frame of the Image
            Source = bitmapSource;

            // If this image has time-based dimensions, use the Animator class to loop through the frames
            if (_isAnimate)
            {
                // Save the Bitmap for later use
                m_Bitmap = bitmap;

                // Start the Animation
                StartAnimate();
            }
            else
            {
                // Clean up the Bitmap
                bitmap.Dispose();
                bitmap = null;
            }

            // True means the bitmap now belongs to m_Bitmap and is disposed in Dispose; false
            // means it was disposed here.
            return _isAnimate;
        }

        /// <summary>
        /// 根据资源路径来设置动画资源
        /// </summary>
        /// <param name="source">源路径</param>
        private void CreateFromSourceString(string source)
        {
            Uri uri;
            // Check for Absolute URI
            try
            {
                // Absolute URIs, including file paths such as C:\a.gif, go to Bitmap.FromFile;
                // relative ones are looked up as pack content or resource.
                uri = new Uri(source, UriKind.RelativeOrAbsolute);
                // Source == Absolute URI
                if (uri.IsAbsoluteUri)
                {
                    AnimatedImageControl(source);
                    return;
                }
            }
            catch
            {
                throw new FileNotFoundException("Resource not found.", source);
            }
            // Source == Relative URI
            AnimatedImageControl(GetGifStreamFromPack(uri));
        }
        /// <summary>
        /// 获取Gif资源文件流,加载一个文件讲其加载为资源供Gif显示使用
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private StreamResourceInfo GetGifStreamFromPack(Uri uri)
        {
            // Content files are tried before embedded resources; any failure, including the
            // not-found case, comes out as FileNotFoundException.
            StreamResourceInfo streamInfo = null;
            try
            {
                // Load Image from Content
                streamInfo = Application.GetContentStream(uri);

                // Load Image from Resource
                if (streamInfo == null)
                {
                    streamInfo = Application.GetResourceStream(uri);
                }

                // Image does not exist at specified source
                if (streamInfo == null)
                {
                    throw new FileNotFoundException("Resource not found.", uri.ToString());
                }

            }
            catch (Exception ex)
            {
                throw new FileNotFoundException("Resource not found.", uri + (ex.ToString()));
            }

            return streamInfo;
        }



        /// <summary>
        /// 开启动画
        /// </summary>
        /// <returns></returns>
        public bool StartAnimate()
        {
            // Guards keep ImageAnimator from getting the same handler twice for one bitmap.
            if (!_isAnimate) { return false; }
            if (_isAnimating) { return false; }
            ImageAnimator.Animate(m_Bitmap, OnFrameChanged);
            _isAnimating = true;
            return true;
        }

        /// <summary>
        /// 关闭动画
        /// </summary>
        /// <returns></returns>
        public bool StopAnimate()
        {
            // Returns false when nothing is running, which lets Dispose call it without checking
            // state.
            if (!_isAnimate) { return false; }
            if (!_isAnimating) { return false; }
            if (m_Bitmap == null) { return false; }
            ImageAnimator.StopAnimate(m_Bitmap, OnFrameChanged);
            _isAnimating = false;
            return true;
        }

        private delegate void OnFrameChangedDelegate();
        // Event Handler for the frame change
        private void OnFrameChanged(object sender, EventArgs e)
        {
            if (m_Bitmap == null) { return; }
            // ImageAnimator raises this on its own worker thread, while Source and the bitmap
            // converted for WPF must be used on the UI thread, so the work is marshalled through
            // the Dispatcher.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OnFrameChangedDelegate(OnFrameChangedInMainThread));
        }


        /// <summary>
        /// Event Handler for the frame change in the main thread
        /// </summary>
        private void OnFrameChangedInMainThread()
        {
            // Checked again because Dispose may have run between the queueing and this call.
            if (m_Bitmap == null) { return; }
            // Force the calling of the OnFrameChanged method of ImageAnimator
            try
            {
                // Moves m_Bitmap to the frame that is currently due, so the GetHbitmap that
                // follows captures that frame.
                ImageAnimator.UpdateFrames(m_Bitmap);
                if (bitmapSource != null)
                {
                    bitmapSource.Freeze();
                }
                // Set the new frame
                bitmapSource = GetBitmapSource(m_Bitmap);
                if (!isCalc)
                    CalcSize();
                Source = bitmapSource;

                // Redraw the image
                InvalidateVisual();
            }
            catch (Exception ex)
            {
                // Only the first failure is logged, so frames arriving after the window closes
                // don't flood the log.
                if (errorCount > 0) return;
                errorCount++;
                //直接关闭窗口等资源释放后其他的线程还在调用动画更新会抛出异常 
                LogHelper.WriteLog(this.GetType(), "动画刷新错误：" + ex);
            }
        }

        /// <summary>
        /// 不占用句柄的BitmapSource
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        private BitmapSource GetBitmapSource(Bitmap img)
        {
            if (img == null) return null;
            // GetHbitmap creates a new GDI bitmap on every call; DeleteObject in finally frees it
            // even if the conversion throws, otherwise each animation frame would use up a GDI
            // handle.
            IntPtr hbitmap = img.GetHbitmap();
            try
            {
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hbitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hbitmap);
            }
            return bitmapSource;
        }


        /// <span style="color:#ff0000;">无论如何释放GDI资源</span>
        /// <summary>
        /// Image disposer to free resources when control is unloaded.
        /// </summary>
        public void Dispose()
        {
            // The animation is stopped before disposing, so ImageAnimator no longer uses the
            // bitmap when it is released.
            if (m_Bitmap != null)
            {
                StopAnimate();
                // Dispose of the previous Bitmap
                m_Bitmap.Dispose();
            }
            m_Bitmap = null;
            bitmapSource = null;
        }

        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        #endregion
    }
}
