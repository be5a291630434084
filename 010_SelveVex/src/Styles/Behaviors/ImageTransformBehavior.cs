/*
 * Gives a WPF element mouse-wheel zoom, drag panning and a zoom to the bitmap's pixel size by
 * installing its own scale and translate transforms. It reports each user-driven zoom level as a
 * percentage over the MVVM Light messenger. OnAttached wires the mouse, DataContext and messenger
 * handlers, and OnDetaching removes them again. Every zoom path goes through SetScale, which
 * clamps the factor. The wheel, the drag and the actual-size message change the shared transforms,
 * while a DataContext change resets them without sending a message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using SelveVex.Modules.Common.CommonEnum;
using SelveVex.Modules.Common.Params;

namespace SelveVex.Styles.Behaviors
{
    /// <summary>
    /// 图片缩放（滚轮）、拖动和实际大小；缩放后发出 ScaleMessageParam
    /// </summary>
    public class ImageTransformBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// SetScale clamps the zoom factor to this range, which is 10% to 1000%.
        /// </summary>
        private const double MinScale = 0.1;
        private const double MaxScale = 10;

        private readonly ScaleTransform _scale = new ScaleTransform();
        private readonly TranslateTransform _translate = new TranslateTransform();
        private Point _dragStart;
        private Point _dragOrigin;

        protected override void OnAttached()
        {
            base.OnAttached();
            // Scale comes before translate in the group, so the pan offset is applied in parent
            // units and is not multiplied by the zoom factor.
            var group = new TransformGroup();
            group.Children.Add(_scale);
            group.Children.Add(_translate);
            // Replaces any RenderTransform the element already had.
            AssociatedObject.RenderTransform = group;
            AssociatedObject.MouseWheel += OnMouseWheel;
            AssociatedObject.MouseLeftButtonDown += OnMouseLeftButtonDown;
            AssociatedObject.MouseMove += OnMouseMove;
            AssociatedObject.MouseLeftButtonUp += OnMouseLeftButtonUp;
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            // The handler is registered against this instance, so Unregister(this) in OnDetaching
            // removes it together with any other registrations of this object.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.ImageActualSize, OnActualSize);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseWheel -= OnMouseWheel;
            AssociatedObject.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            AssociatedObject.MouseMove -= OnMouseMove;
            AssociatedObject.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            Messenger.Default.Unregister(this);
            base.OnDetaching();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //换图后还原
            SetScale(1, false);
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event multiplies or divides the current ScaleX by 1.1. From 1.0, one step
            // up gives 1.1, shown as "110%". Near the top, 9.5 × 1.1 = 10.45 is clamped to 10.
            // Near the bottom, 0.105 / 1.1 ≈ 0.095 is raised to 0.1.
            SetScale(_scale.ScaleX * (e.Delta > 0 ? 1.1 : 1 / 1.1), true);
        }

        private void OnActualSize(bool isActualSize)
        {
            var image = AssociatedObject as Image;
            var source = image?.Source as BitmapSource;
            // Acts only for an Image showing a BitmapSource after layout. A zero width would make
            // the ratio below infinite.
            if (source == null || image.ActualWidth <= 0)
            {
                return;
            }
            _translate.X = 0;
            _translate.Y = 0;
            // Uses the ratio of source pixels to rendered width. A bitmap 2000 pixels wide laid
            // out 500 wide gives 4, shown as "400%". The pan is cleared first so the image goes
            // back to its layout position.
            SetScale(source.PixelWidth / image.ActualWidth, true);
        }

        private void SetScale(double scale, bool isShow)
        {
            // The factor is clamped before both axes are set, which keeps ScaleY equal to ScaleX.
            // The wheel handler reads ScaleX as the current zoom.
            scale = Math.Max(MinScale, Math.Min(MaxScale, scale));
            _scale.ScaleX = scale;
            _scale.ScaleY = scale;
            // Silent resets also clear the pan and send no message.
            if (!isShow)
            {
                _translate.X = 0;
                _translate.Y = 0;
                return;
            }
            Messenger.Default.Send(new ScaleMessageParam
            {
                ScaleStr = string.Format("{0}%", (int)Math.Round(scale * 100)),
                IsShowScale = true,
            }, MessengerTokenEnum.ScaleMessageParam);
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Position is measured against the parent when there is one. Positions taken relative
            // to the element itself would shift as its own translate moves it.
            _dragStart = e.GetPosition((IInputElement)AssociatedObject.Parent ?? AssociatedObject);
            _dragOrigin = new Point(_translate.X, _translate.Y);
            // Capture keeps MouseMove events arriving while the pointer is outside the element,
            // and it also marks the drag as active.
            AssociatedObject.CaptureMouse();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moves without capture, meaning no drag started on this element, are ignored.
            if (!AssociatedObject.IsMouseCaptured)
            {
                return;
            }
            Vector offset = e.GetPosition((IInputElement)AssociatedObject.Parent ?? AssociatedObject) - _dragStart;
            // The offset is added to the pan saved at button-down rather than accumulated on each
            // move, so the image stays exactly under the pointer.
            _translate.X = _dragOrigin.X + offset.X;
            _translate.Y = _dragOrigin.Y + offset.Y;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.ReleaseMouseCapture();
        }
    }
}
