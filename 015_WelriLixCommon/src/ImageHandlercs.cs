/*
 * Two image jobs: making a thumbnail from a file, and saving a bitmap as JPEG at quality 80. The
 * thumbnail is kept in a field and released by Dispose, so the returned image stays usable only as
 * long as the handler. saveBitMap disposes the bitmap it is given whether or not saving succeeds.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;

namespace WelriLix.Common
{
    public class ImageHandlercs : IDisposable
    {
        private Image oldImg;
        private Image newImg;
        /// <summary>
        /// Releases both fields; the image returned by GetNewImage becomes unusable once this runs.
        /// </summary>
        public void Dispose()
        {
            if (oldImg != null)
                oldImg.Dispose();
            if (newImg != null)
                newImg.Dispose();
        }
        public Image GetNewImage(string oldImgPath, int newWidth, int newHeight)
        {
            try
            {
                // The loaded file image is disposed in the finally block, so only the thumbnail
                // outlives the call.
                oldImg = System.Drawing.Image.FromFile(oldImgPath);
                newImg = oldImg.GetThumbnailImage(newWidth, newHeight, new System.Drawing.Image.GetThumbnailImageAbort(IsTrue), new System.IntPtr());
                return newImg;
            }
            catch
            {
                // On a load or thumbnail failure this returns whatever newImg already holds: null
                // on a first call, or the thumbnail from an earlier call.
                return  newImg;
            }
            finally
            {
                if (oldImg != null)
                    oldImg.Dispose();
            }
        }
        /// <summary>
        /// The abort callback that GetThumbnailImage requires.
        /// </summary>
        private static bool IsTrue()
        {
            return true;
        }
        public bool saveBitMap(System.Drawing.Bitmap bitmap, string path)
        {
            bool ret = true;
            ImageFormat imgFortmat = ImageFormat.Jpeg;
            
            EncoderParameters encPara = new EncoderParameters();
            long[] quality = new long[1];
            // JPEG quality 80 on the 0-100 scale.
            quality[0] = 80;
            EncoderParameter encPar1 = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            encPara.Param[0] = encPar1;
            try
            {
                ImageCodecInfo[] arrIci = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo jpegIcf = null;
                for (int j = 0; j < arrIci.Length; j++)
                {
                    // Picks the installed JPEG encoder by its format description so the quality
                    // parameter can be applied.
                    if (arrIci[j].FormatDescription.Equals("JPEG"))
                    {
                        jpegIcf = arrIci[j];
                        break;
                    }
                }
                //确保头像保存成jpg格式
                if (jpegIcf != null)
                {
                    bitmap.Save(path, jpegIcf, encPara);
                }
                else
                {
                    // Fallback when no encoder matched: still JPEG, but with default quality.
                    bitmap.Save(path, imgFortmat);
                }
                return true;
            }
            catch
            {
                ret = false;
            }
            finally
            {
                // Runs on success and failure alike, so the caller's bitmap is always disposed
                // after this call.
                bitmap.Dispose();
                bitmap = null;
            }
            return ret;
        }
    }
}
