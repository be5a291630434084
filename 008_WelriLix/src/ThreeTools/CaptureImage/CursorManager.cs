using System.Windows.Forms;

namespace WelriLix.ThreeTools.CaptureImage
{
    /// <summary>
    /// 截图工具使用的光标
    /// </summary>
    public static class CursorManager
    {
        public static Cursor Arrow
        {
            get { return Cursors.Arrow; }
        }

        public static Cursor Cross
        {
            get { return Cursors.Cross; }
        }
    }
}
