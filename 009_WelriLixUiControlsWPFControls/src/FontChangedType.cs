/*
 * Names which font attribute changed (foreground, underline, italic, bold, size or family), or
 * All.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    public enum FontChangedType
    {
        Foreground,
        IsUnderline,
        IsItalic,
        IsBold,
        FontSize,
        FontFamily,
        All,
    }
}
