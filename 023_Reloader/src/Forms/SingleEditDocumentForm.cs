/*
 * Edits document metadata. The document list is passed to the constructor, and the ids to update
 * come from IdList. The form shows the document whose ID matches the first entry in IdList. Save
 * sends the entered values together with the whole IdList to the data layer. Both combo boxes are
 * bound to lists from EditDocumentHelper in the constructor, before Load selects the document's
 * current values. IsSaveData tells the caller whether anything was written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro;
using Reloader.EditDocument;
using Reloader.IFunction;
using Reloader.Model;

namespace Reloader
{
    /// <summary>
    /// 单个文档编辑：标题、关键字、描述、贡献者、资源类型、素材类型
    /// </summary>
    public partial class SingleEditDocumentForm : MetroAppForm, IEditDocument
    {
        /// <summary>
        /// This list is only searched for the document to display; saving goes through the data
        /// layer by id.
        /// </summary>
        private readonly List<LMS_RESOURCE_DOC> _docItems;

        private readonly DAL.dLMS_RESOURCE_DOC _docDal = new DAL.dLMS_RESOURCE_DOC();

        public SingleEditDocumentForm(List<LMS_RESOURCE_DOC> docItems)
        {
            InitializeComponent();
            _docItems = docItems;
            // Each item shows its Name and yields its Id as SelectedValue, and that value is what
            // the Load handler sets and Save reads.
            this.cboResourceType.DisplayMember = this.cboMatter.DisplayMember = "Name";
            this.cboResourceType.ValueMember = this.cboMatter.ValueMember = "Id";
            this.cboResourceType.DataSource = EditDocumentHelper.GetResourceTypes().ToList();
            this.cboMatter.DataSource = EditDocumentHelper.GetMatter().ToList();
        }

        /// <summary>
        /// True only after Save has called UpdateDocument; cancel or closing the window leaves it
        /// false.
        /// </summary>
        public bool IsSaveData { get; private set; }

        public List<string> IdList { get; set; }

        public new MainForm ParentForm { get; set; }

        /// <summary>
        /// Returns null when IdList is null or empty, or when no document's ID, converted to a
        /// string, equals the first entry. Ids are compared as text, so an entry such as "7"
        /// matches ID 7.
        /// </summary>
        private LMS_RESOURCE_DOC GetDocument()
        {
            if (IdList == null || !IdList.Any())
            {
                return null;
            }
            return _docItems.FirstOrDefault(m => m.ID.ToString() == IdList[0]);
        }

        private void SingleEditDocumentForm_Load(object sender, EventArgs e)
        {
            LMS_RESOURCE_DOC doc = GetDocument();
            if (doc == null)
            {
                return;
            }
            this.tbTitle.Text = doc.TITLE;
            this.tbKeyword.Text = doc.KEYWORD;
            this.tbDescription.Text = doc.DESCRIPTION;
            this.tbContributor.Text = doc.CONTRIBUTOR;
            // A null type id becomes an empty string before it is assigned to SelectedValue.
            this.cboResourceType.SelectedValue = doc.LMS_RESOURCE_TYPE_ID ?? string.Empty;
            this.cboMatter.SelectedValue = doc.LMS_RESOURCE_MATERIAL_TYPE_ID ?? string.Empty;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Without a matching document, Save does nothing and IsSaveData stays false.
            if (GetDocument() == null)
            {
                return;
            }
            if (this.tbTitle.Text.Trim() == "")
            {
                MessageBoxEx.Show(this, "标题不能为空", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Both SelectedValue results are cast to string, so the Id members of the bound items
            // must be strings. The keys are the column names to update.
            Dictionary<string, string> dictUpdateValue = new Dictionary<string, string>
            {
                { "TITLE", this.tbTitle.Text.Trim() },
                { "KEYWORD", this.tbKeyword.Text.Trim() },
                { "DESCRIPTION", this.tbDescription.Text.Trim() },
                { "CONTRIBUTOR", this.tbContributor.Text.Trim() },
                { "LMS_RESOURCE_TYPE_ID", (string)this.cboResourceType.SelectedValue },
                { "LMS_RESOURCE_MATERIAL_TYPE_ID", (string)this.cboMatter.SelectedValue }
            };
            // The whole IdList is passed on, not only the first id whose values were shown, so
            // each listed id gets the same values.
            _docDal.UpdateDocument(IdList, dictUpdateValue);
            IsSaveData = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // This form sets no AcceptButton, so pressing Enter does not save; the caller learns
            // of a cancel only through IsSaveData being false.
            this.Close();
        }
    }
}
