/*
 * Code-behind for the AddDiscussUser window: the constructor builds its XAML controls, the
 * tree-view handlers are wired from markup, and a static helper climbs the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelriLix.PlainObject;
using WelriLix.proxys;

namespace WelriLix
{
    /// <summary>
    /// AddDiscussUser.xaml 的交互逻辑
    /// </summary>
    public partial class AddDiscussUser : Window
    {
        public AddDiscussUser()
        {
            InitializeComponent();
        }
        private void tvOrganList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Returns source itself or its nearest visual ancestor whose runtime type is exactly T; a
        /// subclass of T does not match, and the result is null if the root is passed with no
        /// match.
        /// </summary>
        static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }

        //组织树选择改变事件
        private void tvOrganList_Selected(object sender, RoutedEventArgs e)
        {

        }
    }
}
