/*
 * Only loads the XAML-defined interface through InitializeComponent.
 */
using System.Windows;

namespace WelriLix {
    public partial class SysSettingProgress {

        public SysSettingProgress() {

            this.InitializeComponent();
        }
    }
}
