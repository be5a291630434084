/*
 * Renders a system message into a FlowDocument. It builds a two-row Grid whose second row holds a
 * horizontal WrapPanel with an error icon followed by the styled message text. The Grid is wrapped
 * in a BlockUIContainer and appended to the document. Colour, weight, style, family and size come
 * from the string fields, converted on each call. Dispose does nothing.
 */
using System;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using WelriLix.Ui.Controls.WPF.Controls;
namespace WelriLix
{
    public class winTalkingRichTextBox:IDisposable 
    {
        #region 根据系统消息生成对应样式
        public void AppendSystemMessage(string message, FlowDocument doc)
        {
            Grid grid = new Grid();
            // Only row 1 receives content, so row 0 stays empty.
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());

            WrapPanel wrapMessage = new WrapPanel();
            wrapMessage.Margin = new Thickness(20, 0, 3, 0);
            wrapMessage.Orientation = Orientation.Horizontal;

            ImageExtendControl showiamge;
            TextBlock textBlock;
            Brush fg = (Brush)color.ConvertFromString(fontColorValue);
            // The same "normal" string feeds both the weight and the style converter.
            FontWeight fw = (FontWeight)fontWeight.ConvertFromString(fontStyleValue);
            FontStyle fs = (FontStyle)fontStyle.ConvertFromString(fontStyleValue);         

            showiamge = new ImageExtendControl();
            showiamge.Visibility = Visibility.Visible;
            showiamge.Stretch = Stretch.None;
            LoadFace face = new LoadFace();

            // The LoadFace helper is used only to load the icon image and is disposed once the
            // block is added.
            showiamge.Image = face.GetDrawingImageByPath(errorImagePath);
            wrapMessage.Children.Add(showiamge);

            textBlock = new TextBlock();
            textBlock.Foreground = fg;
            textBlock.FontFamily = new FontFamily(fontFamilyValue);
            textBlock.FontWeight = fw;
            textBlock.FontStyle = fs;
            // Double.Parse uses the current culture, and "12" gives 12.0.
            textBlock.FontSize = Double.Parse(fontSizeValue);
            // Restores placeholder tokens, for example "a(*Split*)b(*Slash*)c" becomes "a|b/c".
            textBlock.Text = message.Replace("(*Split*)", "|").Replace("(*Slash*)", "/");
            textBlock.TextWrapping = TextWrapping.Wrap;
            textBlock.Margin = new Thickness(0,15,3,15);
            
            wrapMessage.Children.Add(textBlock);

            grid.Children.Add(wrapMessage);
            Grid.SetRow(wrapMessage, 1);

            BlockUIContainer blockcontainer = new BlockUIContainer(grid);
            doc.Blocks.Add(blockcontainer);

            face.Dispose();
        }
        #endregion


        /// <summary>
        /// The converters are created once per instance and reused on every call.
        /// </summary>
        BrushConverter color = new System.Windows.Media.BrushConverter();
        FontWeightConverter fontWeight = new FontWeightConverter();
        FontStyleConverter fontStyle = new FontStyleConverter();
        string fontColorValue = "#505050";
        string fontStyleValue = "normal";
        string fontFamilyValue = "宋体";
        string fontSizeValue = "12";
        /// <summary>
        /// The icon path is resolved against the application's base directory.
        /// </summary>
        string errorImagePath = AppDomain.CurrentDomain.BaseDirectory.Trim() + "Images\\SysImage\\error.png";

        #region IDisposable 成员

        void IDisposable.Dispose()
        {
            
        }

        #endregion
    }
}
