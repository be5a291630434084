// Stand-in for Drareren.Video's resize filter: the frame size a capture is scaled to.
using System.Drawing;

namespace Drareren.Video.Filters
{
    public class ResizeFilter
    {
        public ResizeFilter(Size size)
        {
            NewWidth = size.Width;
            NewHeight = size.Height;
        }

        public int NewWidth { get; set; }

        public int NewHeight { get; set; }
    }
}
