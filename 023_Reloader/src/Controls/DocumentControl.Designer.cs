namespace Reloader.Controls
{
    partial class DocumentControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tbSearch = new DevComponents.DotNetBar.Controls.TextBoxX();
            this.cboFitter = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.comboItem1 = new DevComponents.Editors.ComboItem();
            this.comboItem2 = new DevComponents.Editors.ComboItem();
            this.comboItem3 = new DevComponents.Editors.ComboItem();
            this.dgvDocument = new DevComponents.DotNetBar.Controls.DataGridViewX();
            this.clCheck = new DevComponents.DotNetBar.Controls.DataGridViewCheckBoxXColumn();
            this.clTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clExtension = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clKeyword = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clResourceType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clMatter = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clUploadStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clUploadTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clEdit = new DataGridViewDisableButtonColumn();
            this.clRemove = new DataGridViewDisableButtonColumn();
            this.clId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chbSelectAll = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
            this.btnUpload = new DevComponents.DotNetBar.ButtonX();
            this.btnRemove = new DevComponents.DotNetBar.ButtonX();
            this.btnEdit = new DevComponents.DotNetBar.ButtonX();
            this.lblHint = new DevComponents.DotNetBar.LabelX();
            this.dataGridViewDisableButtonColumn1 = new DataGridViewDisableButtonColumn();
            this.dataGridViewDisableButtonColumn2 = new DataGridViewDisableButtonColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblFitter = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDocument)).BeginInit();
            this.panel2.SuspendLayout();
            this.panelEx1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbSearch
            // 
            this.tbSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSearch.BackColor = System.Drawing.Color.White;
            this.tbSearch.Border.Class = "TextBoxBorder";
            this.tbSearch.Border.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.tbSearch.DisabledBackColor = System.Drawing.Color.White;
            this.tbSearch.ForeColor = System.Drawing.Color.Black;
            this.tbSearch.Location = new System.Drawing.Point(657, 7);
            this.tbSearch.Name = "tbSearch";
            this.tbSearch.PreventEnterBeep = true;
            this.tbSearch.Size = new System.Drawing.Size(165, 21);
            this.tbSearch.TabIndex = 4;
            this.tbSearch.WatermarkText = "搜索资源名称、关键字";
            // 
            // cboFitter
            // 
            this.cboFitter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboFitter.DisplayMember = "Text";
            this.cboFitter.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cboFitter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFitter.ForeColor = System.Drawing.Color.Black;
            this.cboFitter.FormattingEnabled = true;
            this.cboFitter.ItemHeight = 15;
            this.cboFitter.Items.AddRange(new object[] {
            this.comboItem1,
            this.comboItem2,
            this.comboItem3});
            this.cboFitter.Location = new System.Drawing.Point(520, 7);
            this.cboFitter.Name = "cboFitter";
            this.cboFitter.Size = new System.Drawing.Size(121, 21);
            this.cboFitter.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.cboFitter.TabIndex = 3;
            this.cboFitter.SelectedIndexChanged += new System.EventHandler(this.cboFitter_SelectedIndexChanged);
            // 
            // comboItem1
            // 
            this.comboItem1.Text = "只显示未上传";
            // 
            // comboItem2
            // 
            this.comboItem2.Text = "只显示必填项未完成";
            // 
            // comboItem3
            // 
            this.comboItem3.Text = "显示全部";
            // 
            // dgvDocument
            // 
            this.dgvDocument.AllowDrop = true;
            this.dgvDocument.AllowUserToAddRows = false;
            this.dgvDocument.AllowUserToDeleteRows = false;
            this.dgvDocument.BackgroundColor = System.Drawing.Color.White;
            this.dgvDocument.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvDocument.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvDocument.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDocument.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clCheck,
            this.clTitle,
            this.clExtension,
            this.clSize,
            this.clKeyword,
            this.clResourceType,
            this.clMatter,
            this.clUploadStatus,
            this.clUploadTime,
            this.clEdit,
            this.clRemove,
            this.clId});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvDocument.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvDocument.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDocument.EnableHeadersVisualStyles = false;
            this.dgvDocument.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.dgvDocument.Location = new System.Drawing.Point(0, 0);
            this.dgvDocument.Name = "dgvDocument";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvDocument.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgvDocument.RowHeadersVisible = false;
            this.dgvDocument.RowTemplate.Height = 23;
            this.dgvDocument.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvDocument.ShowCellErrors = false;
            this.dgvDocument.ShowEditingIcon = false;
            this.dgvDocument.ShowRowErrors = false;
            this.dgvDocument.Size = new System.Drawing.Size(832, 231);
            this.dgvDocument.TabIndex = 3;
            this.dgvDocument.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewX1OnCellContentClick);
            this.dgvDocument.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgvDocument_RowsAdded);
            this.dgvDocument.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvDocument_RowsRemoved);
            this.dgvDocument.DragDrop += new System.Windows.Forms.DragEventHandler(this.dgvDocument_DragDrop);
            this.dgvDocument.DragEnter += new System.Windows.Forms.DragEventHandler(this.dgvDocument_DragEnter);
            // 
            // clCheck
            // 
            this.clCheck.Checked = true;
            this.clCheck.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.clCheck.CheckValue = null;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.clCheck.DefaultCellStyle = dataGridViewCellStyle4;
            this.clCheck.HeaderText = "";
            this.clCheck.Name = "clCheck";
            this.clCheck.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.clCheck.Width = 30;
            // 
            // clTitle
            // 
            this.clTitle.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.clTitle.DefaultCellStyle = dataGridViewCellStyle5;
            this.clTitle.HeaderText = "资源标题";
            this.clTitle.MinimumWidth = 100;
            this.clTitle.Name = "clTitle";
            this.clTitle.ReadOnly = true;
            this.clTitle.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // clExtension
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.clExtension.DefaultCellStyle = dataGridViewCellStyle6;
            this.clExtension.HeaderText = "格式";
            this.clExtension.Name = "clExtension";
            this.clExtension.ReadOnly = true;
            this.clExtension.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.clExtension.Width = 40;
            // 
            // clSize
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.clSize.DefaultCellStyle = dataGridViewCellStyle7;
            this.clSize.HeaderText = "大小";
            this.clSize.Name = "clSize";
            this.clSize.ReadOnly = true;
            this.clSize.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.clSize.Width = 80;
            // 
            // clKeyword
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.clKeyword.DefaultCellStyle = dataGridViewCellStyle8;
            this.clKeyword.HeaderText = "关键字";
            this.clKeyword.Name = "clKeyword";
            this.clKeyword.ReadOnly = true;
            this.clKeyword.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.clKeyword.Width = 80;
            // 
            // clResourceType
            // 
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.clResourceType.DefaultCellStyle = dataGridViewCellStyle9;
            this.clResourceType.HeaderText = "资源类型";
            this.clResourceType.Name = "clResourceType";
            this.clResourceType.ReadOnly = true;
            this.clResourceType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.clResourceType.Width = 80;
            // 
            // clMatter
            // 
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.clMatter.DefaultCellStyle = dataGridViewCellStyle10;
            this.clMatter.HeaderText = "素材种类";
            this.clMatter.Name = "clMatter";
            this.clMatter.ReadOnly = true;
            this.clMatter.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.clMatter.Width = 80;
            // 
            // clUploadStatus
            // 
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.clUploadStatus.DefaultCellStyle = dataGridViewCellStyle11;
            this.clUploadStatus.HeaderText = "资源状态";
            this.clUploadStatus.Name = "clUploadStatus";
            this.clUploadStatus.ReadOnly = true;
            this.clUploadStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.clUploadStatus.Width = 80;
            // 
            // clUploadTime
            // 
            this.clUploadTime.HeaderText = "上传时间";
            this.clUploadTime.Name = "clUploadTime";
            this.clUploadTime.ReadOnly = true;
            this.clUploadTime.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.clUploadTime.Width = 110;
            // 
            // clEdit
            // 
            this.clEdit.HeaderText = "操作";
            this.clEdit.Name = "clEdit";
            this.clEdit.ReadOnly = true;
            this.clEdit.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.clEdit.Width = 40;
            // 
            // clRemove
            // 
            this.clRemove.HeaderText = "操作";
            this.clRemove.Name = "clRemove";
            this.clRemove.ReadOnly = true;
            this.clRemove.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.clRemove.Width = 40;
            // 
            // clId
            // 
            this.clId.HeaderText = "Id";
            this.clId.Name = "clId";
            this.clId.Visible = false;
            // 
            // chbSelectAll
            // 
            this.chbSelectAll.Location = new System.Drawing.Point(8, 1);
            this.chbSelectAll.Name = "chbSelectAll";
            this.chbSelectAll.Size = new System.Drawing.Size(13, 13);
            this.chbSelectAll.TabIndex = 4;
            this.chbSelectAll.UseVisualStyleBackColor = true;
            this.chbSelectAll.CheckedChanged += new System.EventHandler(this.chbSelectAll_CheckedChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.chbSelectAll);
            this.panel2.Controls.Add(this.dgvDocument);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 83);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(832, 231);
            this.panel2.TabIndex = 5;
            // 
            // panelEx1
            // 
            this.panelEx1.CanvasColor = System.Drawing.SystemColors.Control;
            this.panelEx1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.panelEx1.Controls.Add(this.btnUpload);
            this.panelEx1.Controls.Add(this.btnRemove);
            this.panelEx1.Controls.Add(this.btnEdit);
            this.panelEx1.Controls.Add(this.tbSearch);
            this.panelEx1.Controls.Add(this.cboFitter);
            this.panelEx1.DisabledBackColor = System.Drawing.Color.Empty;
            this.panelEx1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelEx1.Location = new System.Drawing.Point(0, 0);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new System.Drawing.Size(832, 33);
            this.panelEx1.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx1.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.panelEx1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx1.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.panelEx1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.panelEx1.Style.GradientAngle = 90;
            this.panelEx1.TabIndex = 5;
            // 
            // btnUpload
            // 
            this.btnUpload.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnUpload.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btnUpload.Image = global::Reloader.Properties.Resources.upload_24px;
            this.btnUpload.Location = new System.Drawing.Point(199, 4);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(75, 23);
            this.btnUpload.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnUpload.TabIndex = 5;
            this.btnUpload.Text = "上传";
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnRemove.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btnRemove.Image = global::Reloader.Properties.Resources.Delete;
            this.btnRemove.Location = new System.Drawing.Point(102, 4);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(75, 23);
            this.btnRemove.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnRemove.TabIndex = 5;
            this.btnRemove.Text = "移除";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnEdit.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.btnEdit.Image = global::Reloader.Properties.Resources.edit_24px;
            this.btnEdit.Location = new System.Drawing.Point(8, 4);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(75, 23);
            this.btnEdit.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnEdit.TabIndex = 5;
            this.btnEdit.Text = "编辑";
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // lblHint
            // 
            this.lblHint.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.lblHint.BackgroundStyle.TextColor = System.Drawing.Color.Red;
            this.lblHint.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblHint.ForeColor = System.Drawing.Color.Red;
            this.lblHint.Location = new System.Drawing.Point(0, 33);
            this.lblHint.Name = "lblHint";
            this.lblHint.SingleLineColor = System.Drawing.Color.Red;
            this.lblHint.Size = new System.Drawing.Size(832, 26);
            this.lblHint.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.lblHint.SymbolColor = System.Drawing.Color.Red;
            this.lblHint.TabIndex = 9;
            this.lblHint.Text = "提示：资源上传成功后，再对资源进行修改或删除时将不再影响已上传成功的资源。\r\n";
            // 
            // dataGridViewDisableButtonColumn1
            // 
            this.dataGridViewDisableButtonColumn1.HeaderText = "操作";
            this.dataGridViewDisableButtonColumn1.Name = "dataGridViewDisableButtonColumn1";
            this.dataGridViewDisableButtonColumn1.ReadOnly = true;
            this.dataGridViewDisableButtonColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewDisableButtonColumn1.Width = 40;
            // 
            // dataGridViewDisableButtonColumn2
            // 
            this.dataGridViewDisableButtonColumn2.HeaderText = "操作";
            this.dataGridViewDisableButtonColumn2.Name = "dataGridViewDisableButtonColumn2";
            this.dataGridViewDisableButtonColumn2.ReadOnly = true;
            this.dataGridViewDisableButtonColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewDisableButtonColumn2.Width = 40;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblFitter);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 59);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(832, 24);
            this.panel1.TabIndex = 13;
            // 
            // lblFitter
            // 
            this.lblFitter.AutoSize = true;
            this.lblFitter.Location = new System.Drawing.Point(148, 3);
            this.lblFitter.Name = "lblFitter";
            this.lblFitter.Size = new System.Drawing.Size(41, 12);
            this.lblFitter.TabIndex = 1;
            this.lblFitter.Text = "label2";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(137, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "允许上传的文件类型为：";
            // 
            // DocumentControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.panelEx1);
            this.Name = "DocumentControl";
            this.Size = new System.Drawing.Size(832, 314);
            this.Load += new System.EventHandler(this.DocumentControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvDocument)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panelEx1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private DevComponents.DotNetBar.Controls.TextBoxX tbSearch;
        private DevComponents.DotNetBar.Controls.ComboBoxEx cboFitter;
        private DevComponents.Editors.ComboItem comboItem1;
        private DevComponents.Editors.ComboItem comboItem2;
        private DevComponents.Editors.ComboItem comboItem3;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgvDocument;
        private System.Windows.Forms.CheckBox chbSelectAll;
        private DataGridViewDisableButtonColumn dataGridViewDisableButtonColumn1;
        private DataGridViewDisableButtonColumn dataGridViewDisableButtonColumn2;
        private System.Windows.Forms.Panel panel2;
        private DevComponents.DotNetBar.LabelX lblHint;
        private DevComponents.DotNetBar.PanelEx panelEx1;
        private DevComponents.DotNetBar.ButtonX btnUpload;
        private DevComponents.DotNetBar.ButtonX btnRemove;
        private DevComponents.DotNetBar.ButtonX btnEdit;
        private DevComponents.DotNetBar.Controls.DataGridViewCheckBoxXColumn clCheck;
        private System.Windows.Forms.DataGridViewTextBoxColumn clTitle;
        private System.Windows.Forms.DataGridViewTextBoxColumn clExtension;
        private System.Windows.Forms.DataGridViewTextBoxColumn clSize;
        private System.Windows.Forms.DataGridViewTextBoxColumn clKeyword;
        private System.Windows.Forms.DataGridViewTextBoxColumn clResourceType;
        private System.Windows.Forms.DataGridViewTextBoxColumn clMatter;
        private System.Windows.Forms.DataGridViewTextBoxColumn clUploadStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn clUploadTime;
        private DataGridViewDisableButtonColumn clEdit;
        private DataGridViewDisableButtonColumn clRemove;
        private System.Windows.Forms.DataGridViewTextBoxColumn clId;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblFitter;
        private System.Windows.Forms.Label label1;
    }
}
