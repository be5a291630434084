/*
 * A preview list control whose code-behind turns each preview mouse-wheel notification into a
 * bubbling MouseWheel event raised on the ListView that received it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ExamQueCollect.Extension;
using ExamQueCollect.Model.Enum;
using System.Windows.Interop;

namespace ExamQueCollect.View.UserControls.Preview
{
    /// <summary>
    /// QuestionPreviewContentControl.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionPreviewContentControl : UserControl
    {

        public QuestionPreviewContentControl()
        {
            InitializeComponent();
           
        }

        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The new args copy the device, timestamp and delta, then are routed as the bubbling
            // MouseWheelEvent with the ListView as source and raised on that same ListView.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = UIElement.MouseWheelEvent;
            eventArg.Source = sender;
            (sender as ListView).RaiseEvent(eventArg);
        }
    }
}
