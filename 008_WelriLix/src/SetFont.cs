/*
 * Applies the settings of a FontClass to a WPF Run and returns that same Run. SetRunFont sets
 * size, family, bold, italic and underline. SetRunFontEx calls it first and then adds a foreground
 * brush, which it parses from the FontColor hex string through ColorConvert.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using WelriLix.Common;
namespace WelriLix
{
    /// <summary>
    /// 设置富文本框的设置
    /// </summary>
    internal class SetFont
    {
        #region 设置Run的字体
        /// <summary>
        /// 设置Run的字体
        /// </summary>
        /// <param name="r"></param>
        /// <param name="_FontClass"></param>
        /// <returns></returns>
        public static Run SetRunFont(Run r, FontClass _FontClass)
        {
            // With a null FontClass, the Run is returned unchanged.
            if (_FontClass != null)
            {
                r.FontSize = _FontClass.FontSize;
                r.FontFamily = new FontFamily(_FontClass.FamilyName);
                // Only the exact strings "Bold" and "Italic" take effect here. Any other value
                // leaves the Run's existing weight or style as it was and does not reset it.
                if (_FontClass.Bold == "Bold") r.FontWeight = FontWeights.Bold;
                if (_FontClass.Italic == "Italic") r.FontStyle = FontStyles.Italic;
                if (_FontClass.IsUnderline) r.TextDecorations = TextDecorations.Underline;
            }
            return r;
        }
        /// <summary>
        /// 设置Run的字体及颜色
        /// </summary>
        /// <param name="r"></param>
        /// <param name="_FontClass"></param>
        /// <returns></returns>
        public static Run SetRunFontEx(Run r, FontClass _FontClass)
        {
            Run temp = SetRunFont(r, _FontClass);
            // FontColor may be "#AARRGGBB" or "AARRGGBB". For example, "#FF0000FF" becomes opaque
            // blue, and a string shorter than 8 characters after the '#' is stripped gives black.
            if(_FontClass != null) temp.Foreground = new SolidColorBrush(ColorConvert.ParseAbgrColorEx(_FontClass.FontColor));    
            return temp;
        }
        #endregion
    }

}
