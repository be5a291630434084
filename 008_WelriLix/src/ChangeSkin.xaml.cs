/*
 * Skin picker window. Hovering a numbered skin image shows the matching overlay label (skin1 to
 * skin12) and hides the others. Leaving the first wrap panel or entering the second hides them
 * all. Pressing a label passes its name to ChangedSkinCommand. The hover number is read from the
 * image's name, so the image names must carry the same digits as their labels.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using WelriLix.ctrol;

namespace WelriLix
{
    /// <summary>
    /// ChangeSkin.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeSkin : Window
    {
        public ChangeSkin()
        {
            InitializeComponent();
            
        }

        public string Skin { get; set; }
        /// <summary>
        /// Only the label whose number equals i is made Visible. Passing 0, or any value outside
        /// 1–12, hides all twelve labels, which is how the panel handlers clear them.
        /// </summary>
        public void ShowLabel(int i)
        {
            skin1.Visibility = (i == 1 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin2.Visibility = (i == 2 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin3.Visibility = (i == 3 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin4.Visibility = (i == 4 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin5.Visibility = (i == 5 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin6.Visibility = (i == 6 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin7.Visibility = (i == 7 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin8.Visibility = (i == 8 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin9.Visibility = (i == 9 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin10.Visibility = (i == 10 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin11.Visibility = (i == 11 ? Visibility.Visible : System.Windows.Visibility.Hidden);
            skin12.Visibility = (i == 12 ? Visibility.Visible : System.Windows.Visibility.Hidden);

        }

        private void MouseEnterImg(object sender, RoutedEventArgs e)
        {
            string name = (sender as Image).Name.ToString();
            // Takes the first run of one or two digits in the name: "skin12" gives 12, and
            // "img123" also gives 12. A name with no digit leaves the labels unchanged.
            Regex r = new Regex("[0-9]{1,2}");
            if (r.Match(name).Success)
            {
                int index;
                if(int.TryParse(r.Match(name).Groups[0].Value,out index))ShowLabel(index);
            }
        }
        private void MouseLeaveWrapPanel1(object sender, RoutedEventArgs e)
        {
            ShowLabel(0);
        }
        private void MouseEnterWrapPanel2(object sender, RoutedEventArgs e)
        {
            ShowLabel(0);
        }

        private void MouseLeftButtonDownLabel(object sender, RoutedEventArgs e)
        {
            MouseLeftDownImg(sender);
        }
        public void MouseLeftButtonUpLabel(object sender, RoutedEventArgs e)
        {
      
        }

        private void MouseLeftButtonDownLabel2(object sender, System.Windows.RoutedEventArgs e)
        {
            MouseLeftDownImg(sender);
        }

        private void MouseLeftDownImg(object sender)
        {
            // The pressed Label's own name is the command parameter, passed to a fresh
            // ChangedSkinCommand through its ICommand interface.
            string name = (sender as Label).Name.ToString();
            ChangedSkinCommand getCommandIns = new ChangedSkinCommand();
            ((ICommand)getCommandIns).Execute(name);
        }

        private void MouseLeftButtonUpLabel(object sender, MouseButtonEventArgs e)
        {

        }


    }
}
