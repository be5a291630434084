/*
 * Loads its XAML-defined interface through InitializeComponent and adds no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// UpdateDiscussGroupSubject.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateDiscussGroupSubject
    {
        public UpdateDiscussGroupSubject()
        {
            InitializeComponent();
        }
    }
}
