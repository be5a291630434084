/*
 * Signs the user in against a server and reports which stage failed. On load the form is filled
 * from the stored values in CONSTANT. A click on the login button checks the inputs, then calls
 * LoginServer.Login, which blocks until it returns. A negative step means success: m_Result
 * becomes OK and the form closes. m_Result stays Cancel on every other path.
 */
using System;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro;
using Reloader.Model;
using Reloader.Service;

namespace Reloader
{
    /// <summary>
    /// 登录：用户名、密码、服务器地址与自动登录；登录成功后已更新基础数据
    /// </summary>
    public partial class Login : MetroAppForm
    {
        /// <summary>
        /// Starts as Cancel and changes to OK only after a successful login, so closing the window
        /// any other way reports Cancel.
        /// </summary>
        public DialogResult m_Result = DialogResult.Cancel;

        private readonly LoginServer loginClient = new LoginServer();

        public Login()
        {
            InitializeComponent();
        }

        private void Login_Load(object sender, EventArgs e)
        {
            // Prefills all four inputs from the stored settings, so a saved login only needs a
            // click.
            this.tbUserName.Text = CONSTANT.UserName;
            this.tbPassWord.Text = CONSTANT.UserPassWord;
            this.tbServerUrl.Text = CONSTANT.ServerUrl;
            this.cbAutoLogin.Checked = CONSTANT.isAutoLogin;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            // The password is checked for an exact empty string, not a trimmed one, so a password
            // of spaces passes and is sent as typed.
            if (this.tbUserName.Text.Trim() == "" || this.tbPassWord.Text == "" || this.tbServerUrl.Text.Trim() == "")
            {
                MessageBoxEx.Show(this, "请输入用户名、密码和服务器地址", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Both buttons are disabled and the wait cursor shown for the duration of the call,
            // then restored before the result is examined, so both outcomes leave the buttons
            // usable.
            this.btnLogin.Enabled = this.btnCancel.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            string error;
            int step = loginClient.Login(this.tbUserName.Text.Trim(), this.tbPassWord.Text, this.tbServerUrl.Text.Trim(), this.cbAutoLogin.Checked, null, null, out error);
            this.Cursor = Cursors.Default;
            this.btnLogin.Enabled = this.btnCancel.Enabled = true;
            // A non-negative step picks the stage message: 0 permission check, 1 login, 2 fetching
            // base data, 3 updating local base data. For example, step 2 shows the base-data fetch
            // message followed by the returned error.
            if (step >= 0)
            {
                string[] stepNames = { "权限验证阶段出现错误：", "登录阶段出现错误：", "获取基础数据阶段出现错误：", "更新本地基础数据阶段出现错误：" };
                MessageBoxEx.Show(this, stepNames[step] + error, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.m_Result = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.m_Result = DialogResult.Cancel;
            this.Close();
        }
    }
}
