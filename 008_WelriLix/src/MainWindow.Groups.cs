using System.Windows;
using WelriLix.facd;
using WelriLix.mediators;

namespace WelriLix
{
    public partial class MainWindow1
    {
        partial void ModifyGroupDisplayName(object sender, RoutedEventArgs e)
        {
            (AppFacde.GetInstance().GetMediator("MainWindow") as MainWindowMediator).modifyGroupDisplayName_menu_Click(sender, e);
        }
    }
}
