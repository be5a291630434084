/*
 * Shows a window holding one document control docked to fill its client area.
 */
namespace Reloader {
    public partial class TestForm1 : System.Windows.Forms.Form {
        public TestForm1() {
            this.InitializeComponent();
        }

        private void documentControl1_Load(object sender, System.EventArgs e) {
        }
    }
}
