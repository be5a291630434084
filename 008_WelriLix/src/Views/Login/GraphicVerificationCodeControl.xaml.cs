/*
 * Draws a graphic verification code from SVG-like path data and keeps keyboard focus on its input
 * box. At construction the control subscribes to two Messenger tokens. One token triggers a redraw
 * from a broadcast ValidCodeBaseModel, and the other moves focus to the input box. A redraw
 * rebuilds the grid's children from the model's path list on the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.ViewModels.Login;

namespace WelriLix.Views.Login
{
    /// <summary>
    /// GraphicVerificationCodeControl.xaml 的交互逻辑
    /// </summary>
    public partial class GraphicVerificationCodeControl : UserControl
    {
        public GraphicVerificationCodeControl()
        {
            InitializeComponent();
            // The bool payload is ignored, so any message on this token is only a request for
            // focus.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.SetValidCodeInput, SetValidCodeInput);
            Messenger.Default.Register<ValidCodeBaseModel>(this, MessengerTokenEnum.UpdateValidCodel, UpdateValidCodel);
            Loaded += OnLoaded;

        }
        private void UpdateValidCodel(ValidCodeBaseModel model)
        {
            // The rebuild is queued on the control's dispatcher because it creates WPF elements
            // and changes the grid's children.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Messages go to every registered control, so only the control whose
                    // DataContext is this exact model instance redraws.
                    if (DataContext!=model)
                    {
                        return;
                    }
                    // Clearing comes before the null check, so a model without SVG data leaves the
                    // grid empty.
                    SvgDagaGrid.Children.Clear();
                    if (model.SvgValidData==null)
                    {
                        return;
                    }
                    SvgDagaGrid.Width = model.SvgValidData.SvgData.Width;
                    SvgDagaGrid.Height = model.SvgValidData.SvgData.Height;
                    if (!string.IsNullOrEmpty(model.SvgValidData.SvgData.Fill))
                    {
                        SvgDagaGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(model.SvgValidData.SvgData.Fill));
                    }
                    foreach (var item in model.SvgValidData.SvgData.Paths)
                    {
                        var currentPath = new Path();
                        currentPath.Data = Geometry.Parse(item.Data);
                        if (!string.IsNullOrEmpty(item.Fill))
                        {
                            currentPath.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(item.Fill));
                        }
                        // As with Fill, an empty Stroke string is skipped, so the path is drawn
                        // without an outline.
                        if (!string.IsNullOrEmpty(item.Stroke))
                        {
                            currentPath.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString(item.Stroke));
                        }
                        currentPath.VerticalAlignment = VerticalAlignment.Center;
                        currentPath.Stretch = Stretch.None;
                        // Each path is sized to the whole canvas and uses Stretch.None, so its
                        // geometry keeps the SVG coordinates and all paths overlay one another.
                        currentPath.Width = model.SvgValidData.SvgData.Width;
                        currentPath.Height = model.SvgValidData.SvgData.Height;
                        SvgDagaGrid.Children.Add(currentPath);
                    }                   
                }
                catch (Exception ex)
                {
                    // A parse or colour-conversion error stops the loop and is only logged, so
                    // paths added before the failure stay on screen.
                    LogHelper.Error(ex);
                }
            }));
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TxtValidCodeInpuTextBox.Focus();
        }

        private void SetValidCodeInput(bool obj)
        {
            // A hidden control ignores the focus request.
            if (Visibility != Visibility.Visible)
            {
                return;
            }

            TxtValidCodeInpuTextBox.Focus();
        }
    }
}
