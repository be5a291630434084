/*
 * Lists two image extend kinds as an enum: Face and Image.
 */
namespace WelriLix.Ui.Controls.WPF.Controls
{
    public enum ImageExtendType
    {
        Face,
        Image,
    }
}
