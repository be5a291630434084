namespace Reloader
{
    partial class Login
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.labelX2 = new DevComponents.DotNetBar.LabelX();
            this.labelX3 = new DevComponents.DotNetBar.LabelX();
            this.tbUserName = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.tbPassWord = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.tbServerUrl = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.cbAutoLogin = new System.Windows.Forms.CheckBox();
            this.btnLogin = new DevComponents.DotNetBar.ButtonX();
            this.btnCancel = new DevComponents.DotNetBar.ButtonX();
            this.SuspendLayout();
            // 
            // labelX1
            // 
            this.labelX1.Location = new System.Drawing.Point(24, 24);
            this.labelX1.Name = "labelX1";
            this.labelX1.Size = new System.Drawing.Size(80, 23);
            this.labelX1.Text = "用户名";
            // 
            // labelX2
            // 
            this.labelX2.Location = new System.Drawing.Point(24, 60);
            this.labelX2.Name = "labelX2";
            this.labelX2.Size = new System.Drawing.Size(80, 23);
            this.labelX2.Text = "密码";
            // 
            // labelX3
            // 
            this.labelX3.Location = new System.Drawing.Point(24, 96);
            this.labelX3.Name = "labelX3";
            this.labelX3.Size = new System.Drawing.Size(80, 23);
            this.labelX3.Text = "服务器地址";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(110, 24);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(220, 21);
            this.tbUserName.TabIndex = 0;
            this.tbUserName.WatermarkText = "请输入用户名";
            // 
            // tbPassWord
            // 
            this.tbPassWord.Location = new System.Drawing.Point(110, 60);
            this.tbPassWord.Name = "tbPassWord";
            this.tbPassWord.Size = new System.Drawing.Size(220, 21);
            this.tbPassWord.TabIndex = 1;
            this.tbPassWord.UseSystemPasswordChar = true;
            // 
            // tbServerUrl
            // 
            this.tbServerUrl.Location = new System.Drawing.Point(110, 96);
            this.tbServerUrl.Name = "tbServerUrl";
            this.tbServerUrl.Size = new System.Drawing.Size(220, 21);
            this.tbServerUrl.TabIndex = 2;
            this.tbServerUrl.WatermarkText = "http://";
            // 
            // cbAutoLogin
            // 
            this.cbAutoLogin.Location = new System.Drawing.Point(110, 128);
            this.cbAutoLogin.Name = "cbAutoLogin";
            this.cbAutoLogin.Size = new System.Drawing.Size(120, 24);
            this.cbAutoLogin.TabIndex = 3;
            this.cbAutoLogin.Text = "自动登录";
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(110, 164);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(100, 28);
            this.btnLogin.TabIndex = 4;
            this.btnLogin.Text = "登录";
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(230, 164);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // Login
            // 
            this.AcceptButton = this.btnLogin;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(360, 216);
            this.Controls.Add(this.labelX1);
            this.Controls.Add(this.labelX2);
            this.Controls.Add(this.labelX3);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.tbPassWord);
            this.Controls.Add(this.tbServerUrl);
            this.Controls.Add(this.cbAutoLogin);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Login";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "登录";
            this.Load += new System.EventHandler(this.Login_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.LabelX labelX3;
        private DevComponents.DotNetBar.Controls.TextBoxX tbUserName;
        private DevComponents.DotNetBar.Controls.TextBoxX tbPassWord;
        private DevComponents.DotNetBar.Controls.TextBoxX tbServerUrl;
        private System.Windows.Forms.CheckBox cbAutoLogin;
        private DevComponents.DotNetBar.ButtonX btnLogin;
        private DevComponents.DotNetBar.ButtonX btnCancel;
    }
}
