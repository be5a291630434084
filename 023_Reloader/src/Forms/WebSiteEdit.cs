/*
 * Edits one local website resource. On load it reads the row for id, fills the title, keyword and
 * contributor boxes, and lists the HTML file names in the site folder as entry-page choices. On
 * save it requires a non-blank title, passes the values to UpdateDataById and closes with m_Result
 * set to OK. The caller sets id before the form loads and reads m_Result after it closes.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using CommonLib;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro;

namespace Reloader
{
    /// <summary>
    /// 编辑课程网站：标题、关键字、贡献者、首页，保存到本地库
    /// </summary>
    public partial class WebSiteEdit : MetroAppForm
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        public int id;

        /// <summary>
        /// Stays Cancel unless Save completes.
        /// </summary>
        public DialogResult m_Result = DialogResult.Cancel;

        private readonly DAL.dLMS_RESOURCE_WEBSITE bll = new DAL.dLMS_RESOURCE_WEBSITE();

        public WebSiteEdit()
        {
            InitializeComponent();
        }

        private void WebSiteEdit_Load(object sender, EventArgs e)
        {
            DataTable dt = bll.SelectByLocalId(this.id);
            // With no row for id, every field stays blank and the index list stays empty.
            if (dt.Rows.Count == 0)
            {
                return;
            }
            this.tbTitle.Text = dt.Rows[0]["TITLE"].ToString();
            this.tbKeyword.Text = dt.Rows[0]["KEYWORD"].ToString();
            this.tbContributor.Text = dt.Rows[0]["CONTRIBUTOR"].ToString();
            // 首页可选资源文件夹下的html文件
            LibBase libBase = new LibBase();
            foreach (string htmlFile in libBase.GetHtmlFileListFromFolder(dt.Rows[0]["LOCAL_WEBSITE_PATH"].ToString()))
            {
                this.cboIndex.Items.Add(Path.GetFileName(htmlFile));
            }
            this.cboIndex.Text = dt.Rows[0]["ENTRY_PATH"].ToString();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // A title of only spaces counts as empty: "  " trims to "".
            if (this.tbTitle.Text.Trim() == "")
            {
                MessageBoxEx.Show(this, "标题不能为空", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The index text is passed untrimmed, unlike the other three fields.
            bll.UpdateDataById(this.id, this.tbTitle.Text.Trim(), this.tbKeyword.Text.Trim(), this.tbContributor.Text.Trim(), this.cboIndex.Text);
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
