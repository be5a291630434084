/*
 * Adds one behaviour to the XAML layout: when the pointer enters while network_control is visible,
 * popupTest is shown again.
 */
using GalaSoft.MvvmLight.Messaging;
using ManageLiteAV;
using Microsoft.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Sockets;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WelriLix.Io.Sockets;
using WelriLix.Model.BaseModel;
using WelriLix.PlainObject;
using WelriLix.proxys;
using WelriLix.Services;
using WelriLix.ViewModels;
using WelriLix.Views.Scheduling;

namespace WelriLix
{
    /// <summary>
    /// StartVideoBaseControl.xaml 的交互逻辑
    /// </summary>
    public partial class StartVideoBaseControl : UserControl
    {
        public StartVideoBaseControl()
        {
            InitializeComponent();

        }

        private void ContentElement_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if(this.network_control.Visibility==Visibility.Visible)
            {
                // Closing before opening makes the popup show again, and be placed again, even if
                // it was already open.
                this.popupTest.IsOpen=false;
                this.popupTest.IsOpen=true;
                Console.WriteLine("要显示");
            }
           
        }
    }
}
