/*
 * Reads and writes image files in the application's Image folder, and turns bytes or base64 text
 * into Bitmaps. Every file name goes through GetImagePath, which resolves it under that folder and
 * returns null for anything outside it. The callers then skip the read or write. The byte and
 * base64 helpers build Bitmaps over memory streams that stay with the returned image.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Controls;
using System.Windows;


namespace WelriLix
{
    public class OperateImage
    {
        #region
        /// <summary>
        /// The trailing separator matters for the prefix test in GetImagePath: a sibling folder
        /// such as ImageX does not share the prefix "Image\".
        /// </summary>
        private static string BitmapPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"Image\");
        /// <summary>
        /// 另存为Bitmap对象
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns>Bitmap对象</returns>
        public static Bitmap OpenFileToBitmap(string _ImgName)
        {
            // Returns null both for a name that resolves outside the folder and for a file that
            // does not exist.
            var filename = GetImagePath(_ImgName);
            if (filename != null && File.Exists(filename))
            {
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                System.Drawing.Bitmap result;
                Stream s = new MemoryStream();
                // The file is copied into memory and the stream rewound to 0, so the Bitmap reads
                // from the start and the file can be closed right away.
                fs.CopyTo(s);
                s.Position = 0;
                result = new System.Drawing.Bitmap(s);
                fs.Close();
                return result;

            }
            else
            {
                return null;
            }
        }
        #endregion

        #region 写本地文件
        public static void WriteToFile(byte[] picbyte, string _ImgName)
        {
            var filename = GetImagePath(_ImgName);
            if (filename == null) return;
            // FileMode.Create overwrites an existing file of the same name.
            FileStream fs = new FileStream(filename, FileMode.Create);
            fs.Write(picbyte, 0, picbyte.Length);
            fs.Flush();
            fs.Close();
        }

        /// <summary>
        /// 取得图片目录下的完整路径，不在该目录下时返回null
        /// </summary>
        private static string GetImagePath(string _ImgName)
        {
            // Both paths are normalised so that ".." segments are resolved before the comparison.
            // A name like "..\x.bmp" resolves to the parent folder, fails the prefix test and
            // yields null. A rooted name also resolves outside and yields null.
            var basePath = Path.GetFullPath(BitmapPath);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, _ImgName));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }
        #endregion

        #region 将文件流转化成位图
        public static Bitmap MSBytesToBmp(byte[] bmpBytes)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                ms.Write(bmpBytes, 0, bmpBytes.Length);
                ms.Position = 0;
                // The Bitmap reads from ms, so the stream is left open and returned along with it.
                Bitmap b = new Bitmap(ms);
                return b;
            }
            catch (ArgumentException)
            {
                string aa = System.IO.Path.Combine(@"/Ralnobex.POA.PC.UI.ElfinFace;component", @"SysImage/ImageError.gif");
                var se = Application.GetResourceStream(new Uri(aa, UriKind.Relative)).Stream;
                var b = new Bitmap(se);
                return b;
            }

        }
        #endregion

        #region 将图片从base64stream转化成位图

        public static Bitmap GetImageFromBase64(string base64string)
        {
            // Invalid base64 makes this throw, and nothing here catches it.
            byte[] bt1 = Convert.FromBase64String(base64string);
            MemoryStream mstream = new MemoryStream(bt1);
            Bitmap bm = new Bitmap(mstream);
            return bm;
        }
        #endregion

        #region 将图片文件转化成string
        /// <summary>
        /// 给制定的文件(图片)创建为stream类型
        /// </summary>
        /// <param name="imagefile"></param>
        /// <returns></returns>
        public static string GetBase64FromFileStream(string imagefile)
        {
            string _Base64FileStream = "";
            try
            {
                FileStream fs = new FileStream(imagefile, FileMode.Open, FileAccess.Read);
                Int32 filelength = 0;
                filelength = (int)fs.Length;
                Byte[] image = new Byte[filelength];
                fs.Read(image, 0, filelength);
                fs.Close();
                _Base64FileStream = Convert.ToBase64String(image);
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or no access, is rethrown as a plain
                // Exception with this fixed message.
                throw new Exception("Something wrong during convert!");
            }
            return _Base64FileStream;
        }

        #endregion
    }
}
