/*
 * Code-behind for a WPF window whose constructor loads the XAML layout first, so
 * CommonWindowBase.RegisterWindow receives a window whose content is already built.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Views.UserSelectNew
{
    /// <summary>
    /// MultiUserSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiUserSelectView : Window
    {
        #region 初始化..

        public MultiUserSelectView()
        {
            InitializeComponent();

            CommonWindowBase.RegisterWindow(this, true);
        }

        #endregion
    }
}
