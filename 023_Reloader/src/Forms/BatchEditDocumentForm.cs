/*
 * The constructor fills the two combo boxes from EditDocumentHelper, and IdList must be set before
 * Save is pressed. Save collects only the fields the user filled in or chose into a field-to-value
 * map and passes it, with IdList, to UpdateDocument in one call. IsSaveData then tells the caller
 * whether that update ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro;
using Reloader.EditDocument;
using Reloader.IFunction;

namespace Reloader
{
    /// <summary>
    /// 批量编辑文档：填写或选择了的关键字、贡献者、资源类型、素材类型写入所有选中的文档
    /// </summary>
    public partial class BatchEditDocumentForm : MetroAppForm, IEditDocument
    {
        private readonly DAL.dLMS_RESOURCE_DOC _docDal = new DAL.dLMS_RESOURCE_DOC();

        public BatchEditDocumentForm()
        {
            InitializeComponent();
            // Items are shown by Name and keyed by Id, so each item type must expose both;
            // SelectedValue is later cast to string.
            this.cboResourceType.DisplayMember = this.cboMatter.DisplayMember = "Name";
            this.cboResourceType.ValueMember = this.cboMatter.ValueMember = "Id";
            this.cboResourceType.DataSource = EditDocumentHelper.GetResourceTypes().ToList();
            this.cboMatter.DataSource = EditDocumentHelper.GetMatter().ToList();
        }

        public bool IsSaveData { get; private set; }

        public List<string> IdList { get; set; }

        public new MainForm ParentForm { get; set; }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // A field left blank is not added, so its stored value stays as it is in every chosen
            // document.
            Dictionary<string, string> dictUpdateValue = new Dictionary<string, string>();
            if (this.tbKeyword.Text.Trim() != "")
            {
                dictUpdateValue["KEYWORD"] = this.tbKeyword.Text.Trim();
            }
            if (this.tbContributor.Text.Trim() != "")
            {
                dictUpdateValue["CONTRIBUTOR"] = this.tbContributor.Text.Trim();
            }
            // 第一项是“请选择”
            if (this.cboResourceType.SelectedIndex > 0)
            {
                dictUpdateValue["LMS_RESOURCE_TYPE_ID"] = (string)this.cboResourceType.SelectedValue;
            }
            if (this.cboMatter.SelectedIndex > 0)
            {
                dictUpdateValue["LMS_RESOURCE_MATERIAL_TYPE_ID"] = (string)this.cboMatter.SelectedValue;
            }
            // With nothing chosen, the dialog stays open with a warning rather than calling the
            // update with an empty map.
            if (!dictUpdateValue.Any())
            {
                MessageBoxEx.Show(this, "请填写或选择要修改的内容", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _docDal.UpdateDocument(IdList, dictUpdateValue);
            // Set only after UpdateDocument returns. Cancel, closing the window, or an exception
            // in the update all leave it false.
            IsSaveData = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
