/*
 * Main window of a desktop uploader that lists local learning resources under a course tree and
 * sends them to a server. There are four tabs, tracked as the text "0" to "3": SCORM packages,
 * knowledge points, course websites and documents. Files dropped or pasted onto the list are
 * imported through ImportSource, and selected items are uploaded by a fresh UploadServerBase
 * subclass. Tree and list data come from BindSourceServer, and login comes from LoginServer. All
 * of these report back from worker threads, so every callback goes through Invoke before it
 * touches a control. The shared state is currentTab, the selected node with its currentCourseId
 * and lmsIdType, and idList of selected SourceIds. The constructor must set the database and user
 * settings before Load runs, and Load keeps the UI disabled until a login succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DevComponents;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro;
using DevComponents.DotNetBar.Controls;
using Reloader.Common;
using Reloader.Model;
using DevComponents.AdvTree;
using Manina.Windows.Forms;
using Reloader.Service;
using System.Data.OleDb;

namespace Reloader
{
    public partial class MainForm : MetroAppForm
    {
        /// <summary>
        /// Builds the form and prepares process-wide settings in CONSTANT before any data access
        /// happens. When ConfigRead.IsRunByMessenger(parm) is false, the first row of the local
        /// user table seeds the stored credentials, server address and cookie.
        /// </summary>
        public MainForm(object parm)
        {
            // Must run first, because the lines at the end of this constructor attach handlers and
            // a renderer to imageListView, which only exists after this call.
            InitializeComponent();
            // The same "isDrareren" key selects the mode: "1" is course mode, "2" is cloud resource
            // mode, and any other value leaves both flags false.
            CONSTANT.isDrareren = ConfigRead.ReadConfig(Application.StartupPath, "isDrareren") == "1" ? true : false;
            CONSTANT.isCloudResource = ConfigRead.ReadConfig(Application.StartupPath, "isDrareren") == "2" ? true : false;

            // The local file-server address is read from the same startup-folder configuration as
            // the mode key.
            CONSTANT.LocalFsAddress = ConfigRead.ReadConfig(Application.StartupPath, "localFsAddress");
            // Per-user data folder under the roaming application-data directory, kept with a
            // trailing separator. It holds the database copy and is handed to the log setup.
            string AppDataPath = string.Format("{0}\\ElleTia\\Reloader\\", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            CONSTANT.userAppDataDirectory = AppDataPath;
            CONSTANT.userAppDirectory = Application.StartupPath;

            // The working database always lives in the per-user folder, not in the install folder,
            // so each Windows user gets a separate copy.
            string mdbfile = Path.Combine(AppDataPath, "CourseData.mdb");
            string configfile = Path.Combine(AppDataPath, Application.ProductName+".exe.config");
            // On first run the template database shipped beside the executable is copied into the
            // per-user folder. CreateDirectory does nothing when the folder already exists, and
            // File.Copy throws if the template is missing from the startup folder.
            if (!File.Exists(mdbfile))
            {
                string mdbAppFile = Application.StartupPath + "\\CourseData.mdb";
                Directory.CreateDirectory(AppDataPath);
                File.Copy(mdbAppFile, mdbfile);
            }
            // Logging is configured only after the data folder exists, because the copy step above
            // may be the one that creates it.
            LogHelper.Configure(AppDataPath,"");

            // Jet 4.0 OLE DB connection string pointing at the per-user copy. It has to be set
            // before the first DAL object below is created and used.
            CONSTANT.connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdbfile;

            DAL.dUser bllUser = new DAL.dUser();
            if (!ConfigRead.IsRunByMessenger(parm))
            {
                // Only the first row is read. An empty table leaves the CONSTANT user fields at
                // whatever values they already had, so auto-login is not switched on.
                DataTable dtUser = bllUser.User_SelectAll();
                if (dtUser.Rows.Count > 0)
                {
                    CONSTANT.UserName = dtUser.Rows[0]["UserName"].ToString();
                    CONSTANT.UserPassWord = dtUser.Rows[0]["UserPassWord"].ToString();
                    // Any stored value other than "0", including an empty string, enables
                    // auto-login. For example "1" gives true and "0" gives false.
                    CONSTANT.isAutoLogin = dtUser.Rows[0]["IsAutoLogin"].ToString() == "0" ? false : true;
                    CONSTANT.ServerUrl = dtUser.Rows[0]["ServerUrl"].ToString();
                    CONSTANT.currentUser.M_Cookie = dtUser.Rows[0]["UserCookie"].ToString();
                }
            }

            adaptor = new CustomAdaptor();
            uriAdaptor = new Manina.Windows.Forms.ImageListViewItemAdaptors.URIAdaptor();
            Assembly.GetAssembly(typeof(Manina.Windows.Forms.ImageListView));
            // Quick search by typed character is attached here in code, next to the
            // designer-attached KeyDown handler.
            imageListView.KeyPress += new KeyPressEventHandler(imageListView_KeyPress);
            // Replaces the default thumbnail layout with the library's tiles renderer.
            this.imageListView.SetRenderer(new Manina.Windows.Forms.ImageListViewRenderers.TilesRenderer(178));
        }

        #region 属性变量

        /// <summary>
        /// Active tab as text, "0" to "3". Import, upload, edit and bind code all switch on this
        /// string, so SetCurrentTab must run before any binding.
        /// </summary>
        private string currentTab = string.Empty;
        /// <summary>
        /// Tag of the selected tree node. It is passed to list binding, upload-count refresh and
        /// SCORM duplicate checks.
        /// </summary>
        private string currentCourseId;
        private string currentCourseName;
        /// <summary>
        /// DataKey of the selected tree node as text. The value "0" marks a specialty node and any
        /// other value a course node, which changes the query used in advTree_AfterNodeSelect.
        /// </summary>
        private string lmsIdType;
        /// <summary>
        /// SourceIds of the currently selected list items. The selection handlers rebuild it, and
        /// edit, delete and upload read it. Edit uses only its first entry.
        /// </summary>
        private List<int> idList = new List<int>();

        private CustomAdaptor adaptor;
        private Manina.Windows.Forms.ImageListView.ImageListViewItemAdaptor uriAdaptor;

        /// <summary>
        /// Each service client runs its work on a background thread and reports through callbacks.
        /// FormClosing and FormClosed ask these clients whether that work is still running.
        /// </summary>
        private LoginServer loginClient = new LoginServer();
        private BindSourceServer bindSourceClient = new BindSourceServer();
        private ImportSource ImportSourceClient = new ImportSource();
        private Reloader.Service.UploadServer uploadeClient = new Service.UploadServer();
        /// <summary>
        /// The node last chosen in advTree. The tab handlers and updateCount do nothing
        /// node-related while it is still null.
        /// </summary>
        private Node currentSelectNd;
        private int flag;
        /// <summary>
        /// The upload currently or last in progress. Each upload method replaces it with a new
        /// instance, and FormClosing checks it with IsUploading.
        /// </summary>
        private Reloader.Service.UploadServerBase uploadBase;

        #endregion

        #region 页面初始化

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Gives the document panel the shared list view and this form, so the document tab
            // works against the same controls.
            this.documentControl1.ImageListView = this.imageListView;
            this.documentControl1.ParentForm = this;
            // Sets currentTab to "0" before anything can bind data, so the first binding targets
            // the SCORM tab.
            this.SetCurrentTab(0);

            // Chained assignment switches off every action button, every tab, the tree and the
            // document panel. Only a successful login, through clickLogin or the auto-login
            // progress callback, turns them back on.
            this.btnUpload.Enabled = this.btnEdit.Enabled = this.cxbShow.Enabled = this.btnDelete.Enabled = this.metroTabItemDoc.Enabled = this.metroTabItemScorm.Enabled = this.metroTabItemWebSite.Enabled = this.metroTabItemLo.Enabled = this.advTree.Enabled = this.documentControl1.Enabled = false;
            this.Text = CONSTANT.isDrareren ? "课程资源上传" : "能力点资源上传";
            this.lableNavName.Text = CONSTANT.isDrareren ? "我的课程" : "能力点";

            // Cloud mode is applied after the isDrareren choice, so in cloud mode its title and
            // tree caption replace the ones set just above.
            this.Text = CONSTANT.isCloudResource ? "云资源共享平台课程上传" : this.Text;
            this.lableNavName.Text = CONSTANT.isCloudResource ? "我的销售分类" : this.lableNavName.Text;

            // In cloud mode only the document tab stays visible. The SCORM, knowledge-point and
            // website branches below are therefore reachable only when not in cloud mode.
            metroTabItemWebSite.Visible = metroTabItemLo.Visible = metroTabItemScorm.Visible = !CONSTANT.isCloudResource;

            // With a stored auto-login flag the login starts immediately in the background.
            // Otherwise the user must press the login button, which opens the Login dialog through
            // clickLogin.
            if (CONSTANT.isAutoLogin)
            {
                this.autoLogin();
            }
            else
            {
                this.btnLogin.Visible = true;
                this.btnLogin.Text = "登录";
            }
        }
        #endregion

        #region 登录
        private void btnLogin_Click(object sender, EventArgs e)
        {
            // The cast yields null if the click did not come from a ButtonItem, and clickLogin
            // does not use the argument.
            ButtonItem item = sender as ButtonItem;
            clickLogin(item);
        }
        #endregion

        #region ScormTab
        /// <summary>
        /// Switches to tab "0", empties the list and sets the drop hint. It then reloads the list
        /// for the current node and refreshes the tree. SetCurrentTab must come first because every
        /// binding call reads currentTab.
        /// </summary>
        private void metroTabItemScorm_Click(object sender, EventArgs e)
        {
            this.SetCurrentTab(0);
            this.imageListView.Items.Clear();

            this.labelItemHelp.Text = "请将SCORM标准课件包里的imsmanifest.xml文件拖或拷贝进上面列表框上传";
            this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
            this.metroStatusBar.Refresh();
            this.btnEdit.Visible = true;
            this.metroToolbar.RecalcLayout();
            // The list is reloaded only after a node has been chosen once; before that,
            // currentCourseId and lmsIdType are unset.
            if (this.currentSelectNd != null)
            {
                if (!CONSTANT.isCloudResource)
                {
                    this.bindListView(currentCourseId, lmsIdType);
                }
                else
                {
                    this.bindListView_sourceShare();
                }
            }

            // The tree is refreshed on every tab switch because node texts carry per-tab counts.
            // With nodes present, bindAdvTree only rewrites texts, while the share version
            // rebuilds the tree.
            if (!CONSTANT.isCloudResource)
            {
                this.bindAdvTree();
            }
            else
            {
                this.bindAdvTree_sourceShare();
            }
        }
        #endregion

        #region 知识点tab
        /// <summary>
        /// Same sequence as the SCORM tab, for tab "1", knowledge points.
        /// </summary>
        private void metroTabItemLo_Click(object sender, EventArgs e)
        {
            this.SetCurrentTab(1);
            this.imageListView.Items.Clear();

            this.labelItemHelp.Text = "请将知识点文件夹拖或拷贝进上面列表框上传";
            this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
            this.metroStatusBar.Refresh();
            this.btnEdit.Visible = true;
            this.metroToolbar.RecalcLayout();
            if (this.currentSelectNd != null)
            {
                if (!CONSTANT.isCloudResource)
                {
                    this.bindListView(currentCourseId, lmsIdType);
                }
                else
                {
                    this.bindListView_sourceShare();
                }
            }
            if (!CONSTANT.isCloudResource)
            {
                this.bindAdvTree();
            }
            else
            {
                this.bindAdvTree_sourceShare();
            }
        }
        #endregion

        #region 课程网站tab
        /// <summary>
        /// Same sequence as the SCORM tab, for tab "2", course websites.
        /// </summary>
        private void metroTabItemWebSite_Click(object sender, EventArgs e)
        {
            this.SetCurrentTab(2);
            this.imageListView.Items.Clear();

            this.labelItemHelp.Text = "请将课程网站文件夹拖或拷贝进上面列表框上传";
            this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
            this.metroStatusBar.Refresh();
            this.btnEdit.Visible = true;
            this.metroToolbar.RecalcLayout();
            if (this.currentSelectNd != null)
            {
                if (!CONSTANT.isCloudResource)
                {
                    this.bindListView(currentCourseId, lmsIdType);
                }
                else
                {
                    this.bindListView_sourceShare();
                }
            }
            if (!CONSTANT.isCloudResource)
            {
                this.bindAdvTree();
            }
            else
            {
                this.bindAdvTree_sourceShare();
            }
        }
        #endregion

        #region SetCurrentTab
        /// <summary>
        /// Records the tab as text and decides which surface is shown. Tabs 0 to 2 share the
        /// thumbnail list and its toolbar, and tab 3 shows only the document panel. Any other
        /// number changes currentTab but leaves the visibility as it was.
        /// </summary>
        private void SetCurrentTab(int tab)
        {
            this.currentTab = tab.ToString();

            switch (tab)
            {
                case 0:
                case 1:
                case 2:
                    {
                        this.imageListView.Visible = true;
                        this.metroToolbar.Visible = true;
                        this.documentControl1.Visible = false;
                        break;
                    }
                case 3:
                    {
                        this.imageListView.Visible = false;
                        this.metroToolbar.Visible = false;
                        this.documentControl1.Visible = true;
                        break;
                    }

            }
        }

        #endregion

        #region 文档tab
        /// <summary>
        /// Tab "3" hands the content to documentControl1. The edit button is hidden here because
        /// the edit and double-click handlers have no case for "3".
        /// </summary>
        private void metroTabItemDoc_Click(object sender, EventArgs e)
        {
            this.SetCurrentTab(3);
            // Called before the list is cleared and the hint is set, so the document panel shows
            // its file-type hint as soon as the tab opens.
            this.documentControl1.SetFitterFileHint();
            this.imageListView.Items.Clear();

            this.labelItemHelp.Text = "请将文档拖或拷贝进上面列表框上传";
            this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
            this.metroStatusBar.Refresh();
            this.btnEdit.Visible = false;
            this.metroToolbar.RecalcLayout();
            if (this.currentSelectNd != null)
            {
                if (!CONSTANT.isCloudResource)
                {
                    this.bindListView(currentCourseId, lmsIdType);
                }
                else
                {
                    this.bindListView_sourceShare();
                }
            }
            if (!CONSTANT.isCloudResource)
            {
                this.bindAdvTree();
            }
            else
            {
                this.bindAdvTree_sourceShare();
            }
        }
        #endregion

        #region 树型选中
        /// <summary>
        /// Runs whenever a tree node is selected, including the automatic selection after a tree
        /// bind. It records the node, works out the course id and name, decides whether dropping is
        /// allowed, and binds the list.
        /// </summary>
        private void advTree_AfterNodeSelect(object sender, AdvTreeNodeEventArgs e)
        {
            if (this.advTree.SelectedNode != null)
            {
                currentSelectNd = advTree.SelectedNode;
                // Drop and drag default to on here. The branches below turn them off for nodes
                // that cannot take resources.
                this.imageListView.Enabled = true;
                this.imageListView.AllowDrag = true;
                this.imageListView.AllowDrop = true;
                DAL.dLMS_SPECIALTY_COURSE bllSpecialtyCourse = new DAL.dLMS_SPECIALTY_COURSE();
                if (!CONSTANT.isCloudResource)
                {
                    // DataKey "0" means a specialty node. Its courses are looked up by specialty
                    // id and dropping is blocked there. Any other key is treated as a course node
                    // that accepts drops.
                    lmsIdType = this.advTree.SelectedNode.DataKey.ToString();
                    DataTable dt;

                    if (lmsIdType == "0")
                    {
                        dt = bllSpecialtyCourse.MyCourse_SelectBySpecialtyId(this.advTree.SelectedNode.Tag.ToString(), CONSTANT.currentUser.M_ID);
                        CONSTANT.currentSelectCourseID = currentCourseId = this.advTree.SelectedNode.Tag.ToString();
                        if (dt.Rows.Count > 0)
                        {
                            // The name is taken from the first returned row only. When no row
                            // comes back, the course name from the previous selection is kept.
                            CONSTANT.currentCourseName = currentCourseName = dt.Rows[0]["specialtyName"].ToString();
                        }
                        this.imageListView.AllowDrag = false;
                        this.imageListView.AllowDrop = false;
                    }
                    else
                    {
                        dt = bllSpecialtyCourse.MyCourse_SelectByCourseID(this.advTree.SelectedNode.Tag.ToString(), CONSTANT.currentUser.M_ID);
                        CONSTANT.currentSelectCourseID = currentCourseId = this.advTree.SelectedNode.Tag.ToString();
                        if (dt.Rows.Count > 0)
                        {
                            CONSTANT.currentCourseName = currentCourseName = dt.Rows[0]["courseName"].ToString();
                        }
                        this.imageListView.AllowDrag = true;
                        this.imageListView.AllowDrop = true;
                    }
                    // Specialty ids in CONSTANT are only overwritten when a row exists. An empty
                    // result leaves the values from the previous node.
                    if (dt.Rows.Count > 0)
                    {
                        CONSTANT.SpecialtyType = dt.Rows[0]["speParentId"].ToString();
                        CONSTANT.Specialty = dt.Rows[0]["specialtyId"].ToString();
                    }
                    // The node's Tag, not the cached currentCourseId, is passed to the list bind.
                    // In this branch both hold the same value.
                    this.bindListView(this.advTree.SelectedNode.Tag.ToString(), lmsIdType);
                }
                else
                {
                    // In cloud mode a node with children is a category and cannot take drops. Only
                    // a leaf becomes the current course, using its Tag as id and its Name as the
                    // course name.
                    if (advTree.SelectedNode.HasChildNodes)
                    {
                        this.imageListView.AllowDrag = false;
                        this.imageListView.AllowDrop = false;
                    }
                    else
                    {
                        CONSTANT.currentSelectCourseID = currentCourseId = this.advTree.SelectedNode.Tag.ToString();
                        CONSTANT.currentCourseName = currentCourseName = this.advTree.SelectedNode.Name.ToString();
                        this.imageListView.AllowDrag = true;
                        this.imageListView.AllowDrop = true;
                    }
                    // Binds both categories and leaves: getNodeCourseId expands a category into
                    // all of its leaf ids, so a category shows the resources of every leaf below
                    // it.
                    bindListView_sourceShare();
                }
            }
        }
        #endregion

        #region 图标操作

        #region 导入
        /// <summary>
        /// Turns a set of dropped or pasted paths into an import for the active tab. Tab "0" only
        /// looks for imsmanifest.xml files, tabs "1" and "2" pass every path through, and tab "3"
        /// filters out the program's own image folder.
        /// </summary>
        private void ImportData(IEnumerable<string> fileNames)
        {
            switch (this.currentTab)
            {
                case "0":
                    {
                        CommonLib.LibBase libBase = new CommonLib.LibBase();
                        List<string> imsmanifestList = new List<string>();
                        // Collects the imsmanifest.xml paths found among the given names through
                        // LibBase. When none are found, the only feedback is the error box below
                        // and nothing is imported.
                        imsmanifestList = libBase.getFileFormPathListByFileName("imsmanifest.xml", fileNames, 1);
                        if (imsmanifestList.Count > 0)
                        {
                            importScorm(imsmanifestList);
                        }
                        else
                        {
                            MessageBoxEx.Show(this, "添加scorm课件失败", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    }
                case "1":
                    {
                        // Every path is handed over as given; which entries are valid knowledge
                        // points is decided inside ImportSource.importSco.
                        List<string> scoPathList = new List<string>();
                        foreach (string path in fileNames)
                        {
                            scoPathList.Add(path);
                        }
                        if (scoPathList.Count > 0)
                        {
                            importSco(scoPathList);
                        }
                        break;
                    }
                case "2":
                    {
                        List<string> webPathList = new List<string>();
                        foreach (string path in fileNames)
                        {
                            webPathList.Add(path);
                        }
                        if (webPathList.Count > 0)
                        {
                            importWeb(webPathList);
                        }
                        break;
                    }
                case "3":
                    {
                        List<string> docPathList = new List<string>();
                        foreach (string path in fileNames)
                        {
                            // The list shows its placeholder pictures from the startup folder's
                            // image directory, since userAppDirectory is the startup path. Files
                            // whose directory exactly equals that path, compared case-sensitively,
                            // are dropped, so those pictures are never imported as documents.
                            if (Path.GetDirectoryName(path) != Application.StartupPath + "\\image")
                            {
                                docPathList.Add(path);
                            }
                        }
                        if (docPathList.Count > 0)
                        {
                            importDoc(docPathList);
                        }
                        break;
                    }

            }
        }
        #endregion

        #region 拖动效果
        /// <summary>
        /// Drag-drop and Ctrl+V both end in ImportData with a file-drop string array, so both
        /// follow the same tab rules.
        /// </summary>
        private void imageListView_DragDrop(object sender, DragEventArgs e)
        {
            CommonLib.LibBase libBase = new CommonLib.LibBase();
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            ImportData(files);
        }
        private void imageListView_DragLeave(object sender, EventArgs e)
        {
        }
        #endregion

        #region 图标选择
        /// <summary>
        /// A click on an item allows uploading and rebuilds idList from the whole current
        /// selection, not just the clicked item.
        /// </summary>
        private void imageListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.btnUpload.Enabled = true;
            idList.Clear();

            foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.SelectedItems)
            {
                this.idList.Add(item.SourceId);
            }
        }
        #endregion

        #region imageListView_DoubleClick
        /// <summary>
        /// Opens the editor for the first selected id on tabs 0 to 2. After the dialog returns OK,
        /// the list is reloaded so the edited title or metadata shows. Tab "3" has no case and does
        /// nothing.
        /// </summary>
        private void imageListView_ItemDoubleClick(object sender, ItemClickEventArgs e)
        {
            switch (this.currentTab)
            {
                case "0":
                    {
                        ScormEdit scormEdit = new ScormEdit();
                        scormEdit.id = this.idList[0];
                        scormEdit.ShowDialog(this);
                        if (scormEdit.m_Result == DialogResult.OK)
                        {
                            if (!CONSTANT.isCloudResource)
                            {
                                this.bindListView(currentCourseId, lmsIdType);
                            }
                            else
                            {
                                this.bindListView_sourceShare();
                            }
                        }
                        break;
                    }
                case "1":
                    {
                        ScoEdit scoEdit = new ScoEdit();
                        scoEdit.id = this.idList[0];
                        scoEdit.ShowDialog(this);
                        if (scoEdit.m_Result == DialogResult.OK)
                        {
                            if (!CONSTANT.isCloudResource)
                            {
                                this.bindListView(currentCourseId, lmsIdType);
                            }
                            else
                            {
                                this.bindListView_sourceShare();
                            }
                        }
                        break;
                    }
                case "2":
                    {
                        WebSiteEdit webSiteEdit = new WebSiteEdit();
                        webSiteEdit.id = this.idList[0];
                        webSiteEdit.ShowDialog(this);
                        if (webSiteEdit.m_Result == DialogResult.OK)
                        {
                            if (!CONSTANT.isCloudResource)
                            {
                                this.bindListView(currentCourseId, lmsIdType);
                            }
                            else
                            {
                                this.bindListView_sourceShare();
                            }
                        }
                        break;
                    }

            }
        }
        #endregion

        #region 单击图标框
        /// <summary>
        /// A click on the list clears the id list and disables upload, edit and delete.
        /// SelectionChanged turns them back on when items end up selected.
        /// </summary>
        private void imageListView_Click(object sender, EventArgs e)
        {
            this.idList.Clear();
            this.btnUpload.Enabled = this.btnEdit.Enabled = this.btnDelete.Enabled = false;
        }
        #endregion

        #region 图标选择改变
        /// <summary>
        /// Rebuilds idList from the selection. One or more items enable upload, delete and the
        /// checkbox, and edit is enabled only for exactly one. Edit is never disabled here; that
        /// happens in imageListView_Click and the list binds.
        /// </summary>
        private void imageListView_SelectionChanged(object sender, EventArgs e)
        {
            this.idList.Clear();

            foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.SelectedItems)
            {
                this.idList.Add(item.SourceId);
            }
            if (idList.Count > 0)
            {
                this.btnUpload.Enabled = this.btnDelete.Enabled = this.cxbShow.Enabled = true;
                if (idList.Count == 1)
                {
                    this.btnEdit.Enabled = true;
                }
            }
        }
        #endregion

        #region 快速搜索
        /// <summary>
        /// Single-character quick search: the typed character is passed to FindString. On a match
        /// the selection is replaced by that one item and scrolled into view; -1 means no match and
        /// leaves the selection alone.
        /// </summary>
        private void imageListView_KeyPress(object sender, KeyPressEventArgs e)
        {
            string text = e.KeyChar.ToString();
            int index = imageListView.FindString(text);
            if (index != -1)
            {
                imageListView.ClearSelection();
                imageListView.Items[index].Selected = true;
                imageListView.EnsureVisible(index);
            }
        }
        #endregion

        #region ctrl+c ctrl+v 粘贴
        /// <summary>
        /// Ctrl+A selects every item. Ctrl+V imports file paths from the clipboard, but only when
        /// the selected tree node has no children, which matches the rule that categories take no
        /// drops.
        /// </summary>
        private void imageListView_KeyDown(object sender, KeyEventArgs e)
        {
            CommonLib.LibBase libBase = new CommonLib.LibBase();
            this.imageListView.Focus();
            if (e.Control && e.KeyCode == Keys.A)
            {
                foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.Items)
                {
                    item.Selected = true;
                }
            }
            else if (e.Control && e.KeyCode == Keys.V && !advTree.SelectedNode.HasChildNodes)
            {
                IDataObject cbdata = Clipboard.GetDataObject();
                cbdata.GetFormats();
                // Only a file-drop format is accepted, so pasted text or images are ignored.
                if (cbdata.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] pathlist = (string[])cbdata.GetData(DataFormats.FileDrop);
                    ImportData(pathlist);
                }
            }
        }
        #endregion

        #region 显示可选择checkbox
        /// <summary>
        /// Reloads the list so the new checkbox state is read as the showAll flag during binding.
        /// </summary>
        private void cxbShow_Click(object sender, EventArgs e)
        {
            if (!CONSTANT.isCloudResource)
            {
                this.bindListView(currentCourseId, lmsIdType);
            }
            else
            {
                this.bindListView_sourceShare();
            }
        }
        #endregion

        #region 上传
        /// <summary>
        /// Starts the upload that matches the active tab. Both mode branches dispatch the same way,
        /// and tab "3" starts nothing from this button.
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            if (CONSTANT.isDrareren)
            {
                switch (this.currentTab)
                {
                    case "0":
                        {
                            this.UploadScorm();
                            break;
                        }
                    case "1":
                        {
                            this.UploadSco();
                            break;
                        }
                    case "2":
                        {
                            this.UploadWeb();
                            break;
                        }
                    case "3":
                        {
                            break;
                        }
                }
            }
            else
            {
                switch (this.currentTab)
                {
                    case "0":
                        {
                            this.UploadScorm();
                            break;
                        }
                    case "1":
                        {
                            this.UploadSco();
                            break;
                        }
                    case "2":
                        {
                            this.UploadWeb();
                            break;
                        }
                    case "3":
                        {
                            break;
                        }

                }
            }
        }
        #endregion

        #region 删除
        /// <summary>
        /// Removes the selected resources from the local database after confirmation. The prompt
        /// states that neither the local files nor files already on the platform are deleted. For
        /// each id it clears the upload temp entry, the resource rows and the source-file record.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (this.idList.Count > 0)
            {
                DAL.dLMS_RESOURCE_WEBSITE bllWeb = new DAL.dLMS_RESOURCE_WEBSITE();
                DAL.dLMS_SCORM_COURSE bllCourseInfo = new DAL.dLMS_SCORM_COURSE();
                DAL.dLMS_SCORM_KNOWLEAGE bllLo = new DAL.dLMS_SCORM_KNOWLEAGE();
                DAL.dLMS_SCORM_CHAPTER bllChapter = new DAL.dLMS_SCORM_CHAPTER();
                DAL.dLMS_RESOURCE_DOC bllDoc = new DAL.dLMS_RESOURCE_DOC();
                DAL.dSourceFile bllSource = new DAL.dSourceFile();
                SourceFile mSource = new SourceFile();
                if (MessageBoxEx.Show(this, "是否确定移除资源（注：资源的本地文件或者已经上传到平台的文件不会被删除）", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    switch (this.currentTab)
                    {
                        case "0":
                            {
                                foreach (int id in this.idList)
                                {
                                    // SCORM packages keep their upload key in
                                    // LOCAL_THUMB_PICTURE_PATH, filled with a new GUID in
                                    // importScorm. Knowledge points and websites use the default
                                    // LOCAL_ID column.
                                    DeleteTempFile(bllCourseInfo, id, "LOCAL_THUMB_PICTURE_PATH");
                                    // Deleting a package also removes its knowledge points and its
                                    // course-organization rows, so no child rows remain for the
                                    // removed id.
                                    bllCourseInfo.Delete(id); bllLo.DeleteByScormId(id);
                                    bllChapter.CourseOrgnize_deleteByCourseID(id);
                                    mSource.SourceId = id;
                                    bllSource.Delete(mSource, (int)SourceType.Scorm);
                                }
                                // In cloud mode the tree is rebuilt after a SCORM delete. Cases
                                // "1" and "2" refresh only outside cloud mode, because those tabs
                                // are hidden in cloud mode.
                                if (!CONSTANT.isCloudResource)
                                {
                                    this.bindListView(currentCourseId, lmsIdType);
                                }
                                else
                                {
                                    this.bindAdvTree_sourceShare();
                                }
                                break;
                            }
                        case "1":
                            {
                                foreach (int id in this.idList)
                                {
                                    DeleteTempFile(bllLo, id);
                                    bllLo.Delete(id);
                                    mSource.SourceId = id;
                                    bllSource.Delete(mSource, (int)SourceType.Sco);
                                }
                                if (!CONSTANT.isCloudResource)
                                {
                                    this.bindListView(currentCourseId, lmsIdType);
                                }
                                break;
                            }
                        case "2":
                            {
                                foreach (int id in this.idList)
                                {
                                    DeleteTempFile(bllWeb, id);
                                    bllWeb.Delete(id);
                                    mSource.SourceId = id;
                                    bllSource.Delete(mSource, (int)SourceType.WebSite);
                                }
                                if (!CONSTANT.isCloudResource)
                                {
                                    this.bindListView(currentCourseId, lmsIdType);
                                }
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// 删除资源的临时文件
        /// </summary>
        /// <param name="dal">资源的数据访问层</param>
        /// <param name="id">资源ID</param>
        private void DeleteTempFile(DAL.ISelectById dal, int id, string keyColumn = "LOCAL_ID")
        {
            // The resource row is looked up by local id. With no row nothing happens; otherwise
            // the value from keyColumn is passed to UploadFileEx.DeleteResource.
            DataTable dt = dal.SelectByLocalId(id);
            if (dt.Rows.Count == 0) return;
            // The upload key column: a SCORM package uploads under LOCAL_THUMB_PICTURE_PATH.
            UploadFileEx.DeleteResource(dt.Rows[0][keyColumn].ToString());
        }
        #endregion

        #region 编辑
        /// <summary>
        /// Same editor dispatch as the double-click handler, but guarded so nothing opens when no
        /// item is selected.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (this.idList.Count > 0)
            {
                switch (this.currentTab)
                {
                    case "0":
                        {
                            ScormEdit scormEdit = new ScormEdit();
                            scormEdit.id = this.idList[0];
                            scormEdit.ShowDialog(this);
                            if (scormEdit.m_Result == DialogResult.OK)
                            {
                                if (!CONSTANT.isCloudResource)
                                {
                                    this.bindListView(currentCourseId, lmsIdType);
                                }
                                else
                                {
                                    this.bindListView_sourceShare();
                                }
                            }
                            break;
                        }
                    case "1":
                        {
                            ScoEdit scoEdit = new ScoEdit();
                            scoEdit.id = this.idList[0];
                            scoEdit.ShowDialog(this);
                            if (scoEdit.m_Result == DialogResult.OK)
                            {
                                if (!CONSTANT.isCloudResource)
                                {
                                    this.bindListView(currentCourseId, lmsIdType);
                                }
                                else
                                {
                                    this.bindListView_sourceShare();
                                }
                            }
                            break;
                        }
                    case "2":
                        {
                            WebSiteEdit webSiteEdit = new WebSiteEdit();
                            webSiteEdit.id = this.idList[0];
                            webSiteEdit.ShowDialog(this);
                            if (webSiteEdit.m_Result == DialogResult.OK)
                            {
                                if (!CONSTANT.isCloudResource)
                                {
                                    this.bindListView(currentCourseId, lmsIdType);
                                }
                                else
                                {
                                    this.bindListView_sourceShare();
                                }
                            }
                            break;
                        }

                }
            }
        }
        #endregion

        #endregion

        #region 绑定数据部分

        #region BindAdvTree
        /// <summary>
        /// Loads the tree for the active tab in the background. With nodes already present, only
        /// their texts are rewritten in place, which keeps expansion and selection. With an empty
        /// tree, the nodes are added and the first is selected, which fires AfterNodeSelect and
        /// binds the list.
        /// </summary>
        public void bindAdvTree()
        {
            Action<List<Node>> success = (ndList) =>
            {
                this.advTree.Invoke(new Action(() =>
                {
                    // A null list from the service leaves the tree as it is.
                    if (ndList != null)
                    {
                        if (this.advTree.Nodes.Count > 0)
                        {
                            updateAdvTreeNodeText(this.advTree.Nodes, ndList, null);
                        }
                        else
                        {
                            foreach (Node nd in ndList)
                            {
                                this.advTree.Nodes.Add(nd);
                            }
                            if (this.advTree.Nodes.Count > 0)
                            {
                                this.advTree.SelectedNode = this.advTree.Nodes[0];
                            }
                        }
                    }
                }));
            };
            // Errors arrive on the worker thread and are marshalled to the UI thread before the
            // message box is shown.
            Action<string> error = (msg) =>
            {
                this.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            };
            this.bindSourceClient.advTreeBind(this.currentTab, success, error);
        }
        /// <summary>
        /// Cloud-mode tree load that always clears and rebuilds. It then reselects the remembered
        /// node if there is one, and otherwise the first node; either selection fires
        /// AfterNodeSelect.
        /// </summary>
        private void bindAdvTree_sourceShare()
        {
            Action<List<Node>> success = (ndList) =>
            {
                this.advTree.Invoke(new Action(() =>
                {
                    if (ndList != null)
                    {
                        if (this.advTree.Nodes.Count > 0)
                        {
                            this.advTree.Nodes.Clear();
                        }
                        foreach (Node nd in ndList)
                        {
                            this.advTree.Nodes.Add(nd);
                        }
                        if (this.advTree.Nodes.Count > 0)
                        {
                            if (currentSelectNd != null)
                            {
                                this.advTree.SelectedNode = currentSelectNd;
                            }
                            else
                            {
                                this.advTree.SelectedNode = this.advTree.Nodes[0];
                            }
                        }
                    }
                }));
            };
            Action<string> error = (msg) =>
            {
                this.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            };
            this.bindSourceClient.advTreeBind_sourceShare(this.currentTab, success, error);
        }
        #endregion

        #region bindListView
        /// <summary>
        /// Binds the active tab's content for one tree node. Tab "3" is handed to the document
        /// panel. Other tabs clear the list and stream items in through a callback, one call per
        /// item on a worker thread.
        /// </summary>
        private void bindListView(string lmsId, string lmsIdType)
        {
            if (this.currentTab == "3")
            {
                this.documentControl1.BindData(lmsId, lmsIdType);
            }
            else
            {
                this.idList.Clear();
                this.imageListView.Items.Clear();
                // Chained assignment switches everything off, then the next line turns the
                // checkbox back on. Only the checkbox stays usable while the list is empty.
                this.btnUpload.Enabled = this.btnDelete.Enabled = this.btnEdit.Enabled = this.cxbShow.Enabled = false;
                this.cxbShow.Enabled = true;
                // The checkbox state is read here on the UI thread and passed by value, so a later
                // click does not change a bind already running.
                bool showAll = this.cxbShow.Checked;

                Action<LISTVIEW_ITEM> groupItemCallback = (item) =>
                {
                    this.imageListView.Invoke(new Action(() =>
                    {
                        // A null item marks the end of the stream. The tree counts and upload
                        // totals are refreshed then, once all items are in.
                        if (item != null)
                        {
                            this.imageListView.Items.Add(item.imgPath, item.sourcetype, item.sourcepath, item.id, item.text, item.keyword, item.contributor, item.sourcefilesize, item.indexurl);
                        }
                        else
                        {
                            this.updateCount();
                        }
                    }));
                };
                Action<string> groupFinishErrorCallback = (msg) =>
                {
                    this.Invoke(new Action(() =>
                    {
                        MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                };
                this.bindSourceClient.listViewBind(lmsId, lmsIdType, currentTab, showAll, groupItemCallback, groupFinishErrorCallback);
            }
        }

        /// <summary>
        /// 云资源-绑定资源列表
        /// </summary>
        private void bindListView_sourceShare()
        {
            // Cloud version of the list bind. It passes every leaf id under the selected node, and
            // documents are always requested with type "1". The end-of-stream null item is
            // ignored, so no count refresh follows.
            if (this.currentTab == "3")
            {
                this.documentControl1.BindData(this.getNodeCourseId(), "1");
            }
            else
            {
                this.idList.Clear();
                this.imageListView.Items.Clear();
                this.btnUpload.Enabled = this.btnDelete.Enabled = this.btnEdit.Enabled = this.cxbShow.Enabled = false;
                this.cxbShow.Enabled = true;
                bool showAll = this.cxbShow.Checked;

                Action<LISTVIEW_ITEM> groupItemCallback = (item) =>
                {
                    this.imageListView.Invoke(new Action(() =>
                    {
                        if (item != null)
                        {
                            this.imageListView.Items.Add(item.imgPath, item.sourcetype, item.sourcepath, item.id, item.text, item.keyword, item.contributor, item.sourcefilesize, item.indexurl);
                        }
                    }));
                };
                Action<string> groupFinishErrorCallback = (msg) =>
                {
                    this.Invoke(new Action(() =>
                    {
                        MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }));
                };
                this.bindSourceClient.listViewBind_sourceShare(this.getNodeCourseId(), currentTab, showAll, groupItemCallback, groupFinishErrorCallback);

            }
        }

        /// <summary>
        /// 获取选中节点带资源的子节点ID
        /// </summary>
        /// <returns></returns>
        private List<string> getNodeCourseId()
        {
            // Returns the course ids to show for the selected node: its own Tag for a leaf, or the
            // Tags of all leaves below it for a category. With nothing selected the list is empty.
            List<string> lmsIds = new List<string>();

            if (this.advTree.SelectedNode != null)
            {
                if (this.advTree.SelectedNode.HasChildNodes)
                {
                    getChildNodeCourseId(this.advTree.SelectedNode.Nodes, lmsIds);
                }
                else
                {
                    lmsIds.Add(this.advTree.SelectedNode.Tag.ToString());
                }
            }

            return lmsIds;
        }

        /// <summary>
        /// 递归查询节点下资源的课程ID
        /// </summary>
        /// <param name="nds">节点集合</param>
        /// <param name="lmsIds">课程ID数组</param>
        private void getChildNodeCourseId(NodeCollection nds, List<string> lmsIds)
        {
            // Depth-first walk in tree order. For example, a category with sub-categories X
            // (leaves a, b) and Y (leaf c) yields a, b, c. Only leaves contribute ids.
            foreach (Node subNode in nds)
            {
                if (subNode.HasChildNodes)
                {
                    getChildNodeCourseId(subNode.Nodes, lmsIds);
                }
                else
                {
                    lmsIds.Add(subNode.Tag.ToString());
                }
            }
        }


        #endregion
        #endregion

        #region 公共部分
        #region 登录
        /// <summary>
        /// Shows the Login dialog. On OK it enables the tabs, tree and document panel, shows the
        /// user name and reloads the tree for the new user. Cancel leaves the UI locked as it was.
        /// </summary>
        private void clickLogin(ButtonItem item)
        {
            Login login = new Login();
            login.ShowDialog(this);
            if (login.m_Result == DialogResult.OK)
            {
                this.metroTabItemDoc.Enabled = this.metroTabItemScorm.Enabled = this.metroTabItemWebSite.Enabled = this.metroTabItemLo.Enabled = this.advTree.Enabled = this.documentControl1.Enabled = true;
                this.btnLogin.Text = CONSTANT.currentUser.M_Name;
                this.metroShell.Refresh();

                // The tree is emptied first so bindAdvTree takes its add-and-select path rather
                // than only renaming the previous user's nodes.
                if (this.advTree.Nodes.Count > 0)
                {
                    this.advTree.Nodes.Clear();
                }

                if (!CONSTANT.isCloudResource)
                {
                    this.bindAdvTree();
                }
                else
                {
                    this.bindAdvTree_sourceShare();
                }



                // An empty tab value is handled like "0". After Load has run, currentTab is
                // already "0".
                if (this.currentTab == "" || this.currentTab == "0")
                {
                    this.labelItemHelp.Text = "请将SCORM标准课件包里的imsmanifest.xml文件拖或拷贝进上面列表框上传";
                    this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
                    this.metroStatusBar.Refresh();
                }
                else if (this.currentTab == "1")
                {
                    this.labelItemHelp.Text = "请将知识点首页文件拖或拷贝进上面列表框上传";
                    this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
                    this.metroStatusBar.Refresh();
                }
                else if (this.currentTab == "2")
                {
                    this.labelItemHelp.Text = "请将课程网站首页文件拖或拷贝进上面列表框上传";
                    this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
                    this.metroStatusBar.Refresh();
                }
                else if (this.currentTab == "3")
                {
                    this.labelItemHelp.Text = "请将文档拖或拷贝进上面列表框上传";
                    this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
                    this.metroStatusBar.Refresh();
                }
            }
        }
        #endregion

        #region 自动登录
        /// <summary>
        /// Starts a background login with three callbacks: success, staged progress and failure.
        /// The spinner and label stay up until success or failure arrives.
        /// </summary>
        private void autoLogin()
        {
            Action<bool> AutoLoginCallback = (loginSuccess) =>
            {
                this.metroShell.Invoke(new Action(() =>
                {
                    // Success only updates the login area. The tabs and tree are enabled later, by
                    // the progress callback at 100, after the base data has arrived.
                    if (loginSuccess)
                    {
                        this.circularProgressUser.Visible = false;
                        this.circularProgressUser.IsRunning = false;
                        this.btnLogin.Visible = true;
                        this.labLogin.Visible = false;
                        this.btnLogin.Text = CONSTANT.currentUser.M_Name;
                        this.metroShell.RecalcLayout();
                    }
                }));
            };
            // Drives circularProgressGetData. A value of 0 shows it, any value up to its Maximum
            // is displayed, and exactly 100 hides it, enables the UI and loads the tree. For
            // example, 0, 40, 100 shows 0, then 40, then unlocks.
            Action<int>progressCallback = (progressValue)=>
            {
                this.circularProgressGetData.Invoke(new Action(() =>
                {
                    if (progressValue == 0)
                    {
                        this.circularProgressGetData.Visible = true;
                    }
                    if (progressValue <= this.circularProgressGetData.Maximum)
                    {
                        this.circularProgressGetData.Value = progressValue;
                        this.circularProgressGetData.Refresh();
                       
                    }
                    if(progressValue==100)
                    {
                        this.circularProgressGetData.Visible = false;
                        this.metroTabItemDoc.Enabled = this.metroTabItemScorm.Enabled = this.metroTabItemWebSite.Enabled = this.metroTabItemLo.Enabled = this.advTree.Enabled = this.documentControl1.Enabled = true;

                        // Cleared before binding for the same reason as in clickLogin: bindAdvTree
                        // must add and select nodes, not rename old ones.
                        if (this.advTree.Nodes.Count > 0)
                        {
                            this.advTree.Nodes.Clear();
                        }

                        if (!CONSTANT.isCloudResource)
                        {
                            this.bindAdvTree();
                        }
                        else
                        {
                            this.bindAdvTree_sourceShare();
                        }


                        if (this.currentTab == "" || this.currentTab == "0")
                        {
                            this.labelItemHelp.Text = "请将SCORM标准课件包里的imsmanifest.xml文件拖或拷贝进上面列表框上传";
                            this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
                            this.metroStatusBar.Refresh();
                        }
                        else if (this.currentTab == "1")
                        {
                            this.labelItemHelp.Text = "请将知识点首页文件拖或拷贝进上面列表框上传";
                            this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
                            this.metroStatusBar.Refresh();
                        }
                        else if (this.currentTab == "2")
                        {
                            this.labelItemHelp.Text = "请将课程网站首页文件拖或拷贝进上面列表框上传";
                            this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
                            this.metroStatusBar.Refresh();
                        }
                        else if (this.currentTab == "3")
                        {
                            this.labelItemHelp.Text = "请将文档拖或拷贝进上面列表框上传";
                            this.labelItemHelp.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Center;
                            this.metroStatusBar.Refresh();
                        }

                    }
                }));
            };
            // Step selects the message prefix: 0 permission check, 1 login, 2 fetching base data,
            // 3 updating local base data. An unknown step shows no message, but the login button
            // is still restored.
            Action<int ,string> loginCallbackFail = (step,error) =>
            {
                this.Invoke(new Action(() =>
                {
                    switch (step)
                    {
                        case 0:
                            {
                                error = "权限验证阶段出现错误：" + error;
                                MessageBoxEx.Show(this, error, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        case 1:
                            {
                                error = "登录阶段出现错误：" + error;
                                MessageBoxEx.Show(this, error, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        case 2:
                            {
                                error = "获取基础数据阶段出现错误：" + error;
                                MessageBoxEx.Show(this, error, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        case 3:
                            {
                                error = "更新本地基础数据阶段出现错误：" + error;
                                MessageBoxEx.Show(this, error, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                    }
                    // Puts the login area back in its logged-out state so the user can retry by
                    // hand with the button.
                    this.circularProgressUser.Visible = false;
                    this.circularProgressUser.IsRunning = false;
                    this.btnLogin.Visible = true;
                    this.labLogin.Visible = false;
                    this.btnLogin.Text = "登录";
                    this.metroShell.RecalcLayout();
                }));
            };
            // Logged-out look while the login runs: a running spinner, a text-less button and the
            // status label.
            this.circularProgressUser.Visible = true;
            this.circularProgressUser.IsRunning = true;
            this.btnLogin.Visible = true;
            this.labLogin.Visible = true;
            this.btnLogin.Text = "";
            this.metroShell.RecalcLayout();
            this.loginClient.AutoLogin(AutoLoginCallback,progressCallback,loginCallbackFail);
        }
        #endregion

        #region scorm资源导入

        /// <summary>
        /// 导入Scorm资源
        /// </summary>
        /// <param name="imsmanifestList">imsmanifest.xml路径集合</param>
        private void importScorm(List<string> imsmanifestList)
        {
            // Imports dropped SCORM packages. Each manifest is parsed, and packages already stored
            // for this course and user are set apart from new ones. New ones are inserted, shown
            // with a waiting picture, and imported in the background while the UI is locked.
            CommonLib.LibBase libBase = new CommonLib.LibBase();
            StringBuilder existScorm = new StringBuilder();
            List<LMS_SCORM_COURSE> repeatScorm = new List<LMS_SCORM_COURSE>();
            List<LMS_SCORM_COURSE> oldScorm = new List<LMS_SCORM_COURSE>();
            DAL.dLMS_SCORM_COURSE bllCourseInfo = new DAL.dLMS_SCORM_COURSE();
            DAL.dLMS_SCORM_KNOWLEAGE bllLo = new DAL.dLMS_SCORM_KNOWLEAGE();
            DAL.dLMS_SCORM_CHAPTER bllChapter = new DAL.dLMS_SCORM_CHAPTER();
            foreach (string imsmanifestPath in imsmanifestList)
            {
                XmlDocument imsmanifestDoc = ImsManifestHelper.parseXML(imsmanifestPath);
                XmlNamespaceManager ns = ImsManifestHelper.parseImsmanifestXMLNamespace(imsmanifestDoc);
                LMS_SCORM_COURSE courseInfo = ImsManifestHelper.getImsmanifestCourseInfo(imsmanifestDoc, ns);

                //绑定列表中已有的scorm资源ID
                string scormId = bllCourseInfo.CourseInfo_ExistByScormPath(courseInfo.LOCAL_ID, courseInfo.LOCAL_SCORM_PATH, currentCourseId, CONSTANT.currentUser.M_ID);
                // An empty string means no match for this path, course and user. Otherwise the
                // returned id is parsed and the package goes into the already-imported list.
                if (scormId != "")
                {
                    courseInfo.ID = int.Parse(scormId);
                    repeatScorm.Add(courseInfo);
                }
                else
                {
                    oldScorm.Add(courseInfo);
                }
            }

            //导入的scorm资源已有
            if (repeatScorm.Count > 0)
            {
                existScorm.Append("下列SCORM课件已经导入，是否重新导入？\r\n");
                foreach (LMS_SCORM_COURSE courseInfo in repeatScorm)
                {
                    existScorm.Append("《" + courseInfo.TITLE + "》\r\n");
                    foreach (Manina.Windows.Forms.ImageListViewItem item in imageListView.Items)
                    {
                        if (item.SourceId == courseInfo.ID)
                        {
                            item.Selected = true;
                        }
                    }
                }
            }


            #region 导入scorm
            //先将不重复的scorm资源添加到列表中
            foreach (LMS_SCORM_COURSE courseInfo in oldScorm)
            {
                // The fresh GUID becomes the package's upload key, which DeleteTempFile later
                // reads from LOCAL_THUMB_PICTURE_PATH.
                courseInfo.LOCAL_USER_ID = CONSTANT.currentUser.M_ID;
                courseInfo.LOCAL_THUMB_PICTURE_PATH = Guid.NewGuid().ToString();
                // The database insert comes first so the returned id can become the list item's
                // SourceId. The progress callbacks find items by that id.
                int id = bllCourseInfo.Add(courseInfo);
                courseInfo.ID = id;
                string imgpath = CONSTANT.userAppDirectory + "\\image\\scorm_wait.jpg";
                this.imageListView.Items.Add(imgpath, "0", courseInfo.LOCAL_SCORM_PATH, courseInfo.ID, "《" + courseInfo.TITLE + "》", "", "", "", "");
            }

            //异步导入scorm
            if (oldScorm.Count > 0)
            {
                // Everything is locked while importing: each item, every tab, the tree and drop
                // and drag. The help text makes way for the tip label and progress bar.
                foreach (Manina.Windows.Forms.ImageListViewItem item in imageListView.Items)
                {
                    item.Enabled = false;
                }
                this.btnLogin.Enabled = this.btnUpload.Enabled = this.metroTabItemDoc.Enabled = this.metroTabItemScorm.Enabled = this.metroTabItemWebSite.Enabled = this.metroTabItemLo.Enabled = this.advTree.Enabled = this.documentControl1.Enabled = false;
                this.imageListView.AllowDrop = false;
                this.imageListView.AllowDrag = false;
                this.labelItemHelp.Visible = false;
                this.labTip.Visible = true;
                this.uploadProgressBar.Visible = true;
                this.metroStatusBar.RecalcLayout();
            }
            #endregion

            // Per-package status from the importer. While a package is still importing, its item
            // gets the importing picture and stays disabled; when done, it gets the finished
            // picture. Items are matched by comparing SourceId as text.
            Action<string, bool> importCallback = (scormid, isImportOver) =>
            {
                this.imageListView.Invoke(new Action(() =>
                {
                    if (!isImportOver)
                    {
                        foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.Items)
                        {
                            if (item.SourceId.ToString() == scormid)
                            {
                                item.BeginEdit();
                                item.FileName = CONSTANT.userAppDirectory + "\\image\\scorm_imp.jpg";
                                item.Enabled = false;
                                item.EndEdit();
                            }
                        }
                    }
                    else
                    {
                        foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.Items)
                        {
                            if (item.SourceId.ToString() == scormid)
                            {
                                item.BeginEdit();
                                item.FileName = CONSTANT.userAppDirectory + "\\image\\scorm.jpg";
                                item.EndEdit();
                            }
                        }
                    }
                }));
            };
            // On a failed import, the half-imported package is removed with its knowledge points
            // and organization rows. The UI is then unlocked and the list reloaded.
            Action<string, string> finishErrorCallback = (error, scormId) =>
            {
                this.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(this, error, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    //删除当前扫盲包
                    bllCourseInfo.Delete(int.Parse(scormId));
                    //删除当前扫盲包下已有导入到列表中的知识点
                    bllLo.DeleteByScormId(int.Parse(scormId));
                    //删除当前扫盲包下已有导入到列表中的课程组织结构
                    bllChapter.CourseOrgnize_deleteByCourseID(int.Parse(scormId));
                    this.btnLogin.Enabled = this.btnUpload.Enabled = this.metroTabItemDoc.Enabled = this.metroTabItemScorm.Enabled = this.metroTabItemWebSite.Enabled = this.metroTabItemLo.Enabled = this.advTree.Enabled = this.documentControl1.Enabled = true;
                    this.imageListView.Enabled = true;
                    this.imageListView.AllowDrop = true;
                    this.imageListView.AllowDrag = true;
                    // The bar is reset to a 0 to 100 scale. The designer starts it with
                    // int.MaxValue as its maximum.
                    this.uploadProgressBar.Maximum = 100;
                    this.uploadProgressBar.Value = 0;
                    this.uploadProgressBar.PerformStep();
                    this.uploadProgressBar.Refresh();
                    this.uploadProgressBar.Visible = false;
                    this.labTip.Text = "";
                    this.labTip.Visible = false;
                    this.labelItemHelp.Visible = true;
                    this.metroStatusBar.RecalcLayout();
                    if (!CONSTANT.isCloudResource)
                    {
                        this.bindListView(currentCourseId, lmsIdType);
                    }
                    else
                    {
                        this.bindListView_sourceShare();
                    }
                }));
            };
            // Running total captured by the progress lambda. Each report adds its progress and
            // replaces Maximum with maxValue; for example, with maxValue 10 and three reports of
            // 1, the bar stands at 3 of 10. The handler is reassigned on each import, so every
            // import starts again from 0.
            int ProgressValue = 0;
            ImportSourceClient.M_Action_Progress = (progress, maxValue, msg, importOver) =>
            {
                this.metroStatusBar.Invoke(new Action(() =>
                {
                    // When done, the UI is unlocked. Outside cloud mode the list is reloaded; in
                    // cloud mode the tree is rebuilt, which reselects the node and binds the list
                    // that way.
                    if (importOver)
                    {
                        this.btnLogin.Enabled = this.btnUpload.Enabled = this.metroTabItemDoc.Enabled = this.metroTabItemScorm.Enabled = this.metroTabItemWebSite.Enabled = this.metroTabItemLo.Enabled = this.advTree.Enabled = this.documentControl1.Enabled = true;
                        this.imageListView.Enabled = true;
                        this.imageListView.AllowDrop = true;
                        this.imageListView.AllowDrag = true;
                        this.uploadProgressBar.Maximum = 100;
                        this.uploadProgressBar.Value = 0;
                        this.uploadProgressBar.PerformStep();
                        this.uploadProgressBar.Refresh();
                        this.uploadProgressBar.Visible = false;
                        this.labTip.Text = "";
                        this.labTip.Visible = false;
                        this.labelItemHelp.Visible = true;
                        this.metroStatusBar.RecalcLayout();
                        if (!CONSTANT.isCloudResource)
                        {
                            this.bindListView(currentCourseId, lmsIdType);
                        }
                        else
                        {
                            this.bindAdvTree_sourceShare();
                        }
                    }
                    else
                    {
                        this.labTip.Text = msg;
                        this.uploadProgressBar.Maximum = maxValue;
                        this.uploadProgressBar.Refresh();
                        ProgressValue += progress;
                        this.uploadProgressBar.Value = ProgressValue;
                        this.uploadProgressBar.PerformStep();
                        this.metroStatusBar.RecalcLayout();
                    }
                }));
            };
            // Only the new packages are imported; packages already in the database are not
            // re-imported here.
            ImportSourceClient.importImsmanifest(oldScorm, importCallback, finishErrorCallback);
        }
        #endregion

        #region 知识点资源导入
        private void importSco(List<string> scoPathList)
        {
            // Called once per imported knowledge point, on a worker thread. Entries with an empty
            // FILE_SIZE are not added to the list.
            Action<LMS_SCORM_KNOWLEAGE> action = (mlo) =>
            {
                this.imageListView.Invoke(new Action(delegate()
                {
                    CommonLib.LibBase libBase = new CommonLib.LibBase();
                    string imgpath = CONSTANT.userAppDirectory + "\\image\\sco.jpg";
                    string fileSize = string.Empty;
                    if (mlo.FILE_SIZE != "")
                    {
                        fileSize = libBase.CountSize(Convert.ToInt64(mlo.FILE_SIZE));

                        string sourcepath = mlo.LOCAL_SCO_PATH;
                        string displayText = "“" + mlo.TITLE + "”";
                        string keyword = mlo.KEYWORD;
                        string contributor = mlo.CONTRIBUTOR;
                        // The entry path is the folder name plus the index file. For example,
                        // C:\src\lesson1 with INDEX_URL index.html gives lesson1\index.html.
                        string indexurl = Path.GetFileName(sourcepath) + "\\" + mlo.INDEX_URL;
                        this.imageListView.Items.Add(imgpath, "1", sourcepath, mlo.ID, displayText, keyword, contributor, fileSize, indexurl);
                        // Counts are refreshed after each added item outside cloud mode, so the
                        // tree text and upload totals follow the import.
                        if (!CONSTANT.isCloudResource)
                        {
                            this.updateCount();
                        }
                    }
                }));
            };

            Action<string> error = (msg) =>
            {
                this.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            };
            ImportSourceClient.importSco(scoPathList, action, error);
        }
        #endregion

        #region 课程网站资源导入
        private void importWeb(List<string> webPathList)
        {
            // Website counterpart of importSco. Items use the website picture and ENTRY_PATH as
            // the entry. Entries with an empty FILE_SIZE are skipped.
            Action<LMS_RESOURCE_WEBSITE> action = (mweb) =>
            {
                this.imageListView.Invoke(new Action(delegate()
                {
                    CommonLib.LibBase libBase = new CommonLib.LibBase();
                    string imgpath = CONSTANT.userAppDirectory + "\\image\\website.jpg";
                    string fileSize = string.Empty;
                    if (mweb.FILE_SIZE != "")
                    {
                        fileSize = libBase.CountSize(Convert.ToInt64(mweb.FILE_SIZE));

                        string sourcepath = mweb.LOCAL_WEBSITE_PATH;
                        string displayText = "“" + mweb.TITLE + "”";
                        string keyword = mweb.KEYWORD;
                        string contributor = mweb.CONTRIBUTOR;
                        string indexurl = Path.GetFileName(sourcepath) + "\\" + mweb.ENTRY_PATH;
                        this.imageListView.Items.Add(imgpath, "1", sourcepath, mweb.ID, displayText, keyword, contributor, fileSize, indexurl);
                        if (!CONSTANT.isCloudResource)
                        {
                            this.updateCount();
                        }
                    }
                }));
            };

            Action<string> error = (msg) =>
            {
                this.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            };
            ImportSourceClient.importWeb(webPathList, action, error);
        }
        #endregion

        #region 文档资源导入
        private void importDoc(List<string> docPathList)
        {
            // Chooses a thumbnail by extension, case-insensitively. Picture files show themselves,
            // the listed video types show the media picture, and anything else shows the document
            // picture. For example, Intro.MP4 gets docmedia.jpg and chart.PNG is its own
            // thumbnail.
            Action<LMS_RESOURCE_DOC> action = (mdoc) =>
            {
                this.imageListView.Invoke(new Action(delegate()
                {
                    CommonLib.LibBase libBase = new CommonLib.LibBase();
                    List<string> imgext = new List<string>() { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".psd" };
                    List<string> docmediaext = new List<string>();
                    docmediaext.Add(".mp4");
                    docmediaext.Add(".flv");
                    docmediaext.Add(".f4v");
                    docmediaext.Add(".wmv");
                    docmediaext.Add(".avi");
                    docmediaext.Add(".webm");
                    docmediaext.Add(".mpg");
                    docmediaext.Add(".rmvb");
                    string imgpath = CONSTANT.userAppDirectory + "\\image\\doc.jpg";
                    if (imgext.Contains(Path.GetExtension(mdoc.LOCAL_RESOURCE_PATH).ToLower()))
                    {
                        imgpath = mdoc.LOCAL_RESOURCE_PATH;
                    }
                    if (docmediaext.Contains(Path.GetExtension(mdoc.LOCAL_RESOURCE_PATH).ToLower()))
                    {
                        imgpath = CONSTANT.userAppDirectory + "\\image\\docmedia.jpg";
                    }
                    string fileSize = string.Empty;
                    if (mdoc.FILE_SIZE != "")
                    {
                        fileSize = libBase.CountSize(Convert.ToInt64(mdoc.FILE_SIZE));

                        string sourcepath = mdoc.LOCAL_RESOURCE_PATH;
                        // A null title becomes an empty label, because the list item needs a
                        // string.
                        string displayText = mdoc.TITLE == null ? "" : mdoc.TITLE;
                        string keyword = mdoc.KEYWORD;
                        string contributor = mdoc.CONTRIBUTOR;
                        string indexurl = "";
                        this.imageListView.Items.Add(imgpath, "1", sourcepath, mdoc.ID, displayText, keyword, contributor, fileSize, indexurl);
                    }
                    // Unlike knowledge points and websites, counts here are refreshed even when
                    // the entry was skipped for an empty FILE_SIZE.
                    if (!CONSTANT.isCloudResource)
                    {
                        this.updateCount();
                    }
                }));
            };

            Action<string> error = (msg) =>
            {
                this.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            };
            ImportSourceClient.importDoc(docPathList, action, error);
        }
        #endregion

        #region

        #region 上传sccorm
        /// <summary>
        /// Uploads the selected SCORM packages. Ids are split by LOCAL_UPLOAD_STATE, where "1"
        /// means already uploaded. If any are, the user is asked whether to upload again. The
        /// chosen items are marked, the UI is locked and a new UploadScorm starts.
        /// </summary>
        private void UploadScorm()
        {
            StringBuilder uploadTip = new StringBuilder();
            List<int> hasUploadId = new List<int>();
            List<int> willUploadId = new List<int>();
            DAL.dLMS_SCORM_COURSE bllCourse = new DAL.dLMS_SCORM_COURSE();
            DAL.dSourceFile bllSource = new DAL.dSourceFile();
            SourceFile mSource = new SourceFile();
            foreach (int id in this.idList)
            {
                DataTable dt = bllCourse.SelectByLocalId(id);
                // Ids with no database row are left out of both lists, so they are never uploaded.
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["LOCAL_UPLOAD_STATE"].ToString() == "1")
                    {
                        hasUploadId.Add(id);
                    }
                    else { willUploadId.Add(id); }
                }
            }
            if (hasUploadId.Count > 0)
            {
                uploadTip.Append("下列SCORM课件已经上传，是否重新上传\r\n");
                foreach (Manina.Windows.Forms.ImageListViewItem item in imageListView.Items)
                {
                    if (hasUploadId.Contains(item.SourceId))
                    {
                        uploadTip.Append(item.Text + "\r\n");
                    }
                }
            }

            if (uploadTip.ToString() != "")
            {
                // OK re-uploads every selected id. Each source-file record is cleared first, and
                // packages already uploaded are removed from the server by their LMS_ID. Cancel
                // keeps only the not-yet-uploaded ids.
                if (MessageBoxEx.Show(this, uploadTip.ToString(), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    willUploadId.Clear();
                    foreach (int id in this.idList)
                    {
                        mSource.SourceId = id;
                        bllSource.Delete(mSource, (int)SourceType.Scorm);
                        willUploadId.Add(id);
                        if (hasUploadId.Contains(id))
                        {
                            ServiceV8Helper.DeleteLmsScorm(bllCourse.SelectByLocalId(id).Rows[0]["LMS_ID"].ToString(), "");
                        }
                    }
                }
            }
            // When nothing is left to upload, the method returns with the UI untouched. Otherwise
            // every item is disabled, the ones to upload are selected with the waiting picture,
            // and the rest are deselected.
            if (willUploadId.Count > 0)
            {
                foreach (Manina.Windows.Forms.ImageListViewItem item in imageListView.Items)
                {
                    item.Enabled = false;
                    if (willUploadId.Contains(item.SourceId))
                    {
                        item.BeginEdit();
                        item.Selected = true;
                        item.FileName = CONSTANT.userAppDirectory + "\\image\\scorm_waitu.jpg";
                        item.EndEdit();
                    }
                    else
                    {
                        item.Selected = false;
                    }
                }
                UploadPrevious();

            }
            else
            {
                return;

            }

            #region new
            DAL.dLMS_SCORM_KNOWLEAGE bllsco = new DAL.dLMS_SCORM_KNOWLEAGE();
            int upscoCount = 0;
            foreach (int id in willUploadId)
            {
                DataTable scodt = bllsco.SelectByScormId(id);
                upscoCount += scodt.Rows.Count;
            }
            int upfileCount = willUploadId.Count + upscoCount;

            // A new uploader is built for each run, so the handlers below are attached to a fresh
            // instance and never pile up across uploads.
            this.uploadBase = new Service.UploadScorm();
            uploadBase.UploadError += new Service.UploadErrorHandel(UploadError);
            uploadBase.UploadProgressChanged += new UploadProgressChangedHandel(UploadProgress);
            // Per-package status. A package in progress gets the uploading picture and stays
            // disabled. A finished one gets the uploaded picture, and the upload totals are
            // refreshed.
            uploadBase.UploadStatusChanged += (object sender, UploadStatusArgs args) =>
            {
                int scormid = args.UploadId;
                bool isImportOver = args.IsUpload;
                this.imageListView.Invoke(new Action(() =>
                {
                    if (!isImportOver)
                    {
                        foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.Items)
                        {
                            if (item.SourceId.ToString() == scormid.ToString())
                            {
                                item.BeginEdit();
                                item.FileName = CONSTANT.userAppDirectory + "\\image\\scorm_up.jpg";
                                item.Enabled = false;
                                item.EndEdit();
                            }
                        }
                    }
                    else
                    {
                        foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.Items)
                        {
                            if (item.SourceId.ToString() == scormid.ToString())
                            {
                                item.BeginEdit();
                                item.FileName = CONSTANT.userAppDirectory + "\\image\\scorm_hasup.jpg";
                                item.EndEdit();
                                this.UpdateUoloadStatusText();
                            }
                        }
                    }
                }));
            };
            uploadBase.Upload(willUploadId);
            #endregion
        }

        /// <summary>
        /// 上传前锁定界面
        /// </summary>
        public void UploadPrevious()
        {
            // Locks everything that could change the selection or start other work while an upload
            // runs, and swaps the help text for the tip and progress bar.
            this.btnLogin.Enabled = this.btnUpload.Enabled = this.btnDelete.Enabled = this.cxbShow.Enabled = this.btnEdit.Enabled = this.metroTabItemDoc.Enabled = this.metroTabItemScorm.Enabled = this.metroTabItemWebSite.Enabled = this.metroTabItemLo.Enabled = this.advTree.Enabled = this.documentControl1.Enabled = false;
            this.imageListView.AllowDrop = false;
            this.imageListView.AllowDrag = false;
            this.labelItemHelp.Visible = false;

            this.labTip.Visible = true;
            this.uploadProgressBar.Visible = true;
            this.metroStatusBar.Refresh();
        }

        /// <summary>
        /// 上传发生错误弹出框
        /// </summary>
        /// <param name="sender">上传对象</param>
        /// <param name="args">上传错误事件获取值</param>
        public void UploadError(object sender, UploadErrorArgs args)
        {
            // May be raised from the uploader's thread or the UI thread. InvokeRequired picks
            // direct execution or marshalling. The body shows the error, unlocks the UI, resets
            // the bar and reloads the list.
            string error = args.Remark;

            Action act = (delegate()
            {
                MessageBoxEx.Show(this, error, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.btnLogin.Enabled = this.btnUpload.Enabled = this.btnDelete.Enabled = this.cxbShow.Enabled = this.btnEdit.Enabled = this.metroTabItemDoc.Enabled = this.metroTabItemScorm.Enabled = this.metroTabItemWebSite.Enabled = this.metroTabItemLo.Enabled = this.advTree.Enabled = this.documentControl1.Enabled = true;
                this.imageListView.Enabled = true;
                this.imageListView.AllowDrop = true;
                this.imageListView.AllowDrag = true;

                this.uploadProgressBar.Maximum = 100;
                this.uploadProgressBar.Value = 0;
                this.uploadProgressBar.PerformStep();
                this.uploadProgressBar.Refresh();
                this.uploadProgressBar.Visible = false;
                this.labTip.Text = "";
                this.labTip.Visible = false;
                this.labelItemHelp.Visible = true;
                this.metroStatusBar.RecalcLayout();
                if (!CONSTANT.isCloudResource)
                {
                    this.bindListView(currentCourseId, lmsIdType);
                }
                else
                {
                    this.bindListView_sourceShare();
                }
            });
            if (this.InvokeRequired)
            {
                this.Invoke(act);
            }
            else
            { act(); }
        }

        /// <summary>
        /// 上传进度条改变
        /// </summary>
        /// <param name="sender">上传对象</param>
        /// <param name="args">上传进度改变事件获取值</param>
        public void UploadProgress(object sender, UploadProgressArgs args)
        {
            // Unlike the import handler, the progress here is an absolute value on a fixed 0 to
            // 100 scale, not a running sum. IsCompleted unlocks the UI and reloads the list.
            int progress = args.Progress;
            string msg = args.Remark;
            bool importOver = args.IsCompleted;
            this.metroStatusBar.Invoke(new Action(() =>
            {
                if (importOver)
                {
                    this.btnLogin.Enabled = this.btnUpload.Enabled = this.btnDelete.Enabled = this.cxbShow.Enabled = this.btnEdit.Enabled = this.metroTabItemDoc.Enabled = this.metroTabItemScorm.Enabled = this.metroTabItemWebSite.Enabled = this.metroTabItemLo.Enabled = this.advTree.Enabled = this.documentControl1.Enabled = true;
                    this.imageListView.Enabled = true;
                    this.imageListView.AllowDrop = true;
                    this.imageListView.AllowDrag = true;
                    this.uploadProgressBar.Maximum = 100;
                    this.uploadProgressBar.Value = 0;
                    this.uploadProgressBar.PerformStep();
                    this.uploadProgressBar.Refresh();
                    this.uploadProgressBar.Visible = false;
                    this.labTip.Text = "";
                    this.labTip.Visible = false;
                    this.labelItemHelp.Visible = true;
                    this.metroStatusBar.RecalcLayout();
                    if (!CONSTANT.isCloudResource)
                    {
                        this.bindListView(currentCourseId, lmsIdType);
                    }
                    else
                    {
                        this.bindListView_sourceShare();
                    }
                }
                else
                {
                    this.labTip.Text = msg;
                    this.uploadProgressBar.Maximum = 100;
                    this.uploadProgressBar.Value = progress;
                    this.uploadProgressBar.PerformStep();
                    this.metroStatusBar.RecalcLayout();
                }
            }));
        }
        #endregion

        #region 上传sco
        /// <summary>
        /// 上传知识点
        /// </summary>
        private void UploadSco()
        {
            // Knowledge-point version of UploadScorm with the same split and confirm flow. On
            // re-upload only the local source-file records are cleared, with no server-side
            // delete.
            StringBuilder uploadTip = new StringBuilder();
            List<int> hasUploadId = new List<int>();
            List<int> willUploadId = new List<int>();
            DAL.dLMS_SCORM_KNOWLEAGE bllsco = new DAL.dLMS_SCORM_KNOWLEAGE();
            DAL.dSourceFile bllSource = new DAL.dSourceFile();
            SourceFile mSource = new SourceFile();
            foreach (int id in this.idList)
            {
                DataTable dt = bllsco.SelectByLocalId(id);
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["LOCAL_UPLOAD_STATE"].ToString() == "1")
                    {
                        hasUploadId.Add(id);
                    }
                    else { willUploadId.Add(id); }
                }
            }
            if (hasUploadId.Count > 0)
            {
                uploadTip.Append("下列知识点已经上传，是否重新上传\r\n");
                foreach (Manina.Windows.Forms.ImageListViewItem item in imageListView.Items)
                {
                    if (hasUploadId.Contains(item.SourceId))
                    {
                        uploadTip.Append(item.Text + "\r\n");
                    }
                }
            }

            if (uploadTip.ToString() != "")
            {
                if (MessageBoxEx.Show(this, uploadTip.ToString(), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    willUploadId.Clear();
                    foreach (int id in this.idList)
                    {
                        mSource.SourceId = id;
                        bllSource.Delete(mSource, (int)SourceType.Sco);
                        willUploadId.Add(id);
                    }
                }
            }
            if (willUploadId.Count > 0)
            {
                foreach (Manina.Windows.Forms.ImageListViewItem item in imageListView.Items)
                {
                    item.Enabled = false;
                    if (willUploadId.Contains(item.SourceId))
                    {
                        item.BeginEdit();
                        item.Selected = true;
                        item.FileName = CONSTANT.userAppDirectory + "\\image\\sco_waitu.jpg";
                        item.EndEdit();
                    }
                    else
                    {
                        item.Selected = false;
                    }
                }
                UploadPrevious();

            }
            else
            {
                return;

            }
            #region new

            // A new UploadKnowledge is built per run, with fresh handlers, as in UploadScorm.
            uploadBase = new Service.UploadKnowledge();
            uploadBase.UploadError += new Service.UploadErrorHandel(UploadError);
            uploadBase.UploadProgressChanged += new UploadProgressChangedHandel(UploadProgress);
            uploadBase.UploadStatusChanged += (object sender, UploadStatusArgs args) =>
            {
                int scoid = args.UploadId;
                bool isImportOver = args.IsUpload;
                this.imageListView.Invoke(new Action(() =>
                {
                    if (!isImportOver)
                    {
                        foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.Items)
                        {
                            if (item.SourceId.ToString() == scoid.ToString())
                            {
                                item.BeginEdit();
                                item.FileName = CONSTANT.userAppDirectory + "\\image\\sco_up.jpg";
                                item.Enabled = false;
                                item.EndEdit();
                            }
                        }
                    }
                    else
                    {
                        foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.Items)
                        {
                            if (item.SourceId.ToString() == scoid.ToString())
                            {
                                item.BeginEdit();
                                item.FileName = CONSTANT.userAppDirectory + "\\image\\sco_hasup.jpg";
                                item.EndEdit();
                                this.UpdateUoloadStatusText();
                            }
                        }
                    }
                }));
            };
            uploadBase.Upload(willUploadId);

            #endregion
        }
        #endregion

        #region 上传web
        /// <summary>
        /// 上传课程网站
        /// </summary>
        private void UploadWeb()
        {
            // Course-website version of UploadScorm with the same split and confirm flow.
            // Re-uploading clears local source-file records only.
            StringBuilder uploadTip = new StringBuilder();
            List<int> hasUploadId = new List<int>();
            List<int> willUploadId = new List<int>();
            DAL.dLMS_RESOURCE_WEBSITE bllweb = new DAL.dLMS_RESOURCE_WEBSITE();
            DAL.dSourceFile bllSource = new DAL.dSourceFile();
            SourceFile mSource = new SourceFile();
            foreach (int id in this.idList)
            {
                DataTable dt = bllweb.SelectByLocalId(id);
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["LOCAL_UPLOAD_STATE"].ToString() == "1")
                    {
                        hasUploadId.Add(id);
                    }
                    else { willUploadId.Add(id); }
                }
            }
            if (hasUploadId.Count > 0)
            {
                uploadTip.Append("下列课程网站已经上传，是否重新上传\r\n");
                foreach (Manina.Windows.Forms.ImageListViewItem item in imageListView.Items)
                {
                    if (hasUploadId.Contains(item.SourceId))
                    {
                        uploadTip.Append(item.Text + "\r\n");
                    }
                }
            }
            if (uploadTip.ToString() != "")
            {
                if (MessageBoxEx.Show(this, uploadTip.ToString(), "", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    willUploadId.Clear();
                    foreach (int id in this.idList)
                    {
                        mSource.SourceId = id;
                        bllSource.Delete(mSource, (int)SourceType.WebSite);
                        willUploadId.Add(id);
                    }
                }
            }
            if (willUploadId.Count > 0)
            {
                foreach (Manina.Windows.Forms.ImageListViewItem item in imageListView.Items)
                {
                    item.Enabled = false;
                    if (willUploadId.Contains(item.SourceId))
                    {
                        item.BeginEdit();
                        item.Selected = true;
                        item.FileName = CONSTANT.userAppDirectory + "\\image\\web_waitu.jpg";
                        item.EndEdit();
                    }
                    else
                    {
                        item.Selected = false;
                    }
                }
                UploadPrevious();

            }
            else
            {
                return;

            }
            #region new
            // A new UploadWebsite is built per run, with fresh handlers.
            uploadBase = new Service.UploadWebsite();
            uploadBase.UploadError += new Service.UploadErrorHandel(UploadError);
            uploadBase.UploadProgressChanged += new UploadProgressChangedHandel(UploadProgress);
            uploadBase.UploadStatusChanged += (object sender, UploadStatusArgs args) =>
            {
                int scoid = args.UploadId;
                bool isImportOver = args.IsUpload;
                this.imageListView.Invoke(new Action(() =>
                {
                    if (!isImportOver)
                    {
                        foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.Items)
                        {
                            if (item.SourceId.ToString() == scoid.ToString())
                            {
                                item.BeginEdit();
                                item.FileName = CONSTANT.userAppDirectory + "\\image\\web_up.jpg";
                                item.Enabled = false;
                                item.EndEdit();
                            }
                        }
                    }
                    else
                    {
                        foreach (Manina.Windows.Forms.ImageListViewItem item in this.imageListView.Items)
                        {
                            if (item.SourceId.ToString() == scoid.ToString())
                            {
                                item.BeginEdit();
                                item.FileName = CONSTANT.userAppDirectory + "\\image\\web_hasup.jpg";
                                item.EndEdit();
                                this.UpdateUoloadStatusText();
                            }
                        }
                    }
                }));
            };
            uploadBase.Upload(willUploadId);
            #endregion
        }
        #endregion

        /// <summary>
        /// 按新节点数据更新树形节点文字
        /// </summary>
        /// <param name="advNds">树形现有节点</param>
        /// <param name="ndList">新节点集合</param>
        /// <param name="advChildNds">新节点的子节点</param>
        private void updateAdvTreeNodeText(NodeCollection advNds, List<Node> ndList, NodeCollection advChildNds)
        {
            // Copies texts from a freshly loaded node list onto the existing tree without
            // rebuilding it. Nodes are paired by position, so each new list must be in the same
            // order and at least as long as the existing level. For example, A(A1, A2) takes its
            // texts from new[0] and its children from new[0].Nodes[0] and [1].
            if (ndList != null)
            {
                for (int i = 0; i < advNds.Count; i++)
                {
                    advNds[i].Text = ndList[i].Text;
                    // The second call passes the new node's children as advChildNds, so the nodes
                    // are updated two levels deep with no further recursion.
                    updateAdvTreeNodeText(advNds[i].Nodes, null, ndList[i].Nodes);
                }
            }
            else
            {
                for (int i = 0; i < advNds.Count; i++)
                {
                    advNds[i].Text = advChildNds[i].Text;
                }
            }
        }

        /// <summary>
        /// 更新树形单节点部分
        /// </summary>
        /// <param name="nd">节点</param>
        public void UpdateSingleNodeText(Node nd)
        {
            // Asks the bind service for one node's current text and writes it back on the UI
            // thread.
            Action<string> success = (ndText) =>
            {
                this.advTree.Invoke(new Action(() =>
                {
                    nd.Text = ndText;
                }));
            };
            Action<string> error = (msg) =>
            {
                this.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            };
            this.bindSourceClient.updateAdvTreeNodeText(nd, currentTab, success, error);
        }

        /// <summary>
        /// 更新树形单节点部分
        /// </summary>
        /// <param name="nd">节点</param>
        private void UpdateSingleNodeText_shareSource(Node nd)
        {
            // Same as UpdateSingleNodeText, but it goes through the cloud-resource text service.
            Action<string> success = (ndText) =>
            {
                this.advTree.Invoke(new Action(() =>
                {
                    nd.Text = ndText;
                }));
            };
            Action<string> error = (msg) =>
            {
                this.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            };
            this.bindSourceClient.updateAdvTreeNodeText_shareSource(nd, currentTab, success, error);
        }

        /// <summary>
        /// 更新节点下已上传与未上传的文件个数
        /// </summary>
        private void UpdateUoloadStatusText()
        {
            // Fetches the uploaded and not-uploaded counts for the current course and tab, and
            // shows them as "not uploaded (n) uploaded (m)" in the toolbar.
            Action<int, int> success = (hasUploadCount, unUploadCount) =>
            {
                this.metroToolbar.Invoke(new Action(() =>
                {
                    this.labUploadCount.Text = "未上传（" + unUploadCount + "）已上传（" + hasUploadCount + "）";
                    this.metroToolbar.RecalcLayout();
                }));
            };
            Action<string> error = (msg) =>
            {
                this.Invoke(new Action(() =>
                {
                    MessageBoxEx.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
            };
            this.bindSourceClient.updateUploadStatusText(currentCourseId, lmsIdType, currentTab, success, error);

        }

        /// <summary>
        /// 更新节点资源个数与已上传与未上传的文件个数
        /// </summary>
        public void updateCount()
        {
            // Nothing is refreshed until a node has been selected. A child node refreshes its own
            // text and its parent's. A top-level node refreshes the whole tree through
            // bindAdvTree, which only renames since nodes exist.
            if (currentSelectNd != null)
            {
                if (currentSelectNd.Parent != null)
                {
                    UpdateSingleNodeText(currentSelectNd);
                    UpdateSingleNodeText(currentSelectNd.Parent);
                }
                else
                {
                    bindAdvTree();
                }
                UpdateUoloadStatusText();
            }
        }
        #endregion

        #region 窗体关闭触发事件
        /// <summary>
        /// Checks four kinds of background work one after another: login, data loading, import and
        /// upload. For each one still running the user is asked. Yes stops it and closes; No
        /// cancels the close. Several prompts can appear in turn.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.loginClient != null && this.loginClient.IsThreadRun())
            {
                if (MessageBoxEx.Show(this, "正在登录中，是否中断?", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.loginClient.StopThread();
                    this.Close();
                }
                else
                {
                    e.Cancel = true;
                }
            }

            if (this.bindSourceClient != null && this.bindSourceClient.IsThreadRun())
            {
                if (MessageBoxEx.Show(this, "正在加载数据，是否中断?", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.bindSourceClient.StopThread();
                    this.Close();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            if (this.ImportSourceClient != null && this.ImportSourceClient.IsThreadRun())
            {
                if (MessageBoxEx.Show(this, "正在导入数据，是否中断?", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.ImportSourceClient.StopThread();
                    this.Close();
                }
                else
                {
                    e.Cancel = true;
                }
            }
            if (this.uploadBase != null && this.uploadBase.IsUploading())
            {
                if (MessageBoxEx.Show(this, "正在上传数据，是否中断?", "提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.uploadBase.StopUpload();
                    this.Close();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }
        /// <summary>
        /// Stops the login, bind and import threads that are still running once the window is
        /// closed.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.loginClient != null && this.loginClient.IsThreadRun())
            {
                this.loginClient.StopThread();
            }
            if (this.bindSourceClient != null && this.bindSourceClient.IsThreadRun())
            {
                this.bindSourceClient.StopThread();
            }
            if (this.ImportSourceClient != null && this.ImportSourceClient.IsThreadRun())
            {
                this.ImportSourceClient.StopThread();
            }
        }
        #endregion
        #endregion

        #region 自定义缩略图适配器
        /// <summary>
        /// Thumbnail adaptor that treats the item key as a file path. It loads the image straight
        /// from disk and uses the path itself as the cache identifier.
        /// </summary>
        private class CustomAdaptor : Manina.Windows.Forms.ImageListView.ImageListViewItemAdaptor
        {
            public override System.Drawing.Image GetThumbnail(object key, System.Drawing.Size size, Manina.Windows.Forms.UseEmbeddedThumbnails useEmbeddedThumbnails, bool useExifOrientation, bool useWIC)
            {
                string fileName = key as string;
                // A null or empty key has no thumbnail, and the list draws the item without one.
                if (string.IsNullOrEmpty(fileName))
                {
                    return null;
                }
                // The loaded file is disposed after it is copied into a new bitmap of exactly the
                // requested size, which stretches rather than keeps the aspect ratio. Disposing it
                // releases the file lock Image.FromFile holds.
                using (System.Drawing.Image source = System.Drawing.Image.FromFile(fileName))
                {
                    return new System.Drawing.Bitmap(source, size);
                }
            }

            public override string GetUniqueIdentifier(object key, System.Drawing.Size size, Manina.Windows.Forms.UseEmbeddedThumbnails useEmbeddedThumbnails, bool useExifOrientation, bool useWIC)
            {
                // The identifier ignores size and options, so one path maps to one cache entry.
                return (string)key;
            }

            public override string GetSourceImage(object key)
            {
                return key as string;
            }

            public override Manina.Windows.Forms.Utility.Tuple<Manina.Windows.Forms.ColumnType, string, object>[] GetDetails(object key, bool useWIC)
            {
                // No detail columns are provided for any key.
                return new Manina.Windows.Forms.Utility.Tuple<Manina.Windows.Forms.ColumnType, string, object>[0];
            }

            public override void Dispose()
            {
            }
        }
        #endregion
    }
}
