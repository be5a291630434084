// Stand-in for DevComponents DotNetBar's enumerations, with the members the uploader's designers set.
namespace DevComponents.DotNetBar
{
    public enum eBarType { Toolbar, DockWindow }
    public enum eBorderType { None, SingleLine }
    public enum eButtonColor { Office2007WithBackground, OrangeWithBackground }
    public enum eButtonStyle { Default, ImageAndText }
    public enum eCircularProgressType { Line, Dot, Donut }
    public enum eColorSchemePart { None, PanelBackground, PanelBorder, PanelText }
    public enum eCornerType { Inherit, Square, Rounded }
    /// <summary>
    /// The library defines many more styles; only these three exist in this stub.
    /// </summary>
    public enum eDotNetBarStyle { OfficeXP, Metro, StyleManagerControlled }
    public enum eItemAlignment { Near, Center, Far }
    public enum eMenuVisibility { VisibleAlways, VisibleIfRecentlyUsed }
    public enum eStyle { Metro }
    public enum eStyleBorderType { None, Solid }
}

namespace DevComponents.AdvTree
{
    public enum eSelectionStyle { HighlightCells, FullRowSelect }
}
