/*
 * A test window for a RichTextBox. One button prints the document to the console as XAML. Another
 * replaces the content with a single styled paragraph, and a left click on section1 gives it an
 * AliceBlue background. The handlers share only the viewtbox document and section1 from the
 * markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace WelriLix
{
    public partial class RichTextboxTest : Window
    {
        public RichTextboxTest()
        {
            InitializeComponent();
        }

        private void Readbtn_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine(System.Windows.Markup.XamlWriter.Save(viewtbox.Document));
        }


        private void writebtn_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first means repeated clicks leave one paragraph instead of appending more.
            viewtbox.Document.Blocks.Clear();

            // "as" gives null instead of throwing when the resource is not a Style, which leaves
            // the span unstyled.
            var spanStyle = this.Resources["spanStyle"] as Style;
            var p = new Paragraph();

            var span = new Span();
            var run = new Run();
            run.Text = "testuser 2014-12-12 23:10:20";
            span.Inlines.Add(run);
            span.Style = spanStyle;
            p.Inlines.Add(span);

            viewtbox.Document.Blocks.Add(p);
        }

        private void btnopen_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Work");

        }

        private void Section_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SolidColorBrush mySolidColorBrush = new SolidColorBrush();
            mySolidColorBrush.Color = Colors.AliceBlue;
            section1.Background = mySolidColorBrush;
        }
    }

}
