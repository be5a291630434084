/*
 * Computes display sizes for images and saves scaled copies. The central routine shrinks a size in
 * 1% steps until it fits inside a target box; the size queries and BitmapHandler use a 200x150
 * box, and BitmapHandler then saves the result through ImageHandlercs.saveBitMap as a JPEG.
 * CopyGif chooses, by file extension, between a byte-for-byte copy through IoHelper and that
 * re-encoding path. A separate tiered formula scales a single dimension.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
namespace WelriLix.Common
{
    /// <summary>
    /// Width and height are doubles, though the sizing methods only store whole pixel counts in
    /// them.
    /// </summary>
    public class ImageSize
    {
        public double width { get; set; }
        public double height { get; set; }
     
    }
    public class ImageProportion
    {
        /// <summary>
        /// Fits the given width and height into a 200x150 box; e.g. 100x80 already fits and comes
        /// back unchanged.
        /// </summary>
        public ImageSize GetImageProportion(int w,int h)
        {
            ImageSize iSize = new ImageSize();
            Size size = ReturnActureSize(new Size(w, h), new Size(200, 150));
            iSize.width = size.Width;
            iSize.height = size.Height;
            return iSize;
        }
        public ImageSize GetImageProportion(string imgPath,string imgType)
        {
            ImageSize iSize = new ImageSize();
            // Only the exact lowercase string "gif" selects this branch; "GIF" or null go to the
            // Image.FromStream branch, which fits into the same box.
            if (imgType != null && imgType.ToString() == "gif")
            {
                using (FileStream fs = new FileStream(imgPath, FileMode.Open, FileAccess.Read))
                {
                    Bitmap img = new Bitmap(fs);
                    // The stream is still open here, which GDI+ needs while the image is read from
                    // it.
                    Size size = ReturnActureSize(new Size(img.Width, img.Height), new Size(200, 150));
                    double w = size.Width;
                    double h = size.Height;
                    iSize.width = w;
                    iSize.height = h;
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                    if (img != null)
                    {
                        img = null;
                    }
                }
            }
            else
            {
                using (FileStream bmpFileStream = new FileStream(imgPath, FileMode.Open, FileAccess.Read))
                {
                    Image bmp = System.Drawing.Image.FromStream(bmpFileStream);

                    Size size = ReturnActureSize(new Size(bmp.Width, bmp.Height), new Size(200, 150));
                    double w = size.Width;
                    double h = size.Height;
                    iSize.width = w;
                    iSize.height = h;
                    if (bmpFileStream != null)
                    {
                        bmpFileStream.Close();
                        bmpFileStream.Dispose();
                    }
                    if (bmp != null)
                    {
                        bmp = null;
                    }
                }
            }
            return iSize;
        }
        /// <summary>
        /// 根据图片大小返回实际显示需要的大小
        /// </summary>
        /// <param name="whSize">图片大小</param>
        /// <returns>返回实际显示需要的大小</returns>
        public double ReturnActureSize(double whSize)
        {
            double actualSize = 0;
            // Tiered scaling of one dimension: up to 350 is kept, above 350 up to 400 becomes 70%,
            // up to 600 half, up to 700 40%, up to 800 30%, up to 1000 10%, beyond that 9%. For
            // example 500 gives 250, 900 gives 90 and 1200 gives 108; the result is not monotonic,
            // since 350 stays 350 but 351 gives 245.7.
            if (whSize > 0 && whSize <= 350)
            {
                actualSize = whSize;

            }
            else if (whSize > 350 && whSize <= 400)
            {
                actualSize = whSize * 0.7;
            }
            else if (whSize > 400 && whSize <= 600)
            {
                actualSize = whSize * 0.5;

            }
            else if (whSize > 600 && whSize <= 700)
            {
                actualSize = whSize * 0.4;
            }
            else if (whSize > 700 && whSize <= 800)
            {
                actualSize = whSize * 0.3;

            }
            else if (whSize > 800 && whSize <= 1000)
            {
                actualSize = whSize * 0.1;
            }
            else
            {
                // Also reached by zero and negative input, which return 0 or a negative value.
                actualSize = whSize * 0.09;
            }
            return actualSize;
        }

        /// <summary>
        ///  拉伸图片至指定大小
        /// </summary>
        /// <param name="imgSize">原始大小</param>
        /// <param name="targetSize">目标大小</param>
        /// <returns>返回实际尺寸</returns>
        public Size ReturnActureSize(Size imgSize, Size targetSize)
        {
            Size rtSize;//返回实际尺寸
            rtSize = new Size();
            // An image already inside the box in both dimensions keeps its size exactly; nothing
            // is enlarged.
            if (imgSize.Width <= targetSize.Width && imgSize.Height <= targetSize.Height)
            {
                rtSize = imgSize;
            }
            else
            {
                
                double imgWidth = imgSize.Width, imgHeight = imgSize.Height;                    

                // Scales both sides by the same factor i, lowering it by 0.01 each pass until both
                // fit, so the aspect ratio is kept; a 400x300 image into 200x150 stops near i =
                // 0.5, about 200x150. Accumulated floating-point error in i can make it stop one
                // step later than the exact factor, and the i > 0 guard ends the loop after about
                // 100 passes even if the image still does not fit.
                for (double i = 1.0; (imgWidth > targetSize.Width || imgHeight > targetSize.Height) && i > 0; i -= 0.01, imgWidth = imgSize.Width * i, imgHeight = imgSize.Height * i)
                {
                }
                // Fractional pixels are rounded up, so 199.6 becomes 200.
                rtSize.Width = (int)Math.Ceiling(imgWidth);
                rtSize.Height = (int)Math.Ceiling(imgHeight);

            }
            return rtSize;
        }

        /// <summary>
        /// 根据设置好的显示大小返回实际跳转大小
        /// </summary>
        /// <param name="width">显示需要的宽度</param>
        /// <param name="height">显示需要的高度</param>
        /// <returns>返回实际显示需要的大小</returns>
        public ImageSize ReturnShowSize(double width, double height)
        {
            // Wraps the given width and height unchanged; no scaling happens here.
            ImageSize actualSize = new ImageSize();
            actualSize.width = width;
            actualSize.height = height;
            return actualSize;
        }
        #region 图片的保存和复制
        /// <summary>
        /// 处理Bitmap
        /// </summary>
        /// <param name="bmap">图片</param>
        /// <param name="savePath">保存地址格式如：D:\MyImage\test.png 包括图片名称</param>
        /// <returns>保存是否成功</returns>
        public bool BitmapHandler(System.Drawing.Image bmap, string savePath)
        {
            Image image = null;
            Bitmap newBitmap = null;
            var imgHandler = new ImageHandlercs();
            try
            {
                image = bmap;

                // Fits the image into the 200x150 box; the next step writes it with saveBitMap,
                // which always encodes JPEG at quality 80 whatever extension savePath has, and
                // disposes newBitmap itself.
                Size size = ReturnActureSize(new Size(bmap.Width, bmap.Height), new Size(200, 150));
                newBitmap = new Bitmap(image, size);
                //保存 
                if (imgHandler.saveBitMap(newBitmap, savePath))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                // image is the caller's bmap, so the caller's image is disposed here whatever the
                // outcome.
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
                if (newBitmap != null)
                {
                    newBitmap.Dispose();
                    newBitmap = null;
                }
            }
        }

        /// <summary>
        ///保存Bitmap
        /// </summary> 
        /// <param name="bmap">图片Bitmap</param>
        /// <param name="path">图片路径</param>
        /// <returns>true成功，false失败</returns>
        public bool CopyBitmap(System.Drawing.Bitmap bmap, string path)
        {
            bool isok = true;
            try
            {
                // Any exception becomes false; bmap has been disposed by BitmapHandler either way.
                isok = BitmapHandler(bmap, path);
            }
            catch
            {
                isok = false;
            }
            return isok;
        }
        /// <summary>
        /// 处理gif图片
        /// </summary>
        /// <param name="oldPath">原始图片路径</param>
        /// <param name="newPath">复制图片路径</param>
        /// <returns></returns>
        public bool CopyGif(string oldPath, string newPath)
        {
            bool isok = true;
            System.IO.FileInfo f = new System.IO.FileInfo(oldPath);
            string filetype = f.Extension.Trim();
            // Only these four exact spellings are copied byte for byte; other spellings such as
            // ".Gif" and every other extension are re-encoded through the bitmap path as a fitted
            // JPEG.
            if (filetype == ".gif" || filetype == ".GIF" || filetype == ".png" || filetype == ".PNG")
            {
                isok = IoHelper.CopyFile(oldPath, newPath);
            }
            else
            {
                // The bitmap is loaded outside the try, so a missing or unreadable file throws
                // from here instead of returning false.
                System.Drawing.Bitmap bmap = new Bitmap(oldPath.Trim());
                try
                {
                    isok = CopyBitmap(bmap, newPath);
                }
                catch
                {
                    isok = false;
                }
            }
            return isok;
        }
        #endregion
    }
}
