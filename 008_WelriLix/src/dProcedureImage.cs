using System.Drawing;

namespace WelriLix
{
    /// <summary>
    /// 截图完成后处理截取的图片（WinShortCut.ProcedureImageHandler）
    /// </summary>
    public delegate void dProcedureImage(Bitmap image);
}
