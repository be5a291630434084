/*
 * Runs a popup picture viewer window. It attaches button and mouse handlers to the view and shows
 * images from a list of paths. It lets the user step through the images, zoom with the mouse
 * wheel, re-centre the rotation and save a copy of the current file. Each list entry is split on
 * '*', and only the trimmed text before the first '*' is used as the file path. ShowImage measures
 * the file, stores the display size in imgSize and sizes the window through InitalForm; Enlarge
 * and Reduce then change imgSize in steps of 10 and re-render the image. Dispose removes the
 * handlers that InitUI attached, releases the streams and asks PopWindowMangerProxy to drop the
 * picture viewer popup.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Drawing;
using WelriLix.Common;
using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.IO;
using System.IO.MemoryMappedFiles;
using Microsoft.Win32;
using WelriLix.facd;
using WelriLix.proxys;
namespace WelriLix.mediators
{
    public class PictureViewerMediator : PopUpMangerMediator, IDisposable
    {
        /// <summary>
        /// Entries may look like "path*extra"; every use splits on '*' and keeps the first part.
        /// </summary>
        List<string> imgPathList;
        /// <summary>
        /// The full entry shown last, including any text after '*'; it stays null until ShowImage
        /// runs, and saving does nothing while it is null.
        /// </summary>
        string currentPath;
        int currentIndex;

        /// <summary>
        /// These four fields are released again by ObjectDispose.
        /// </summary>
        private Bitmap bitmap;
        private FileStream fs;
        private MemoryStream stream;
        private System.IO.Stream imageStream;

        /// <summary>
        /// The size the image is shown at, set by ShowImage; each zoom step adds or subtracts 10
        /// from this value, not from the control's current size.
        /// </summary>
        private System.Windows.Size imgSize;
        /// <summary>
        /// The GUID suffix gives each viewer instance its own mediator name, so several viewers can
        /// be registered at the same time; the list reference is stored as given, not copied.
        /// </summary>
        public PictureViewerMediator(PictureViewer ui,List<string> _imgPathList) : base("PictureViewer"+"_"+Guid.NewGuid().ToString(), ui)
        {
            this.imgPathList = _imgPathList;
        }

        public PictureViewer getUI()
        {
            return _viewUI as PictureViewer;
        }

        /// <summary>
        /// Detaches the same nine handlers that InitUI attached, releases the image resources, runs
        /// the base cleanup, and only then asks the popup proxy to dispose the viewer window entry.
        /// </summary>
        public override void Dispose()
        {
            PictureViewer view = this.getUI();
            view.WMbtRotate.Click -= btRotate_Click;
            // A new delegate for the same target and method counts as equal, so this removes the
            // handler added with the method group.
            view.WMbtPreImgPage.Click -= new RoutedEventHandler(WMbtPreImgPage_Click);
            view.WMbtnextImgPage.Click -= WMbtnextImgPage_Click;
            view.MouseDown -= win_MouseDown;
            view.WMbtsaveImgAs.Click -= WMbtsaveImgAs_Click;
            view.img.MouseLeftButtonDown -= img_MouseLeftButtonDown;

            view.spMain.MouseLeftButtonDown -= spMain_MouseLeftButtonDown;
            view.dockMain.MouseLeftButtonDown -= dockMain_MouseLeftButtonDown;
            view.scroll.MouseLeftButtonDown -= scroll_MouseLeftButtonDown;

            this.ObjectDispose();
            base.Dispose();
            (AppFacde.GetInstance().GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy).Dispose(POPWindowType.popPictureViewerWindow.ToString());
        }
        private void ObjectDispose()
        {
            // Each field is set to null after release, so a second call skips it.
            if (this.bitmap != null)
            {
                this.bitmap.Dispose();
                this.bitmap = null;
            }
            if (this.fs != null)
            {
                this.fs.Close();
                this.fs.Dispose();
                this.fs = null;
            }
            if (this.stream != null)
            {
                this.stream.Close();
                this.stream.Dispose();
                this.stream = null;
            }
            if (this.imageStream != null)
            {
                this.imageStream.Close();
                this.imageStream.Dispose();
                this.imageStream = null;
            }
        }
        /// <summary>
        /// With an empty list no image is shown and both navigation buttons are disabled; otherwise
        /// the first entry is shown and the buttons keep their default state until the first
        /// navigation click.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            PictureViewer view = this.getUI();
            view.WMbtRotate.Click += btRotate_Click;
            view.WMbtPreImgPage.Click += WMbtPreImgPage_Click;
            view.WMbtnextImgPage.Click += WMbtnextImgPage_Click;
            view.WMbtsaveImgAs.Click += WMbtsaveImgAs_Click;
            view.MouseDown += win_MouseDown;
            view.img.MouseLeftButtonDown += img_MouseLeftButtonDown;

            view.spMain.MouseLeftButtonDown += new MouseButtonEventHandler(spMain_MouseLeftButtonDown);
            view.dockMain.MouseLeftButtonDown += new MouseButtonEventHandler(dockMain_MouseLeftButtonDown);
            view.scroll.MouseLeftButtonDown += new MouseButtonEventHandler(scroll_MouseLeftButtonDown);
            this.currentIndex = 0;
            if (this.imgPathList.Count > 0)
            {
                this.ShowImage(this.imgPathList[this.currentIndex]);
            }
            if (this.imgPathList.Count == 0)
            {
                this.getUI().WMbtPreImgPage.IsEnabled = false;
                this.getUI().WMbtnextImgPage.IsEnabled = false;
            }
        }

        /// <summary>
        /// Only the left button starts a window drag. DragMove throws if the left button is no
        /// longer pressed, so that failure is caught and ignored.
        /// </summary>
        private void win_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                try
                {
                    this.getUI().DragMove();
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// The image and the three containers below also handle left-button presses with a drag, so
        /// the window can be moved from inside its content.
        /// </summary>
        private void img_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                this.getUI().DragMove();
            }
            catch (Exception ex)
            {

            }
        }
        private void spMain_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                this.getUI().DragMove();
            }
            catch (Exception ex)
            {

            }
        }

        private void dockMain_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                this.getUI().DragMove();
            }
            catch (Exception ex)
            {

            }
        }

        private void scroll_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                this.getUI().DragMove();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Moves back one image. Example: at index 2 it moves to 1, shows that entry and enables
        /// both buttons. Reaching index 0 leaves Previous enabled; the next click at 0 only
        /// disables it and changes nothing else.
        /// </summary>
        private void WMbtPreImgPage_Click(object sender, RoutedEventArgs e)
        {
            if (currentIndex == 0)
            {
                getUI().WMbtPreImgPage.IsEnabled = false;
                getUI().WMbtnextImgPage.IsEnabled = true;
                return;
            }
            --currentIndex;
            if (currentIndex < 0)
            {
                getUI().WMbtPreImgPage.IsEnabled = false;
                getUI().WMbtnextImgPage.IsEnabled = true;
                return;
            }
            ShowImage(imgPathList[currentIndex]);
            getUI().WMbtPreImgPage.IsEnabled = true;
            getUI().WMbtnextImgPage.IsEnabled = true;
        }

        /// <summary>
        /// Moves forward one image. Example with 3 entries: from index 1 it moves to 2 and shows
        /// that entry, and a further click at 2 only disables Next.
        /// </summary>
        private void WMbtnextImgPage_Click(object sender, RoutedEventArgs e)
        {
            if (currentIndex == this.imgPathList.Count - 1)
            {
                getUI().WMbtPreImgPage.IsEnabled = true;
                getUI().WMbtnextImgPage.IsEnabled = false;
                return;
            }
            ++currentIndex;
            if (currentIndex > this.imgPathList.Count - 1)
            {
                getUI().WMbtPreImgPage.IsEnabled = true;
                getUI().WMbtnextImgPage.IsEnabled = false;
                return;
            }
            ShowImage(imgPathList[currentIndex]);
            getUI().WMbtPreImgPage.IsEnabled = true;
            getUI().WMbtnextImgPage.IsEnabled = true;
        }
        /// <summary>
        /// Only moves the rotation centre to the image's middle in view coordinates; the angle is
        /// not changed here. Example: left margin 0 and width 400 give CenterX 200.
        /// </summary>
        private void btRotate_Click(object sender, RoutedEventArgs e)
        {
            PictureViewer view = this.getUI();
            double centerx = view.img.Margin.Left + (view.img.Width / 2);
            double centery = view.img.Margin.Top + (view.img.Height / 2);
            view.imageLargeRotateTransform.CenterX = centerx;
            view.imageLargeRotateTransform.CenterY = centery;
        }
        private void WMbtsaveImgAs_Click(object sender, RoutedEventArgs e)
        {
            if (currentPath == null) return;
            // Example: "C:\pics\a.jpg * x" gives the path "C:\pics\a.jpg", the extension "jpg" and
            // the filter "jpg|*.jpg".
            string[] strImgPath = currentPath.Split('*');
            string currentname1 = strImgPath[0].Trim().Substring(strImgPath[0].Trim().LastIndexOf('.') + 1).Trim();
            string imgtype = currentname1 + "|*." + currentname1;
            string imgname = strImgPath[0].Trim();
            SaveFileDialog sf = new SaveFileDialog();
            sf.InitialDirectory = imgname.Trim(); //设置文件默认目录  
            sf.Filter = imgtype; //设置文件类型  
            sf.FileName = imgname.Trim();
            bool? b = sf.ShowDialog();
            // The file is copied only when the dialog is confirmed and the source file still
            // exists.
            if (b == true && IoHelper.Exists(imgname))
            {
                IoHelper.CopyFile(imgname, sf.FileName);
            }
        }

        /// <summary>
        /// Shows one entry. The WPF source is loaded from the path as an absolute URI, and the file
        /// is opened again with System.Drawing only to read its pixel size.
        /// </summary>
        private void ShowImage(string imgPath)
        {
            PictureViewer view = this.getUI();
            this.currentPath = imgPath;
            string[] strImgPath = imgPath.Split('*');
            bitmap = null;
            // UriKind.Absolute means a relative path throws here, before any measuring.
            view.img.Source = new BitmapImage(new Uri(strImgPath[0].Trim(), UriKind.Absolute));
            using (fs = File.OpenRead(strImgPath[0].Trim()))
            {
                imageStream = null;
                // If measuring fails, the exception is swallowed; the new source stays displayed
                // while imgSize and the window keep their previous values.
                try
                {
                    imageStream = fs; ;
                    bitmap = new System.Drawing.Bitmap(imageStream);
                    double imgWidth = bitmap.Width;
                    double imgHeight = bitmap.Height;
                    // Converts the pixel size into the size the image is first shown at.
                    ImageSize imgsize = new ImageProportion().ReturnShowSize(imgWidth, imgHeight);
                    this.imgSize = new System.Windows.Size(imgsize.width, imgsize.height);
                    view.img.Width = imgSize.Width;
                    view.img.Height = imgSize.Height;
                    view.img.Stretch = System.Windows.Media.Stretch.Uniform;
                    view.img.Margin = new Thickness(0);
                    // Removing the handler before adding it keeps it attached only once, although
                    // ShowImage runs for every image shown.
                    view.img.MouseWheel -= img_MouseWheel;
                    view.img.MouseWheel += img_MouseWheel;
                    this.InitalForm(imgSize);
                }
                catch
                {

                }
                finally
                {
                    // Releases the stream, file and bitmap used for measuring; the needed width
                    // and height are already copied into imgSize.
                    if (imageStream != null)
                    {
                        imageStream.Close();
                        imageStream.Dispose();
                    }
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// A positive wheel delta zooms in; zero or a negative delta zooms out.
        /// </summary>
        private void img_MouseWheel(object s, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                this.Enlarge();
            }
            else
            {
                this.Reduce();
            }
        }

        /// <summary>
        /// Sizes the image, the scroll area and the window from the larger side in three bands.
        /// Example: 2000x1500 is above 1024, so it is halved: image 1000x750, scroll 1010x1010,
        /// window 1030x1080. Example: 800x600 gives image 770x570, scroll 810x810, window 830x880.
        /// Example: 100x80 is below 150: image 100x80, scroll 250x280, window 320x350.
        /// </summary>
        private void InitalForm(System.Windows.Size size)
        {
            double maxImgSize = Math.Max(size.Width, size.Height);
            PictureViewer view = this.getUI();
            if (maxImgSize > 1024)
            {
                maxImgSize = maxImgSize * 0.5;
                view.img.Stretch = System.Windows.Media.Stretch.Uniform;
                view.img.Width = size.Width * 0.5;
                view.scroll.Width = maxImgSize + 10;
                view.Width = maxImgSize + 30;
                view.img.Height = size.Height * 0.5;
                view.scroll.Height = maxImgSize + 10;
                view.Height = maxImgSize + 80;
            }
            else if (maxImgSize < 150)
            {
                view.img.Stretch = System.Windows.Media.Stretch.Uniform;
                view.img.Width = size.Width;
                view.scroll.Width = maxImgSize + 150;
                view.Width = maxImgSize + 220;
                view.img.Height = size.Height;
                view.scroll.Height = maxImgSize + 180;
                view.Height = maxImgSize + 250;
            }
            else
            {
                view.img.Stretch = System.Windows.Media.Stretch.Uniform;
                view.img.Width = size.Width - 30;
                view.scroll.Width = maxImgSize + 10;
                view.Width = maxImgSize + 30;
                view.img.Height = size.Height - 30;
                view.scroll.Height = maxImgSize + 10;
                view.Height = maxImgSize + 80;
            }
        }

        /// <summary>
        /// Grows imgSize by 10 in each direction, for example 400x300 to 410x310, with no upper
        /// limit. It renders the original file at that size through ImageHandlercs and shows the
        /// result at its real pixel size.
        /// </summary>
        private void Enlarge()
        {
            PictureViewer view = this.getUI();
            int width = Convert.ToInt32(imgSize.Width) + 10;
            int height = Convert.ToInt32(imgSize.Height) + 10;
            imgSize = new System.Windows.Size(width, height);
            string[] strImgPath = currentPath.Split('*');
            ImageHandlercs handler = new ImageHandlercs();
            System.Drawing.Image image = handler.GetNewImage(strImgPath[0], width, height);
            try
            {
                // The rendered image is encoded as PNG in memory, because ImageSourceConverter
                // needs a stream, not a System.Drawing image.
                stream = new MemoryStream();
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // Saving leaves the position at the end, so it is reset to 0 for the converter to
                // read the data from the start.
                stream.Position = 0;
                System.Windows.Media.ImageSourceConverter converter = new System.Windows.Media.ImageSourceConverter();
                this.getUI().img.Source = (System.Windows.Media.ImageSource)converter.ConvertFrom(stream);
                // Stretch None with width and height taken from the rendered image makes each zoom
                // step visible instead of being scaled back to fit.
                this.getUI().img.Stretch = System.Windows.Media.Stretch.None;
                this.getUI().img.Width = image.Width;
                this.getUI().img.Height = image.Height;
            }
            catch { }
            finally
            {
                // Only the handler is disposed here; the rendered image is just dropped.
                image = null;
                handler.Dispose();
            }
        }
        /// <summary>
        /// Mirrors Enlarge with a step of -10. It stops when either side would drop below 30; for
        /// example, 35x120 gives 25x110, so it returns and leaves imgSize unchanged.
        /// </summary>
        private void Reduce()
        {
            PictureViewer view = this.getUI();
            int width = Convert.ToInt32(imgSize.Width) - 10;
            int height = Convert.ToInt32(imgSize.Height) - 10;

            if ((width < 30) || (height < 30)) return;
            imgSize = new System.Windows.Size(width, height);
            string[] strImgPath = currentPath.Split('*');
            ImageHandlercs handler = new ImageHandlercs();
            System.Drawing.Image image = handler.GetNewImage(strImgPath[0], width, height);
            try
            {
                // Each step replaces the shared stream field, so ObjectDispose only ever releases
                // the most recent one.
                stream = new MemoryStream();
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                System.Windows.Media.ImageSourceConverter converter = new System.Windows.Media.ImageSourceConverter();
                this.getUI().img.Source = (System.Windows.Media.ImageSource)converter.ConvertFrom(stream);
                this.getUI().img.Stretch = System.Windows.Media.Stretch.None;
                this.getUI().img.Width = image.Width;
                this.getUI().img.Height = image.Height;
            }
            catch { }
            finally
            {
                image = null;
                handler.Dispose();
            }
        }
    }
}
