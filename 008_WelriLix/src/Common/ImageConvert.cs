/*
 * Converts images between GDI+ and WPF. It can load a bitmap from file bytes so the file is not
 * kept open, copy a GDI+ image into a WPF BitmapSource through an HBITMAP, turn a pack resource
 * into an Icon, and decode bytes into a fully loaded BitmapFrame. Each method releases the
 * temporary bitmap, handle or stream it creates once the result exists.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace WelriLix.Common.Common
{
    /// <summary>
    /// 图片格式转换
    /// </summary>
    public static partial class ImageConvert
    {
        /// <summary>
        /// Frees a GDI object. The HBITMAP from GetHbitmap belongs to the caller, so it must pass
        /// through here once it has been used.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 读取图片文件；读入内存后即释放文件
        /// </summary>
        public static Image GetBitmap(string path)
        {
            // The memory stream is left open: GDI+ reads it for as long as the bitmap lives.
            return new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
        }

        /// <summary>
        /// GDI 图片转为 WPF 图片
        /// </summary>
        public static BitmapSource BitmapToBitmapSource(Image image)
        {
            // Works on a Bitmap copy because GetHbitmap exists only on Bitmap, so any Image can be
            // converted this way. The using disposes the copy after the WPF image exists.
            using (var bitmap = new Bitmap(image))
            {
                IntPtr handle = bitmap.GetHbitmap();
                try
                {
                    // CreateBitmapSourceFromHBitmap copies the pixels, so the handle can be
                    // deleted in finally straight afterwards, even if the copy throws.
                    return Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(handle);
                }
            }
        }

        /// <summary>
        /// 程序资源地址（pack://）的图片转为图标；资源不存在时返回 null
        /// </summary>
        public static Icon DependUrlToIcon(string uri)
        {
            try
            {
                var info = Application.GetResourceStream(new Uri(uri, UriKind.RelativeOrAbsolute));
                // When no resource info comes back the result is null. Any exception on the way,
                // such as a bad uri or unreadable image, is logged and also gives null.
                if (info == null)
                {
                    return null;
                }
                using (info.Stream)
                using (var bitmap = new Bitmap(info.Stream))
                {
                    return Icon.FromHandle(bitmap.GetHicon());
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("读取图标失败：" + uri, ex);
                return null;
            }
        }

        /// <summary>
        /// 图片数据转为 WPF 图片；数据为空时返回 null
        /// </summary>
        public static BitmapFrame BytesToBitmapFrame(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            using (var stream = new MemoryStream(bytes))
            {
                // OnLoad decodes every pixel before the using closes the stream, so the frame
                // stays usable afterwards.
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
