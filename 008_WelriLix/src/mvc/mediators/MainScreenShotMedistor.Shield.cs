using System.Windows;

namespace WelriLix.mvc.mediators
{
    public partial class MainScreenShotMedistor
    {
        partial void OpenShieldMessageSetWindow()
        {
            ShieldSetView view = new ShieldSetView();
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            view.ShowDialog();
        }
    }
}
