/*
 * Converts GDI+ icons and bitmaps into WPF ImageSource objects through an HBITMAP, which it frees
 * with the imported gdi32 DeleteObject. It can also scale an Image into an Icon.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelriLix.Common.Utils
{
    /// <summary>
    /// 转换图片到ImageSource
    /// </summary>
    public class ImageConvter
    {
        /// <summary>
        /// GetHbitmap creates a GDI handle that the garbage collector does not release; this import
        /// is what frees it.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        static extern bool DeleteObject(IntPtr hObject);
        public static ImageSource IconToBitmapSource(System.Drawing.Icon img)
        {
            BitmapSource source;
            using (Bitmap bmp = img.ToBitmap())
            {
                // The finally block frees the handle even when CreateBitmapSourceFromHBitmap
                // throws.
                IntPtr hBitmap = bmp.GetHbitmap();
                try
                {
                    source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
            return source;
        }




        /// <summary>
        /// Bitmap转ImageSource
        /// </summary>
        public static ImageSource ChangeBitmapToImageSource(Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();

            // 从GDI+ Bitmap创建ImageSource     
            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // A false return becomes a Win32Exception; SetLastError = true on the import lets that
            // exception pick up the error code.
            if (!DeleteObject(hBitmap))
            {
                throw new System.ComponentModel.Win32Exception();
            }

            return wpfBitmap;
        }


        /// <summary>
        /// 转换图片到ICON
        /// </summary>
        public Icon GetIcon(Image img)
        {
            System.Drawing.Icon icon = null;
            // The icon is 100 by 100 when PhysicalDimension is empty or reading it throws.
            int width = 100;
            int height = 100;
            try
            {
                if (img.PhysicalDimension != SizeF.Empty)
                {
                    // The float dimensions are truncated, so 48.7 by 32.2 becomes 48 by 32.
                    width = (int)img.PhysicalDimension.Width;
                    height = (int)img.PhysicalDimension.Height;
                }
            }
            catch (Exception)
            {
            }

            var size = new Size(width, height);
            using (Bitmap bit = new Bitmap(img))
            {
                // The scaled bitmap is a second copy at the chosen size; the icon handle is taken
                // from it.
                using (Bitmap mybitmap = new Bitmap(bit, size))
                {
                    icon = System.Drawing.Icon.FromHandle(mybitmap.GetHicon());
                    if (bit != null)
                    {
                        bit.Dispose();
                    }

                    if (mybitmap != null)
                    {
                        mybitmap.Dispose();
                    }
                }
            }

            return icon;
        }
    }
}
