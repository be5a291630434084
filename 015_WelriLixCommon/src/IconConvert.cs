/*
 * Turns an image file path, an Image or a Bitmap into a 100x100 Icon. Each overload draws the
 * source into a new bitmap of that fixed size and wraps that bitmap's icon handle with
 * Icon.FromHandle before the bitmaps are disposed.
 */
using System.Drawing;

namespace WelriLix.Common
{
    public class IconConvert
    {
        public Icon getIcon(string imageName)
        { 
            Icon icon = null; 
            // Fixed output size; the source is stretched to it, so a 400x200 image becomes 100x100
            // with its aspect ratio lost.
            Size size = new Size(100, 100);
            using (Bitmap orignBmp = new Bitmap(imageName))
            {
                using (Bitmap newBmp = new Bitmap(orignBmp, size))
                {                    
                    icon = Icon.FromHandle(newBmp.GetHicon());
                    if (orignBmp != null)
                        orignBmp.Dispose();
                    if (newBmp != null)
                        newBmp.Dispose();
                }
            }
            return icon;
        }

        public Icon getIcon(Image img)
        {

            Icon icon = null;
            Size size = new Size(100, 100);
            // Copies the caller's image into a local bitmap, so the caller's Image is left open.
            using (Bitmap orignBmp = new Bitmap(img))
            {
                using (Bitmap newBmp = new Bitmap(orignBmp, size))
                {
                    icon = Icon.FromHandle(newBmp.GetHicon());
                    if (orignBmp != null)
                        orignBmp.Dispose();
                    if (newBmp != null)
                        newBmp.Dispose();
                }
            }
            return icon;

        }

        public Icon getIcon(Bitmap bm)
        {
            Icon icon = null;
            Size size = new Size(100, 100);
            using (Bitmap newBmp = new Bitmap(bm, size))
            {
                icon = Icon.FromHandle(newBmp.GetHicon());
                // This overload disposes the caller's bitmap, so bm must not be used after the
                // call.
                if (bm != null)
                    bm.Dispose();
                if (newBmp != null)
                    newBmp.Dispose();
            }
            return icon;
        }


    }
}
