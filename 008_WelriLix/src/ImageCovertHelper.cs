/*
 * Converts images between GDI+ Bitmap and WPF BitmapSource, and loads a Bitmap from a file. Each
 * method stands alone and shares no state. The conversions copy the pixels, so the result does not
 * depend on the object it came from.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace WelriLix
{
    public class ImageCovertHelper
    {

        /// <summary>
        /// Frees the GDI bitmap handle that ToBitmapSource gets from Bitmap.GetHbitmap.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(System.IntPtr o);

        /// <summary>
        /// 另存为Bitmap对象
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns>Bitmap对象</returns>
        public static Bitmap OpenFileToBitmap(string filename)
        {
            // Returns null when the file does not exist instead of throwing.
            if (File.Exists(filename))
            {
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                Int32 filelength = 0;
                filelength = (int)fs.Length;
                // The whole file is read into memory, so the file stream can be closed while the
                // Bitmap keeps reading from its own MemoryStream. GDI+ needs its source stream to
                // stay open for the bitmap's lifetime.
                Byte[] image = new Byte[fs.Length];
                fs.Read(image, 0, filelength);
                System.Drawing.Bitmap result;
                System.IO.MemoryStream m = new System.IO.MemoryStream(image);
                System.IO.Stream s = m;
                result = new System.Drawing.Bitmap(s);
                fs.Flush();
                fs.Close();
                fs.Dispose();
                return result;

            }
            else
            {
                return null;
            }
        }
 

        /// <summary>
        /// 将Bitmap 转成 BitmapSource
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapSource ToBitmapSource(System.Drawing.Bitmap bitmap)
        {

            if (bitmap == null) return null;
            // GetHbitmap creates a new GDI handle on every call. WPF copies the pixels out of it,
            // and then the handle is deleted so it does not leak.
            IntPtr ip = bitmap.GetHbitmap();
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                ip, IntPtr.Zero, Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ip);
            return bitmapSource;
        }

        /// <summary>
        /// BitmapSource转换为Bitmap
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap ToBitmap(BitmapSource source)
        {
            System.Drawing.Bitmap bmp;
            using (MemoryStream outStream = new MemoryStream())
            {
                // Round-trips through a PNG in memory. PNG is lossless and keeps alpha.
                BitmapEncoder enc = new PngBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(source));
                enc.Save(outStream);
                using (System.Drawing.Bitmap tmp = new System.Drawing.Bitmap(outStream))
                {
                    // Copying into a new Bitmap detaches the result from outStream, which is
                    // disposed when the using block ends.
                    bmp = new System.Drawing.Bitmap(tmp);
                }
            }
            return bmp;
        }
    }
}
