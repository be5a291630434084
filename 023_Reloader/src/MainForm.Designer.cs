namespace Reloader
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.metroStatusBar = new DevComponents.DotNetBar.Metro.MetroStatusBar();
            this.labTip = new DevComponents.DotNetBar.LabelItem();
            this.uploadProgressBar = new DevComponents.DotNetBar.ProgressBarItem();
            this.labelItemHelp = new DevComponents.DotNetBar.LabelItem();
            this.layoutSpacerItem1 = new DevComponents.DotNetBar.Layout.LayoutSpacerItem();
            this.metroShell = new DevComponents.DotNetBar.Metro.MetroShell();
            this.metroTabPanel1 = new DevComponents.DotNetBar.Metro.MetroTabPanel();
            this.metroTabPanel4 = new DevComponents.DotNetBar.Metro.MetroTabPanel();
            this.metroTabPanel3 = new DevComponents.DotNetBar.Metro.MetroTabPanel();
            this.metroTabPanel2 = new DevComponents.DotNetBar.Metro.MetroTabPanel();
            this.metroTabItemScorm = new DevComponents.DotNetBar.Metro.MetroTabItem();
            this.btnLogin = new DevComponents.DotNetBar.ButtonItem();
            this.metroTabItemLo = new DevComponents.DotNetBar.Metro.MetroTabItem();
            this.metroTabItemWebSite = new DevComponents.DotNetBar.Metro.MetroTabItem();
            this.metroTabItemDoc = new DevComponents.DotNetBar.Metro.MetroTabItem();
            this.labLogin = new DevComponents.DotNetBar.LabelItem();
            this.node1 = new DevComponents.AdvTree.Node();
            this.circularProgressUser = new DevComponents.DotNetBar.Controls.CircularProgress();
            this.node2 = new DevComponents.AdvTree.Node();
            this.imageListView = new Manina.Windows.Forms.ImageListView();
            this.metroToolbar = new DevComponents.DotNetBar.Metro.MetroToolbar();
            this.cxbShow = new DevComponents.DotNetBar.CheckBoxItem();
            this.btnEdit = new DevComponents.DotNetBar.ButtonItem();
            this.btnDelete = new DevComponents.DotNetBar.ButtonItem();
            this.btnUpload = new DevComponents.DotNetBar.ButtonItem();
            this.labUploadCount = new DevComponents.DotNetBar.LabelItem();
            this.buttonItem1 = new DevComponents.DotNetBar.ButtonItem();
            this.lableNavName = new DevComponents.DotNetBar.LabelItem();
            this.advTree = new DevComponents.AdvTree.AdvTree();
            this.circularProgressGetData = new DevComponents.DotNetBar.Controls.CircularProgress();
            this.nodeConnector1 = new DevComponents.AdvTree.NodeConnector();
            this.elementStyle1 = new DevComponents.DotNetBar.ElementStyle();
            this.elementStyle4 = new DevComponents.DotNetBar.ElementStyle();
            this.elementStyle2 = new DevComponents.DotNetBar.ElementStyle();
            this.elementStyle3 = new DevComponents.DotNetBar.ElementStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.bar2 = new DevComponents.DotNetBar.Bar();
            this.documentControl1 = new Reloader.Controls.DocumentControl();
            this.styleManager1 = new DevComponents.DotNetBar.StyleManager(this.components);
            this.metroShell.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.advTree)).BeginInit();
            this.advTree.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bar2)).BeginInit();
            this.SuspendLayout();
            // 
            // metroStatusBar
            // 
            this.metroStatusBar.BackColor = System.Drawing.Color.White;
            // 
            // 
            // 
            this.metroStatusBar.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroStatusBar.ContainerControlProcessDialogKey = true;
            resources.ApplyResources(this.metroStatusBar, "metroStatusBar");
            this.metroStatusBar.DragDropSupport = true;
            this.metroStatusBar.ForeColor = System.Drawing.Color.Black;
            this.metroStatusBar.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.labTip,
            this.uploadProgressBar,
            this.labelItemHelp});
            this.metroStatusBar.Name = "metroStatusBar";
            // 
            // labTip
            // 
            this.labTip.Name = "labTip";
            this.labTip.Stretch = true;
            this.labTip.Visible = false;
            // 
            // uploadProgressBar
            // 
            this.uploadProgressBar.BackStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.uploadProgressBar.ChunkGradientAngle = 0F;
            this.uploadProgressBar.Maximum = 2147483647;
            this.uploadProgressBar.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
            this.uploadProgressBar.Name = "uploadProgressBar";
            this.uploadProgressBar.RecentlyUsed = false;
            this.uploadProgressBar.Visible = false;
            this.uploadProgressBar.Width = 400;
            // 
            // labelItemHelp
            // 
            this.labelItemHelp.Name = "labelItemHelp";
            // 
            // layoutSpacerItem1
            // 
            this.layoutSpacerItem1.Height = 32;
            this.layoutSpacerItem1.Name = "layoutSpacerItem1";
            this.layoutSpacerItem1.Width = 32;
            // 
            // metroShell
            // 
            this.metroShell.BackColor = System.Drawing.Color.White;
            // 
            // 
            // 
            this.metroShell.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroShell.CaptionVisible = true;
            this.metroShell.Controls.Add(this.metroTabPanel1);
            this.metroShell.Controls.Add(this.metroTabPanel4);
            this.metroShell.Controls.Add(this.metroTabPanel3);
            this.metroShell.Controls.Add(this.metroTabPanel2);
            resources.ApplyResources(this.metroShell, "metroShell");
            this.metroShell.ForeColor = System.Drawing.Color.Black;
            this.metroShell.HelpButtonText = null;
            this.metroShell.HelpButtonVisible = false;
            this.metroShell.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.metroTabItemScorm,
            this.btnLogin,
            this.metroTabItemLo,
            this.metroTabItemWebSite,
            this.metroTabItemDoc,
            this.labLogin});
            this.metroShell.KeyTipsFont = new System.Drawing.Font("Tahoma", 7F);
            this.metroShell.Name = "metroShell";
            this.metroShell.SettingsButtonVisible = false;
            this.metroShell.ShowIcon = false;
            this.metroShell.SystemText.MaximizeRibbonText = resources.GetString("metroShell.SystemText.MaximizeRibbonText");
            this.metroShell.SystemText.MinimizeRibbonText = resources.GetString("metroShell.SystemText.MinimizeRibbonText");
            this.metroShell.SystemText.QatAddItemText = resources.GetString("metroShell.SystemText.QatAddItemText");
            this.metroShell.SystemText.QatCustomizeMenuLabel = resources.GetString("metroShell.SystemText.QatCustomizeMenuLabel");
            this.metroShell.SystemText.QatCustomizeText = resources.GetString("metroShell.SystemText.QatCustomizeText");
            this.metroShell.SystemText.QatDialogAddButton = resources.GetString("metroShell.SystemText.QatDialogAddButton");
            this.metroShell.SystemText.QatDialogCancelButton = resources.GetString("metroShell.SystemText.QatDialogCancelButton");
            this.metroShell.SystemText.QatDialogCaption = resources.GetString("metroShell.SystemText.QatDialogCaption");
            this.metroShell.SystemText.QatDialogCategoriesLabel = resources.GetString("metroShell.SystemText.QatDialogCategoriesLabel");
            this.metroShell.SystemText.QatDialogOkButton = resources.GetString("metroShell.SystemText.QatDialogOkButton");
            this.metroShell.SystemText.QatDialogPlacementCheckbox = resources.GetString("metroShell.SystemText.QatDialogPlacementCheckbox");
            this.metroShell.SystemText.QatDialogRemoveButton = resources.GetString("metroShell.SystemText.QatDialogRemoveButton");
            this.metroShell.SystemText.QatPlaceAboveRibbonText = resources.GetString("metroShell.SystemText.QatPlaceAboveRibbonText");
            this.metroShell.SystemText.QatPlaceBelowRibbonText = resources.GetString("metroShell.SystemText.QatPlaceBelowRibbonText");
            this.metroShell.SystemText.QatRemoveItemText = resources.GetString("metroShell.SystemText.QatRemoveItemText");
            // 
            // metroTabPanel1
            // 
            this.metroTabPanel1.CanvasColor = System.Drawing.Color.LightGray;
            this.metroTabPanel1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            resources.ApplyResources(this.metroTabPanel1, "metroTabPanel1");
            this.metroTabPanel1.Name = "metroTabPanel1";
            this.metroTabPanel1.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroTabPanel1.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroTabPanel1.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // metroTabPanel4
            // 
            this.metroTabPanel4.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            resources.ApplyResources(this.metroTabPanel4, "metroTabPanel4");
            this.metroTabPanel4.Name = "metroTabPanel4";
            this.metroTabPanel4.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroTabPanel4.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroTabPanel4.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // metroTabPanel3
            // 
            this.metroTabPanel3.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            resources.ApplyResources(this.metroTabPanel3, "metroTabPanel3");
            this.metroTabPanel3.Name = "metroTabPanel3";
            this.metroTabPanel3.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroTabPanel3.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroTabPanel3.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // metroTabPanel2
            // 
            this.metroTabPanel2.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            resources.ApplyResources(this.metroTabPanel2, "metroTabPanel2");
            this.metroTabPanel2.Name = "metroTabPanel2";
            this.metroTabPanel2.Style.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroTabPanel2.StyleMouseDown.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroTabPanel2.StyleMouseOver.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // 
            // metroTabItemScorm
            // 
            this.metroTabItemScorm.Checked = true;
            this.metroTabItemScorm.Cursor = System.Windows.Forms.Cursors.Default;
            this.metroTabItemScorm.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.metroTabItemScorm.Name = "metroTabItemScorm";
            this.metroTabItemScorm.Panel = this.metroTabPanel1;
            resources.ApplyResources(this.metroTabItemScorm, "metroTabItemScorm");
            this.metroTabItemScorm.Click += new System.EventHandler(this.metroTabItemScorm_Click);
            // 
            // btnLogin
            // 
            this.btnLogin.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnLogin.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnLogin.Image = global::Reloader.Properties.Resources.user_male_32px;
            this.btnLogin.Name = "btnLogin";
            resources.ApplyResources(this.btnLogin, "btnLogin");
            this.btnLogin.Visible = false;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // metroTabItemLo
            // 
            this.metroTabItemLo.Cursor = System.Windows.Forms.Cursors.Default;
            this.metroTabItemLo.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.metroTabItemLo.Name = "metroTabItemLo";
            this.metroTabItemLo.Panel = this.metroTabPanel2;
            resources.ApplyResources(this.metroTabItemLo, "metroTabItemLo");
            this.metroTabItemLo.Click += new System.EventHandler(this.metroTabItemLo_Click);
            // 
            // metroTabItemWebSite
            // 
            this.metroTabItemWebSite.Cursor = System.Windows.Forms.Cursors.Default;
            this.metroTabItemWebSite.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.metroTabItemWebSite.Name = "metroTabItemWebSite";
            this.metroTabItemWebSite.Panel = this.metroTabPanel3;
            resources.ApplyResources(this.metroTabItemWebSite, "metroTabItemWebSite");
            this.metroTabItemWebSite.Click += new System.EventHandler(this.metroTabItemWebSite_Click);
            // 
            // metroTabItemDoc
            // 
            this.metroTabItemDoc.Cursor = System.Windows.Forms.Cursors.Default;
            this.metroTabItemDoc.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Far;
            this.metroTabItemDoc.Name = "metroTabItemDoc";
            this.metroTabItemDoc.Panel = this.metroTabPanel4;
            resources.ApplyResources(this.metroTabItemDoc, "metroTabItemDoc");
            this.metroTabItemDoc.Click += new System.EventHandler(this.metroTabItemDoc_Click);
            // 
            // labLogin
            // 
            this.labLogin.ForeColor = System.Drawing.Color.White;
            this.labLogin.Name = "labLogin";
            resources.ApplyResources(this.labLogin, "labLogin");
            this.labLogin.Visible = false;
            // 
            // node1
            // 
            this.node1.Name = "node1";
            // 
            // circularProgressUser
            // 
            this.circularProgressUser.BackColor = System.Drawing.Color.White;
            // 
            // 
            // 
            this.circularProgressUser.BackgroundStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(137)))), ((int)(((byte)(202)))));
            this.circularProgressUser.BackgroundStyle.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(137)))), ((int)(((byte)(202)))));
            this.circularProgressUser.BackgroundStyle.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(137)))), ((int)(((byte)(202)))));
            this.circularProgressUser.BackgroundStyle.BorderColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(137)))), ((int)(((byte)(202)))));
            this.circularProgressUser.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            resources.ApplyResources(this.circularProgressUser, "circularProgressUser");
            this.circularProgressUser.Name = "circularProgressUser";
            this.circularProgressUser.ProgressBarType = DevComponents.DotNetBar.eCircularProgressType.Dot;
            this.circularProgressUser.ProgressColor = System.Drawing.Color.Transparent;
            this.circularProgressUser.ProgressText = "正在";
            this.circularProgressUser.Style = DevComponents.DotNetBar.eDotNetBarStyle.OfficeXP;
            // 
            // node2
            // 
            resources.ApplyResources(this.node2, "node2");
            this.node2.Name = "node2";
            // 
            // imageListView
            // 
            this.imageListView.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.imageListView, "imageListView");
            this.imageListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.imageListView.CacheLimit = "0";
            this.imageListView.Colors = new Manina.Windows.Forms.ImageListViewColor(resources.GetString("imageListView.Colors"));
            this.imageListView.ColumnHeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.imageListView.ForeColor = System.Drawing.Color.Black;
            this.imageListView.GroupHeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.imageListView.Name = "imageListView";
            this.imageListView.PersistentCacheDirectory = "";
            this.imageListView.PersistentCacheSize = ((long)(0));
            this.imageListView.ScrollBars = false;
            this.imageListView.ThumbnailSize = new System.Drawing.Size(120, 120);
            this.imageListView.ItemClick += new Manina.Windows.Forms.ItemClickEventHandler(this.imageListView_ItemClick);
            this.imageListView.ItemDoubleClick += new Manina.Windows.Forms.ItemDoubleClickEventHandler(this.imageListView_ItemDoubleClick);
            this.imageListView.SelectionChanged += new System.EventHandler(this.imageListView_SelectionChanged);
            this.imageListView.Click += new System.EventHandler(this.imageListView_Click);
            this.imageListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.imageListView_DragDrop);
            this.imageListView.DragLeave += new System.EventHandler(this.imageListView_DragLeave);
            this.imageListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.imageListView_KeyDown);
            // 
            // metroToolbar
            // 
            this.metroToolbar.BackColor = System.Drawing.Color.White;
            // 
            // 
            // 
            this.metroToolbar.BackgroundStyle.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.metroToolbar.BackgroundStyle.BorderColor = System.Drawing.SystemColors.ActiveCaption;
            this.metroToolbar.BackgroundStyle.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.metroToolbar.BackgroundStyle.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.metroToolbar.BackgroundStyle.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.metroToolbar.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroToolbar.ContainerControlProcessDialogKey = true;
            resources.ApplyResources(this.metroToolbar, "metroToolbar");
            this.metroToolbar.DragDropSupport = true;
            this.metroToolbar.ExpandButtonVisible = false;
            this.metroToolbar.ForeColor = System.Drawing.Color.Black;
            this.metroToolbar.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.cxbShow,
            this.btnEdit,
            this.btnDelete,
            this.btnUpload,
            this.labUploadCount});
            this.metroToolbar.ItemSpacing = 14;
            this.metroToolbar.Name = "metroToolbar";
            // 
            // cxbShow
            // 
            this.cxbShow.Checked = true;
            this.cxbShow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cxbShow.Cursor = System.Windows.Forms.Cursors.Default;
            this.cxbShow.Name = "cxbShow";
            resources.ApplyResources(this.cxbShow, "cxbShow");
            this.cxbShow.Click += new System.EventHandler(this.cxbShow_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnEdit.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnEdit.Image = global::Reloader.Properties.Resources.edit_24px;
            this.btnEdit.Name = "btnEdit";
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnDelete.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnDelete.Image = global::Reloader.Properties.Resources.Delete;
            this.btnDelete.Name = "btnDelete";
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnUpload
            // 
            this.btnUpload.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.btnUpload.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnUpload.Image = global::Reloader.Properties.Resources.upload_24px;
            this.btnUpload.Name = "btnUpload";
            resources.ApplyResources(this.btnUpload, "btnUpload");
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // labUploadCount
            // 
            this.labUploadCount.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
            this.labUploadCount.Name = "labUploadCount";
            this.labUploadCount.Visible = false;
            // 
            // buttonItem1
            // 
            this.buttonItem1.Enabled = false;
            this.buttonItem1.Name = "buttonItem1";
            // 
            // lableNavName
            // 
            this.lableNavName.Name = "lableNavName";
            resources.ApplyResources(this.lableNavName, "lableNavName");
            // 
            // advTree
            // 
            this.advTree.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
            this.advTree.AllowDrop = true;
            this.advTree.AllowExternalDrop = false;
            this.advTree.BackColor = System.Drawing.Color.White;
            this.advTree.BackgroundStyle.Class = "TreeBorderKey";
            this.advTree.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.advTree.Controls.Add(this.circularProgressGetData);
            this.advTree.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.advTree, "advTree");
            this.advTree.DragDropEnabled = false;
            this.advTree.ExpandButtonSize = new System.Drawing.Size(10, 10);
            this.advTree.ForeColor = System.Drawing.Color.Black;
            this.advTree.Name = "advTree";
            this.advTree.NodesConnector = this.nodeConnector1;
            this.advTree.NodeSpacing = 4;
            this.advTree.NodeStyle = this.elementStyle1;
            this.advTree.NodeStyleMouseOver = this.elementStyle4;
            this.advTree.PathSeparator = ";";
            this.advTree.SelectionBoxStyle = DevComponents.AdvTree.eSelectionStyle.FullRowSelect;
            this.advTree.Styles.Add(this.elementStyle1);
            this.advTree.Styles.Add(this.elementStyle2);
            this.advTree.Styles.Add(this.elementStyle3);
            this.advTree.Styles.Add(this.elementStyle4);
            this.advTree.AfterNodeSelect += new DevComponents.AdvTree.AdvTreeNodeEventHandler(this.advTree_AfterNodeSelect);
            // 
            // circularProgressGetData
            // 
            this.circularProgressGetData.BackColor = System.Drawing.Color.White;
            // 
            // 
            // 
            this.circularProgressGetData.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            resources.ApplyResources(this.circularProgressGetData, "circularProgressGetData");
            this.circularProgressGetData.Name = "circularProgressGetData";
            this.circularProgressGetData.ProgressBarType = DevComponents.DotNetBar.eCircularProgressType.Donut;
            this.circularProgressGetData.ProgressColor = System.Drawing.Color.Teal;
            this.circularProgressGetData.ProgressTextVisible = true;
            this.circularProgressGetData.Style = DevComponents.DotNetBar.eDotNetBarStyle.OfficeXP;
            // 
            // nodeConnector1
            // 
            this.nodeConnector1.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(135)))), ((int)(((byte)(135)))), ((int)(((byte)(135)))));
            // 
            // elementStyle1
            // 
            this.elementStyle1.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.elementStyle1.Name = "elementStyle1";
            this.elementStyle1.TextColor = System.Drawing.Color.Black;
            // 
            // elementStyle4
            // 
            this.elementStyle4.BackColor = System.Drawing.Color.White;
            this.elementStyle4.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(228)))), ((int)(((byte)(240)))));
            this.elementStyle4.BackColorGradientAngle = 90;
            this.elementStyle4.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle4.BorderBottomWidth = 1;
            this.elementStyle4.BorderColor = System.Drawing.Color.DarkGray;
            this.elementStyle4.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle4.BorderLeftWidth = 1;
            this.elementStyle4.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle4.BorderRightWidth = 1;
            this.elementStyle4.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle4.BorderTopWidth = 1;
            this.elementStyle4.CornerDiameter = 4;
            this.elementStyle4.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.elementStyle4.Description = "Gray";
            this.elementStyle4.Name = "elementStyle4";
            this.elementStyle4.PaddingBottom = 1;
            this.elementStyle4.PaddingLeft = 1;
            this.elementStyle4.PaddingRight = 1;
            this.elementStyle4.PaddingTop = 1;
            this.elementStyle4.TextColor = System.Drawing.Color.Black;
            // 
            // elementStyle2
            // 
            this.elementStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(232)))));
            this.elementStyle2.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(149)))), ((int)(((byte)(149)))), ((int)(((byte)(170)))));
            this.elementStyle2.BackColorGradientAngle = 90;
            this.elementStyle2.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle2.BorderBottomWidth = 1;
            this.elementStyle2.BorderColor = System.Drawing.Color.DarkGray;
            this.elementStyle2.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle2.BorderLeftWidth = 1;
            this.elementStyle2.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle2.BorderRightWidth = 1;
            this.elementStyle2.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle2.BorderTopWidth = 1;
            this.elementStyle2.CornerDiameter = 4;
            this.elementStyle2.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.elementStyle2.Description = "Silver";
            this.elementStyle2.Name = "elementStyle2";
            this.elementStyle2.PaddingBottom = 1;
            this.elementStyle2.PaddingLeft = 1;
            this.elementStyle2.PaddingRight = 1;
            this.elementStyle2.PaddingTop = 1;
            this.elementStyle2.TextColor = System.Drawing.Color.Black;
            // 
            // elementStyle3
            // 
            this.elementStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(244)))), ((int)(((byte)(250)))));
            this.elementStyle3.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(155)))), ((int)(((byte)(153)))), ((int)(((byte)(183)))));
            this.elementStyle3.BackColorGradientAngle = 90;
            this.elementStyle3.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle3.BorderBottomWidth = 1;
            this.elementStyle3.BorderColor = System.Drawing.Color.DarkGray;
            this.elementStyle3.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle3.BorderLeftWidth = 1;
            this.elementStyle3.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle3.BorderRightWidth = 1;
            this.elementStyle3.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.elementStyle3.BorderTopWidth = 1;
            this.elementStyle3.CornerDiameter = 4;
            this.elementStyle3.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.elementStyle3.Description = "SilverMist";
            this.elementStyle3.Name = "elementStyle3";
            this.elementStyle3.PaddingBottom = 1;
            this.elementStyle3.PaddingLeft = 1;
            this.elementStyle3.PaddingRight = 1;
            this.elementStyle3.PaddingTop = 1;
            this.elementStyle3.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(87)))), ((int)(((byte)(86)))), ((int)(((byte)(113)))));
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.ForeColor = System.Drawing.Color.Black;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(204)))), ((int)(((byte)(204)))));
            this.splitContainer1.Panel1.Controls.Add(this.advTree);
            this.splitContainer1.Panel1.Controls.Add(this.bar2);
            this.splitContainer1.Panel1.ForeColor = System.Drawing.Color.Black;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer1.Panel2.Controls.Add(this.documentControl1);
            this.splitContainer1.Panel2.Controls.Add(this.imageListView);
            this.splitContainer1.Panel2.Controls.Add(this.metroToolbar);
            this.splitContainer1.Panel2.ForeColor = System.Drawing.Color.Black;
            // 
            // bar2
            // 
            this.bar2.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.bar2.BackColor = System.Drawing.Color.SteelBlue;
            this.bar2.BarType = DevComponents.DotNetBar.eBarType.DockWindow;
            resources.ApplyResources(this.bar2, "bar2");
            this.bar2.IsMaximized = false;
            this.bar2.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.lableNavName,
            this.buttonItem1});
            this.bar2.Name = "bar2";
            this.bar2.Stretch = true;
            this.bar2.Style = DevComponents.DotNetBar.eDotNetBarStyle.Metro;
            this.bar2.TabStop = false;
            // 
            // documentControl1
            // 
            this.documentControl1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.documentControl1, "documentControl1");
            this.documentControl1.ForeColor = System.Drawing.Color.Black;
            this.documentControl1.ImageListView = null;
            this.documentControl1.Name = "documentControl1";
            this.documentControl1.ParentForm = null;
            // 
            // styleManager1
            // 
            this.styleManager1.ManagerColorTint = System.Drawing.Color.Peru;
            this.styleManager1.ManagerStyle = DevComponents.DotNetBar.eStyle.Metro;
            this.styleManager1.MetroColorParameters = new DevComponents.DotNetBar.Metro.ColorTables.MetroColorGeneratorParameters(System.Drawing.Color.White, System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(137)))), ((int)(((byte)(202))))));
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.circularProgressUser);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.metroShell);
            this.Controls.Add(this.metroStatusBar);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.metroShell.ResumeLayout(false);
            this.metroShell.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.advTree)).EndInit();
            this.advTree.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bar2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevComponents.DotNetBar.Metro.MetroStatusBar metroStatusBar;
        private DevComponents.DotNetBar.Layout.LayoutSpacerItem layoutSpacerItem1;
        private DevComponents.DotNetBar.Metro.MetroShell metroShell;
        private DevComponents.DotNetBar.Metro.MetroTabPanel metroTabPanel1;
        private DevComponents.DotNetBar.Metro.MetroTabItem metroTabItemScorm;
        private DevComponents.DotNetBar.LabelItem labTip;
        private DevComponents.DotNetBar.ProgressBarItem uploadProgressBar;
        private DevComponents.DotNetBar.ButtonItem btnLogin;
        private DevComponents.DotNetBar.Metro.MetroTabPanel metroTabPanel2;
        private DevComponents.DotNetBar.Metro.MetroTabItem metroTabItemLo;
        private DevComponents.DotNetBar.Metro.MetroTabPanel metroTabPanel3;
        private DevComponents.DotNetBar.Metro.MetroTabItem metroTabItemWebSite;
        private DevComponents.DotNetBar.LabelItem labelItemHelp;
        private DevComponents.DotNetBar.Metro.MetroTabPanel metroTabPanel4;
        private DevComponents.DotNetBar.Metro.MetroTabItem metroTabItemDoc;
        private DevComponents.AdvTree.Node node1;
        private DevComponents.DotNetBar.Controls.CircularProgress circularProgressUser;
        private DevComponents.AdvTree.Node node2;
        private DevComponents.DotNetBar.LabelItem labLogin;
        private Manina.Windows.Forms.ImageListView imageListView;
        private DevComponents.DotNetBar.Metro.MetroToolbar metroToolbar;
        public DevComponents.AdvTree.AdvTree advTree;
        private DevComponents.DotNetBar.CheckBoxItem cxbShow;
        private DevComponents.DotNetBar.ButtonItem btnEdit;
        private DevComponents.DotNetBar.ButtonItem btnDelete;
        private DevComponents.DotNetBar.ButtonItem btnUpload;
        private DevComponents.DotNetBar.LabelItem labUploadCount;
        private DevComponents.DotNetBar.ButtonItem buttonItem1;
        private DevComponents.DotNetBar.LabelItem lableNavName;
        private DevComponents.DotNetBar.Controls.CircularProgress circularProgressGetData;
        private DevComponents.AdvTree.NodeConnector nodeConnector1;
        private DevComponents.DotNetBar.ElementStyle elementStyle1;
        private DevComponents.DotNetBar.ElementStyle elementStyle4;
        private DevComponents.DotNetBar.ElementStyle elementStyle2;
        private DevComponents.DotNetBar.ElementStyle elementStyle3;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevComponents.DotNetBar.Bar bar2;
        private Reloader.Controls.DocumentControl documentControl1;
        private DevComponents.DotNetBar.StyleManager styleManager1;
    }
}
