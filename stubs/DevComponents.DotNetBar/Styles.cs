// Stand-in for DotNetBar's style objects (ElementStyle, ItemStyle, StyleManager, Metro colour parameters): they keep what the designers set; colours that stock Windows Forms can show are passed on by the controls.
using System.ComponentModel;
using System.Drawing;

namespace DevComponents.DotNetBar
{
    public class ElementStyle : Component
    {
        public string Name { get; set; }
        public string Class { get; set; }
        public string Description { get; set; }
        public eCornerType CornerType { get; set; }
        public int CornerDiameter { get; set; }
        public Color TextColor { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public int BackColorGradientAngle { get; set; }
        public Color BorderColor { get; set; }
        public Color BorderColor2 { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public eStyleBorderType BorderLeft { get; set; }
        public eStyleBorderType BorderRight { get; set; }
        public eStyleBorderType BorderTop { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderTopWidth { get; set; }
        public int PaddingBottom { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
    }

    /// <summary>
    /// A colour given by a part of the colour scheme.
    /// </summary>
    public class ColorEx
    {
        public eColorSchemePart ColorSchemePart { get; set; }
    }

    public class ItemStyle
    {
        public ItemStyle()
        {
            BackColor1 = new ColorEx();
            BorderColor = new ColorEx();
            ForeColor = new ColorEx();
        }

        public StringAlignment Alignment { get; set; }
        public ColorEx BackColor1 { get; private set; }
        public ColorEx BorderColor { get; private set; }
        public ColorEx ForeColor { get; private set; }
        public eBorderType Border { get; set; }
        public int GradientAngle { get; set; }
    }

    public class StyleManager : Component
    {
        public StyleManager(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>
        /// Setting these changes no colours in this stub, whereas the library's StyleManager
        /// restyles the application's controls to the chosen style and tint.
        /// </summary>
        public Color ManagerColorTint { get; set; }
        public eStyle ManagerStyle { get; set; }
        public Metro.ColorTables.MetroColorGeneratorParameters MetroColorParameters { get; set; }
    }
}

namespace DevComponents.DotNetBar.Metro.ColorTables
{
    public struct MetroColorGeneratorParameters
    {
        /// <summary>
        /// This stub drops both colours, while the library's parameters keep them as the canvas and
        /// base colours its Metro palette is built from.
        /// </summary>
        public MetroColorGeneratorParameters(Color canvasColor, Color baseColor)
        {
        }
    }
}

namespace DevComponents.DotNetBar.Layout
{
    public class LayoutSpacerItem : Component
    {
        public string Name { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
