/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace WelriLix
{
	/// <summary>
	/// AddPDCAProject.xaml 的交互逻辑
	/// </summary>
	public partial class AddPDCAProject : UserControl
	{
		public AddPDCAProject()
		{
			this.InitializeComponent();
		}
	}
}
