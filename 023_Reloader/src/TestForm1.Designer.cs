namespace Reloader {
    partial class TestForm1 {
        private System.ComponentModel.IContainer components;
        private Reloader.Controls.DocumentControl documentControl1;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            documentControl1 = new Reloader.Controls.DocumentControl();
            this.SuspendLayout();
            documentControl1.BackColor = System.Drawing.Color.White;
            documentControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            documentControl1.Location = new System.Drawing.Point(0, 0);
            documentControl1.Name = "documentControl1";
            documentControl1.Size = new System.Drawing.Size(915, 542);
            documentControl1.TabIndex = 0;
            documentControl1.Load += new System.EventHandler(documentControl1_Load);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(915, 542);
            this.Controls.Add(documentControl1);
            this.Name = "TestForm1";
            this.Text = "TestForm1";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
