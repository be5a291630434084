using WelriLix.Ui.Controls.WPF.Controls;

namespace WelriLix
{
    /// <summary>
    /// 表情：以表情编码显示的 ImageExtendControl
    /// </summary>
    public class SymbolFace : ImageExtendControl
    {
        public SymbolFace()
        {
            ImageExtendType = ImageExtendType.Face;
        }

        /// <summary>
        /// 表情编码
        /// </summary>
        public string Code
        {
            get { return FaceCode; }
            set { FaceCode = value; }
        }
    }
}
