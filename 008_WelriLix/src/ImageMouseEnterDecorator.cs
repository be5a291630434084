using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace WelriLix
{
    /// <summary>
    /// 鼠标移到聊天图片上时的边框提示
    /// </summary>
    public class ImageMouseEnterDecorator : Adorner
    {
        private static readonly Pen BorderPen = new Pen(new SolidColorBrush(Color.FromRgb(0x3C, 0x8D, 0xDE)), 2);

        public ImageMouseEnterDecorator(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, BorderPen, new Rect(AdornedElement.RenderSize));
        }
    }
}
