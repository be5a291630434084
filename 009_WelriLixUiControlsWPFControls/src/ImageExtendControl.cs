using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Controls;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Drawing;
using Application = System.Windows.Application;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;
using WelriLix.Common;

namespace WelriLix.Ui.Controls.WPF.Controls
{


    /// <summary>
    /// 自定义图片控件（支持动态图）
    /// </summary>
    public class ImageExtendControl : Image, IDisposable
    {
        /// <summary>
        /// 获取或设置构成Gif动态图的图片源
        /// </summary>
        public static readonly DependencyProperty GifSourceProperty =
            DependencyProperty.Register("GifSource", typeof(string), typeof(ImageExtendControl), new UIPropertyMetadata(null, (s, e) =>
            {
                // A GifSource holding an absolute URI is loaded as a file path. A relative one is
                // looked up as a pack content file or resource.
                var c = s as ImageExtendControl;
                c.Dispose();
                if (c.GifSource == null)
                {
                    c.Source = null;
                    return;
                }
                var path = c.GifSource.ToString();
                c.CreateFromSourceString(path);
            }));

        /// <summary>
        /// Assigning Image runs the same setup as GifSource. The value is cast to Bitmap, so it has
        /// to be a Bitmap.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(System.Drawing.Image), typeof(ImageExtendControl), new UIPropertyMetadata(null, ImagePropertyChanged));

        #region Fields

        /// <summary>
        /// 构成Gif动态图的Bitmap文件
        /// </summary>
        private Bitmap m_Bitmap;
        /// <summary>
        /// gif动态图控件源，类似Image.Source
        /// </summary>
        private BitmapSource bitmapSource;
        private bool isCalc = false;

        #endregion
        /// <summary>
        /// Only the first frame-refresh failure is logged. Every later failure is ignored.
        /// </summary>
        private int errorCount = 0;
        /// <summary>
        /// We need to Dispose off previous BitmapSource and pointer.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        public ImageExtendControl()
        {
            // Default bounds of 200 by 150. CalcSize scales larger pictures down to fit inside
            // them.
            MaxHeight = 150;
            MaxWidth = 200;

            ImageExtendType = ImageExtendType.Image;

        }
        public ImageExtendType ImageExtendType { get; set; }
        public string FaceCode { get; set; }

        #region Method

        /// <summary>
        /// Create the Gif animation
        /// </summary>
        /// <param name="path">gif path</param>
        private void AnimatedImageControl(string path)
        {
            // Only images loaded from a file path subscribe here. When the control leaves the
            // tree, the animation stops and the bitmap is released.
            Unloaded -= UnloadHandler;
            Unloaded += UnloadHandler;
            m_Bitmap = (Bitmap)Bitmap.FromFile(path);
            CreateGifAnimation(m_Bitmap);
        }

        private void UnloadHandler(object sender,object e)
        {
            // Unsubscribes first so the handler runs once per subscription. After that the control
            // needs a new source before it animates again.
            Unloaded -= UnloadHandler;
            Dispose();
        }
        /// <summary>
        /// Create the Gif animation
        /// </summary>
        /// <param name="imageStream">stream resource info</param>
        private void AnimatedImageControl(StreamResourceInfo imageStream)
        {
            m_Bitmap = new Bitmap(imageStream.Stream);
            CreateGifAnimation(m_Bitmap);
        }

        /// <summary>
        /// Fits the picture inside MaxWidth and MaxHeight while keeping its aspect ratio. A 300x100
        /// picture becomes 200x66.7 with the defaults. A picture that already fits keeps its own
        /// size.
        /// </summary>
        private void CalcSize()
        {
            if (bitmapSource.Width>MaxWidth||bitmapSource.Height>MaxHeight)
            {

               
                Stretch = System.Windows.Media.Stretch.Uniform;
                //长宽都有超出
                if (bitmapSource.Width > MaxWidth&& bitmapSource.Height > MaxHeight)
                {
                    // The smaller ratio decides the size, so both sides fit. A 400x200 picture
                    // gives ratios 0.5 and 0.75, so it becomes 200x100.
                    var sq1 = MaxWidth / bitmapSource.Width;
                    var sq2 = MaxHeight / bitmapSource.Height;
                    if (sq2<sq1)
                    {
                        Height = MaxHeight;
                        Width = sq2 * bitmapSource.Width;
                    }
                    else
                    {
                        Width = MaxWidth;
                        Height = sq1 * bitmapSource.Height;
                    }
                }
                else if (bitmapSource.Width > MaxWidth && bitmapSource.Height <= MaxHeight)
                {
                    Width = MaxWidth;
                    Height = MaxWidth * bitmapSource.Height / bitmapSource.Width;
                }
                else
                {
                    Height = MaxHeight;
                    Width = MaxHeight * bitmapSource.Width / bitmapSource.Height;
                }
            }
            else
            {
                Width = bitmapSource.Width;
                Height = bitmapSource.Height;
            }
        }
        

        /// <summary>
        /// Create gif animation
        /// </summary>
        private void CreateGifAnimation(Bitmap bitmap)
        {
            // Only multi-frame images are animated, and ImageAnimator reports their frame changes
            // on its own thread. A still image is converted once below.
            if (ImageAnimator.CanAnimate(bitmap))
            {
                ImageAnimator.Animate(bitmap, OnFrameChanged);
            }

            // The source must exist before CalcSize reads its size, and it is assigned only after
            // the size is set.
            bitmapSource = GetBitmapSource();
            if (bitmapSource != null)
            {
                CalcSize();
            }
            Source = bitmapSource;
        }

        /// <summary>
        /// Create from sting,check uri then load from file or from pack resource
        /// </summary>
        private void CreateFromSourceString(string source)
        {
            Uri gifUri;

            // Any failure here becomes FileNotFoundException, including one thrown while loading
            // the file itself.
            try
            {
                gifUri = new Uri(source, UriKind.RelativeOrAbsolute);
                if (gifUri.IsAbsoluteUri)
                {
                    AnimatedImageControl(source);
                    
                    return;
                }
            }
            catch
            {
                throw new FileNotFoundException("Resource not found.", source);
            }

            AnimatedImageControl(GetGifStreamFromPack(gifUri));
        }

        /// <summary>
        /// Get resourse info from uri
        /// </summary>
        private StreamResourceInfo GetGifStreamFromPack(Uri uri)
        {
            StreamResourceInfo imgStreamInfo;
            try
            {
                // Loose content files are tried before embedded resources.
                imgStreamInfo = Application.GetContentStream(uri);
                if (imgStreamInfo == null)
                {
                    imgStreamInfo = Application.GetResourceStream(uri);
                }

                if (imgStreamInfo == null)
                {
                    throw new FileNotFoundException("Resource not found.", uri.ToString());
                }
            }
            catch (Exception ex)
            {
                // Every failure, including not found, is rethrown with the error text appended to
                // the file name.
                throw new FileNotFoundException("Resource not found.", uri + ex.ToString());
            }

            return imgStreamInfo;
        }

        /// <summary>
        /// Release the resources.
        /// </summary>
        public void Dispose()
        {
            if (m_Bitmap != null)
            {
                // The animation is stopped before the bitmap is disposed. The fields are then
                // nulled so that pending frame callbacks return early.
                ImageAnimator.StopAnimate(m_Bitmap, OnFrameChanged);
                m_Bitmap.Dispose();
            }
            m_Bitmap = null;
            bitmapSource = null;
        }

        #endregion

        #region Properties, Indexer

        /// <summary>
        /// Gets or sets 构成Gif动态图的图片源
        /// </summary>
        public string GifSource
        {
            get { return (string)GetValue(GifSourceProperty); }
            set { SetValue(GifSourceProperty, value); }
        }
        /// <summary>
        /// Gets got location：UserFace->UserFace  Chat->TipFace,Face
        /// </summary>
        public string Location { get; set; }
        /// <summary>
        /// Gets or sets the samll image id.
        /// </summary>
        /// <value>
        /// The samll image id.
        /// </value>
        private string SamllImageId { get; set; }

        public System.Drawing.Image Image
        {
            get { return (System.Drawing.Image)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image id.
        /// </summary>
        /// <value>
        /// The image id.
        /// </value>
        public string ImageId { get; set; }
        #endregion
        #region CallBack

        /// <summary>
        /// Handles the PropertyChanged event of the ImageProperty.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void ImagePropertyChanged(DependencyObject d,DependencyPropertyChangedEventArgs e )
        {
            (d as ImageExtendControl).Dispose();
            (d as ImageExtendControl).m_Bitmap = (Bitmap)(d as ImageExtendControl).Image;
            (d as ImageExtendControl).CreateGifAnimation((d as ImageExtendControl).m_Bitmap);
        }

        /// <summary>
        /// Changes the image.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnFrameChanged(Object sender, EventArgs e)
        {
            // Runs on the animator's thread. m_Bitmap is null once Dispose has run.
            if (m_Bitmap == null)
                return;

            //We must use the Dispatcher to invoke a special delegate -- otherwise, 
            //the main thread (the UI thread) can't update it's own control (it belongs to UI thread).
            //して、Gifアニメを連続して表示するために、Invokeの代わりにBeginInvokeを使用しました。
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OnFrameChangedDelegate(OnFrameChangedInMainThread));
        }

        /// <summary>
        /// The use of Dispatcher.Invoke or Dispatcher.BeginInvoke is as much a concern of invoking
        /// the method in the correct thread as getting it to run the day it is scheduled
        /// </summary>
        private delegate void OnFrameChangedDelegate();


        private void OnFrameChangedInMainThread()
        {
            // Checked again because Dispose may run between queuing this call and executing it.
            if (m_Bitmap == null)
                return;

            try
            {
                // Moves m_Bitmap to the current frame before its pixels are copied.
                ImageAnimator.UpdateFrames(m_Bitmap);

                if (bitmapSource != null)
                {
                    bitmapSource.Freeze();
                }

                bitmapSource = GetBitmapSource();
                if (!isCalc)
                {
                    CalcSize();
                }
                Source = bitmapSource;
                this.InvalidateVisual();
            }
            catch (Exception ex)
            {
                if (errorCount>0)
                {
                    return;
                }
                errorCount++;
                LogHelper.WriteLog(this.GetType(), "动画刷新错误：" + ex);
            }
        }

        /// <summary>
        /// Get bitmap source,use win32 api to copy
        /// </summary>
        private BitmapSource GetBitmapSource()
        {
            if (m_Bitmap==null)
            {
                return null;
            }
            
            // GetHbitmap creates a GDI handle that the caller owns. It is deleted once WPF has
            // built its BitmapSource from it. This method also overwrites the bitmapSource field.
            var handle = m_Bitmap.GetHbitmap();

            bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(
                handle,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(handle);

            return bitmapSource;
        }


        

        #endregion
        
    }
}
