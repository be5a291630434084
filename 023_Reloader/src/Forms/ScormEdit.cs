/*
 * Edits the title, keyword and contributor of one SCORM course held in the local database and
 * identified by id. The Load handler reads the row for that id, and Save writes the trimmed values
 * back to the same id. Save needs a non-empty title and sets m_Result to OK.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro;

namespace Reloader
{
    /// <summary>
    /// 编辑SCORM课件：标题、关键字、贡献者，保存到本地库
    /// </summary>
    public partial class ScormEdit : MetroAppForm
    {
        /// <summary>
        /// 本地ID
        /// </summary>
        public int id;

        /// <summary>
        /// Stays Cancel unless Save completes.
        /// </summary>
        public DialogResult m_Result = DialogResult.Cancel;

        private readonly DAL.dLMS_SCORM_COURSE bll = new DAL.dLMS_SCORM_COURSE();

        public ScormEdit()
        {
            InitializeComponent();
        }

        private void ScormEdit_Load(object sender, EventArgs e)
        {
            // The id must be set before the form is shown; the lookup runs only here, on load.
            DataTable dt = bll.SelectByLocalId(this.id);
            if (dt.Rows.Count == 0)
            {
                // With no matching row the fields stay empty, and a later save still targets this
                // id.
                return;
            }
            this.tbTitle.Text = dt.Rows[0]["TITLE"].ToString();
            this.tbKeyword.Text = dt.Rows[0]["KEYWORD"].ToString();
            this.tbContributor.Text = dt.Rows[0]["CONTRIBUTOR"].ToString();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (this.tbTitle.Text.Trim() == "")
            {
                MessageBoxEx.Show(this, "标题不能为空", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The keyword and contributor may be saved as empty strings; only the title is
            // checked.
            bll.CourseInfo_UpdateDataById(this.id, this.tbTitle.Text.Trim(), this.tbKeyword.Text.Trim(), this.tbContributor.Text.Trim());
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
