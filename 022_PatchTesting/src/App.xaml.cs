using System.Windows;

namespace PatchTesting;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
