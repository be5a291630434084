/*
 * Shows the local document records for one or more course ids in a grid and lets the user edit,
 * remove, upload, filter and search them, plus import files dropped onto the grid. BindData loads
 * records from the database into _docItems and adds one grid row per record, with the record ID
 * kept in the hidden clId column. Edit, remove and upload handlers read checked rows, map them
 * back to records through that ID, and act on the records. Upload status events, import callbacks
 * and the debounced title search can run off the UI thread, so they marshal grid changes back with
 * Invoke or BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonLib;
using Reloader.Common;
using Reloader.EditDocument;
using Reloader.IFunction;
using Reloader.JsonModel;
using Reloader.Model;
using Reloader.Service;
using Manina.Windows.Forms;
using Reloader.DAL;
using System.IO;

namespace Reloader.Controls
{
    public partial class DocumentControl : UserControl
    {
        /// <summary>
        /// Records behind the rows that BindData loaded. Search rebuilds the grid from this list,
        /// and upload and single edit look records up in it by ID.
        /// </summary>
        List<LMS_RESOURCE_DOC> _docItems = new List<LMS_RESOURCE_DOC>();

        /// <summary>
        /// Ids from the last public BindData call, kept so that a filter change or a saved edit can
        /// reload the same set.
        /// </summary>
        List<string> _lmsIds = new List<string>();

        dLMS_RESOURCE_DOC blldoc = new dLMS_RESOURCE_DOC();

        LibBase _lib = new LibBase();

        public ImageListView ImageListView { get; set; }

        /// <summary>
        /// Maps each resource ID in the current upload batch to the grid row index it had when the
        /// upload started. It is replaced on every upload click, and status events for IDs not in
        /// it are ignored.
        /// </summary>
        Dictionary<int, int> _uploadKey;

        public MainForm ParentForm { get; set; }

        private UploadServerBase _uploadBase;

        /// <summary>
        /// Id type from the last public BindData call, reused by the parameterless reload.
        /// </summary>
        string _lmsIdType;

        /// <summary>
        /// One-shot timer that delays the search until typing pauses. It is created on first use
        /// and re-armed on each keystroke.
        /// </summary>
        System.Threading.Timer timer;

        /// <summary>
        /// Latest trimmed search text. A running search compares against it to notice it has been
        /// overtaken by newer input.
        /// </summary>
        string _searchText;

        public DocumentControl()
        {
            InitializeComponent();
            // Setting the index raises SelectedIndexChanged, which runs a reload. At this point
            // _lmsIds is empty, so that reload adds no rows.
            cboFitter.SelectedIndex = 0;
        }

        /// <summary>
        /// Routes clicks on the two button columns. Clicks in any other column do nothing.
        /// </summary>
        private void DataGridViewX1OnCellContentClick(object sender, DataGridViewCellEventArgs args)
        {
            DataGridViewColumn column = dgvDocument.Columns[args.ColumnIndex];

            if (column.Equals(clEdit))
            {
                Edit(args.RowIndex);
            }
            else if (column.Equals(clRemove))
            {
                Remove(args.RowIndex);
            }
        }

        /// <summary>
        /// Pushes the header checkbox state into the check cell of every row currently in the grid.
        /// Rows hidden by search or filter are not in the grid and are not touched.
        /// </summary>
        private void chbSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dgvDocument.Rows)
            {
                row.Cells[0].Value = chbSelectAll.Checked;
            }
        }

        /// <summary>
        /// 单个编辑
        /// </summary>
        /// <param name="rowIndex"></param>
        void Edit(int rowIndex)
        {
            string id = dgvDocument.Rows[rowIndex].Cells[clId.Name].Value.ToString();

            EditDocument(id);
        }

        /// <summary>
        /// 批量编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            List<string> idList = new List<string>();

            foreach (DataGridViewRow row in dgvDocument.Rows)
            {
                // A row counts as selected only when its check cell holds the boolean true.
                // AddData seeds every row with false.
                if (row.Cells[clCheck.Name].Value.Equals(true))
                {
                    idList.Add(row.Cells[clId.Name].Value.ToString());
                }
            }

            if (!idList.Any())
            {
                MessageBox.Show("请选择您要编辑的文档。");
                return;
            }

            EditDocument(idList.ToArray());
        }

        /// <summary>
        /// With zero or one id the single-record form is used and gets the loaded records. With two
        /// or more ids the batch form is used. The dialog is modal, so the reload runs only after
        /// it closes.
        /// </summary>
        private void EditDocument(params string[] ids)
        {
            IEditDocument frm = null;

            if (ids.Length < 2)//单文件编辑
            {
                frm = new SingleEditDocumentForm(_docItems);
            }
            else//批量编辑
            {
                frm = new BatchEditDocumentForm();
            }

            frm.ParentForm = ParentForm;
            frm.IdList = ids.ToList();
            frm.ShowDialog();

            //变动了数据要重新数据
            if (!frm.IsSaveData)
            {
                return;
            }

            // The reload rebuilds the grid from the database, so edited fields show up with new
            // colors and order.
            BindData();
        }


        /// <summary>
        /// 移除一个
        /// </summary>
        /// <param name="rowIndex"></param>
        void Remove(int rowIndex)
        {
            RemoveDocument(rowIndex);
        }

        /// <summary>
        /// 批量移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            List<int> rowIndexs = new List<int>();

            foreach (DataGridViewRow row in dgvDocument.Rows)
            {
                if (row.Cells[clCheck.Name].Value.Equals(true))
                {
                    rowIndexs.Add(row.Index);
                }
            }

            if (!rowIndexs.Any())
            {
                MessageBox.Show("请选择您要删除的文档。");

                return;
            }

            RemoveDocument(rowIndexs.ToArray());
        }

        /// <summary>
        /// Asks first, with No as the default button. After confirming, rows go from the grid,
        /// records go from the database, records leave _docItems along with their local files, and
        /// the parent form recounts.
        /// </summary>
        void RemoveDocument(params int[] rowIndexs)
        {
            DialogResult dr = MessageBox.Show(ParentForm, "是否确定移除资源（注：资源的本地文件或者已经上传到平台的文件不会被删除）？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (dr != DialogResult.Yes)
            {
                return;
            }

            List<string> ids = new List<string>();

            //从后面开始删，不然删除一个rowindex会发生变化
            foreach (int rowIndex in rowIndexs.AsEnumerable().Reverse().ToList())
            {
                ids.Add(dgvDocument.Rows[rowIndex].Cells[clId.Name].Value.ToString());
                dgvDocument.Rows.RemoveAt(rowIndex);
            }

            //更新数据库
            new dLMS_RESOURCE_DOC().Delete(ids);

            //更新已加载的数据
            foreach (LMS_RESOURCE_DOC doc in _docItems.ToList())
            {
                if (ids.Contains(doc.ID.ToString()))
                {
                    _docItems.Remove(doc);

                    //删除压缩下的文件
                    UploadFileEx.DeleteResource(doc.LOCAL_ID);
                }
            }

            ParentForm.updateCount();
        }

        /// <summary>
        /// 上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            // Keyed by grid row index so each row's status cell can be set to waiting before the
            // upload begins.
            Dictionary<int, LMS_RESOURCE_DOC> docs = new Dictionary<int, LMS_RESOURCE_DOC>();

            List<LMS_RESOURCE_DOC> notComplateList = new List<LMS_RESOURCE_DOC>();

            foreach (DataGridViewRow row in dgvDocument.Rows)
            {
                if (!row.Cells[clCheck.Name].Value.Equals(true))
                {
                    continue;
                }

                string id = row.Cells[clId.Name].Value.ToString();

                // Rows whose ID no longer matches a loaded record are skipped silently.
                LMS_RESOURCE_DOC doc = _docItems.FirstOrDefault(m => m.ID.ToString() == id);

                if (doc == null)
                {
                    continue;
                }

                if (CheckCanUpload(doc))
                {
                    docs.Add(row.Index, doc);
                }
                else
                {
                    notComplateList.Add(doc);
                }
            }

            //必填项未填完的资源
            if (notComplateList.Any())
            {
                string hint = string.Format("{0}资源必填项未完成，不能上传！", string.Join("、", notComplateList.Select(doc => string.Format("\"{0}\"", doc.TITLE))));

                MessageBox.Show(ParentForm, hint, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (!docs.Any())
            {
                MessageBox.Show(ParentForm, "请选择您要上传的文档", "提示");
                return;
            }

            _uploadKey = new Dictionary<int, int>();

            foreach (var doc in docs)
            {
                // Code 3 shows the waiting text in black until a status event arrives.
                SetUploadStatus(doc.Key, 3);//等待上传

                _uploadKey[doc.Value.ID] = doc.Key;
            }

            // Each click builds a new uploader and wires its events to this control and the parent
            // form. IDs are passed in the order the rows were collected.
            ParentForm.UploadPrevious();

            _uploadBase = new UploadDocument();
            _uploadBase.UploadError += ParentForm.UploadError;

            _uploadBase.UploadProgressChanged += ParentForm.UploadProgress;
            _uploadBase.UploadStatusChanged += UploadBaseOnUploadStatusChanged;

            _uploadBase.Upload(docs.Select(keyPair => keyPair.Value.ID));
        }

        /// <summary>
        /// Looks the row up again by ID instead of trusting the stored index, because search or
        /// reload may have rebuilt the grid since the upload began. A successful upload sets code 1
        /// (green). Anything else sets code 2 (red).
        /// </summary>
        private void UploadBaseOnUploadStatusChanged(object sender, UploadStatusArgs args)
        {
            int resourceId = args.UploadId;

            if (!_uploadKey.ContainsKey(resourceId))
            {
                return;
            }

            // The event can arrive off the UI thread. BeginInvoke queues the grid update on the
            // control's thread without blocking the uploader.
            this.BeginInvoke(new Action(() =>
            {
                foreach (DataGridViewRow row in dgvDocument.Rows)
                {
                    if (row.Cells[clId.Name].Value != null && row.Cells[clId.Name].Value.ToString() == resourceId.ToString())
                    {
                        SetUploadStatus(row.Index, args.IsUpload ? 1 : 2);
                    }
                }
            }));
        }

        private void dgvDocument_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            SetHintVisible();
        }

        private void dgvDocument_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            SetHintVisible();
        }

        /// <summary>
        /// The red notice about edits after upload shows only while the grid has at least one row.
        /// </summary>
        void SetHintVisible()
        {
            lblHint.Visible = dgvDocument.Rows.Count > 0;
        }

        /// <summary>
        /// The filter hint is read here rather than in the constructor so that it picks up whatever
        /// configuration is present when the control first loads.
        /// </summary>
        private void DocumentControl_Load(object sender, EventArgs e)
        {
            lblHint.ForeColor = Color.Red;

            SetFitterFileHint();

            SetHintVisible();

            StartCheckSearch();
        }

        //设置文件类型标题显示
        public void SetFitterFileHint()
        {
            lblFitter.ForeColor = Color.Red;

            panel1.BackColor = Color.White;

            if (CONSTANT.DocumentConfigInfo != null)
            {
                lblFitter.Text = CONSTANT.DocumentConfigInfo.FiletypeLimit;
            }
            else
            {
                lblFitter.Text = "*.*";
            }
        }

        /// <summary>
        /// Drops are refused while an attached ImageListView has dragging turned off. Otherwise
        /// only file-drop data is accepted, and it is copied.
        /// </summary>
        private void dgvDocument_DragEnter(object sender, DragEventArgs e)
        {
            if (ImageListView != null && !ImageListView.AllowDrag)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void dgvDocument_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);

            if (fileNames == null)
            {
                return;
            }

            bool isFitterFile = false;
            //筛选结果
            var fitterFileName = FitterFile(fileNames, ref isFitterFile);

            // ImportDoc and ErrorMsg are the callbacks. ImportDoc adds rows through Invoke and
            // ErrorMsg uses BeginInvoke, so both work from a non-UI thread.
            new ImportSource().importDoc(fitterFileName, ImportDoc, ErrorMsg);

            if (isFitterFile)
            {

                // This runs only when a filter existed, so the configuration is non-null here.
                string msg = string.Format("当前允许上传的文件类型为：\r\n{0}\r\n其它类型文件将不允许上传!",
                                           CONSTANT.DocumentConfigInfo.FiletypeLimit);

                MessageBox.Show(ParentForm, msg, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// A null record is the signal to refresh the parent form's count without adding a row.
        /// </summary>
        void ImportDoc(LMS_RESOURCE_DOC doc)
        {
            if (doc == null)
            {
                ParentForm.updateCount();
                return;
            }

            AddData(doc);
        }

        private void ErrorMsg(string s)
        {
            this.BeginInvoke(new Action(() =>
            {
                MessageBox.Show(ParentForm, s, "错误");
            }));
        }

        /// <summary>
        /// 筛选文件类型
        /// </summary>
        /// <param name="fileNames"></param>
        /// <param name="isFitterFile"></param>
        /// <returns></returns>
        private List<string> FitterFile(IEnumerable<string> fileNames, ref bool isFitterFile)
        {
            List<string> result = new List<string>();

            List<string> validFileExtents = GetValidFileExtents().ToList();

            bool hasFilter = validFileExtents.Any();

            IEnumerable<string> fileNamesWithAllFiles = FileEx.GetAllFiles(fileNames);//包含文件夹下的文件

            isFitterFile = false;

            foreach (var fileName in fileNamesWithAllFiles)
            {
                if (!hasFilter)
                {
                    result.Add(fileName);
                }
                else
                {
                    var extent = GetExtents(fileName);

                    if (string.IsNullOrWhiteSpace(extent))
                    {
                        continue;
                    }

                    if (validFileExtents.Contains(extent.ToLower()))
                    {
                        result.Add(fileName);
                    }
                    else
                    {
                        isFitterFile = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 合法的文件后缀
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetValidFileExtents()
        {
            if (CONSTANT.DocumentConfigInfo == null)
            {
                yield break;
            }

            if (string.IsNullOrEmpty(CONSTANT.DocumentConfigInfo.FiletypeLimit))
            {
                yield break;
            }

            if (CONSTANT.DocumentConfigInfo.FiletypeLimit.Contains("*.*"))
            {
                yield break;
            }

            string[] fileExts = CONSTANT.DocumentConfigInfo.FiletypeLimit.Split(',');

            foreach (string fileExt in fileExts)
            {
                if (!fileExt.StartsWith("*."))
                {
                    continue;
                }

                string temp = fileExt.Substring(2);

                if (string.IsNullOrWhiteSpace(temp))
                {
                    continue;
                }

                yield return temp.Trim().ToLower();
            }
        }


        #region Databind
        /// <summary>
        /// Convenience overload for a single id.
        /// </summary>
        public void BindData(string lmsId, string lmsIdType)
        {
            BindData(new List<string>() { lmsId }, lmsIdType);
        }

        /// <summary>
        /// 重新绑定加载
        /// </summary>
        void BindData()
        {
            // Passes a copy, because the overload it calls clears _lmsIds before reading the ids
            // it was given.
            BindData(_lmsIds.ToList(), _lmsIdType);
        }

        /// <summary>
        /// Stores the ids and type for later reloads, then clears the records and rows. Each id is
        /// loaded with the current filter index. Search is unhooked during the load and its box is
        /// cleared, so a stale search cannot redraw the grid.
        /// </summary>
        public void BindData(IEnumerable<string> lmsIds, string lmsIdType)
        {
            _lmsIds.Clear();
            _lmsIds.AddRange(lmsIds);
            _lmsIdType = lmsIdType;

            _docItems.Clear();

            dgvDocument.Rows.Clear();


            StopCheckSearch();

            foreach (string lmsId in lmsIds)
            {
                BindData(lmsId, lmsIdType, cboFitter.SelectedIndex);
            }

            StartCheckSearch();
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="lmsCourseId"></param>
        /// <param name="lmsIdType"></param>
        /// <param name="fitter"></param>
        void BindData(string lmsCourseId, string lmsIdType, int fitter)
        {
            switch (fitter)
            {
                case 0://只显示未上传
                    DataTable dt = blldoc.SelectByCourseId(lmsCourseId, lmsIdType, true);

                    var items = blldoc.ConvertDocs(dt);

                    AddData(items);
                    break;
                case 1://只显示必填项未完成
                    DataTable dt1 = blldoc.SelectByCourseId(lmsCourseId, lmsIdType, false);

                    var items1 = blldoc.ConvertDocs(dt1);

                    AddData(items1, true);

                    break;
                case 2://显示全部
                    DataTable dt2 = blldoc.SelectByCourseId(lmsCourseId, lmsIdType, false);

                    var items2 = blldoc.ConvertDocs(dt2);

                    AddData(items2);
                    break;
            }
        }

        /// <summary>
        /// Sorts records by upload state, then by title, and adds each one. This method touches the
        /// grid directly, so it must run on the UI thread. With checkUpload set, complete records
        /// are neither shown nor kept in _docItems.
        /// </summary>
        void AddData(IEnumerable<LMS_RESOURCE_DOC> docs, bool checkUpload = false)
        {
            if (docs == null)
            {
                return;
            }

            //上传状态排序
            foreach (LMS_RESOURCE_DOC item in docs.OrderBy(item => GetOrderValue(item.LOCAL_UPLOAD_STATE))
              .ThenBy(item => item.TITLE))
            {
                bool canUpload = CheckCanUpload(item);

                if (checkUpload && canUpload)//只加载必填项未完成
                {
                    continue;
                }

                AddData(item, canUpload);

                _docItems.Add(item);
            }
        }

        /// <summary>
        /// Used for imported records, which can arrive off the UI thread. The completeness check
        /// runs on the calling thread, and only the row insert is marshalled through Invoke.
        /// </summary>
        void AddData(LMS_RESOURCE_DOC doc)
        {
            bool canUpload = CheckCanUpload(doc);

            this.Invoke(new Action(() => AddData(doc, canUpload)));

            _docItems.Add(doc);
        }

        /// <summary>
        /// Values must follow the column order set up in the designer, listed in the comment below.
        /// The check cell starts false, and the two button cells get their captions here.
        /// </summary>
        void AddData(LMS_RESOURCE_DOC doc, bool canUpload)
        {
            int addedRow = dgvDocument.Rows.Add(
            //clCheck, clTitle, clExtension, clSize, clKeyword, clResourceType, clMatter, clUploadStatus, clUploadTime, clEdit, clRemove, clId
            false
            , doc.TITLE
            , GetExtents(doc.LOCAL_RESOURCE_PATH)
            , _lib.CountSize(Convert.ToInt64(doc.FILE_SIZE))
            , doc.KEYWORD
            , GetResourceTypeName(doc.LMS_RESOURCE_TYPE_ID)
            , GetMatterName(doc.LMS_RESOURCE_MATERIAL_TYPE_ID)
            , GetUploadStatusType(doc.LOCAL_UPLOAD_STATE)
            , GetUploadTime(doc.LOCAL_UPLOAD_STATE, doc.UPLOAD_TIME)
            , "修改"
            , "删除"
            , doc.ID);

            if (!canUpload)//未完成显示红色
            {
                // Cell 1 is the title column. Incomplete records show a red title.
                dgvDocument.Rows[addedRow].Cells[1].Style.ForeColor = Color.Red;
            }

            SetUploadStatusColor(addedRow, doc.LOCAL_UPLOAD_STATE);
        }

        void SetUploadStatusColor(int index, int? status)
        {
            Color color = GetUploadStatusColor(status);

            dgvDocument.Rows[index].Cells[clUploadStatus.Name].Style.ForeColor = color;
        }

        /// <summary>
        /// Code 1 gives green, code 2 gives red, and null or any other code gives black.
        /// </summary>
        Color GetUploadStatusColor(int? status)
        {
            Color color = Color.Black;

            if (status.HasValue)
            {
                switch (status.Value)
                {
                    case 1://已上传
                        color = Color.Green;
                        break;
                    case 2://上传失败
                        color = Color.Red;
                        break;
                    default:
                        color = Color.Black;
                        break;
                }
            }

            return color;

        }

        /// <summary>
        /// Updates both the text and the color of a row's status cell. SetUploadStatusColor changes
        /// only the color.
        /// </summary>
        void SetUploadStatus(int index, int? status)
        {
            Color color = GetUploadStatusColor(status);

            string uploadStatusType = GetUploadStatusType(status);

            dgvDocument.Rows[index].Cells[clUploadStatus.Name].Style.ForeColor = color;

            dgvDocument.Rows[index].Cells[clUploadStatus.Name].Value = uploadStatusType;
        }

        #endregion

        /// <summary>
        /// 检查资源是否填写完整
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        bool CheckCanUpload(LMS_RESOURCE_DOC doc)
        {
            if (string.IsNullOrWhiteSpace(doc.TITLE))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(doc.DESCRIPTION))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(doc.KEYWORD))
            {
                return false;
            }

            if (GetResourceTypeInfo(doc.LMS_RESOURCE_TYPE_ID) == null)
            {
                return false;
            }

            if (GetMatterTypeInfo(doc.LMS_RESOURCE_MATERIAL_TYPE_ID) == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取后缀名
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        string GetExtents(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return string.Empty;
            }

            var extent = Path.GetExtension(fileName);

            if (extent.Length > 0)
            {
                extent = extent.Substring(1);
            }

            return extent;
        }

        string GetMatterName(string key)
        {
            DocumentType type = GetMatterTypeInfo(key);

            if (type == null)
            {
                return string.Empty;
            }

            return type.Name;
        }

        /// <summary>
        /// Matches the id exactly against the configured material types. It returns null for a
        /// blank key, a missing configuration, or no match.
        /// </summary>
        DocumentType GetMatterTypeInfo(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }

            DocumentConfigInfo config = CONSTANT.DocumentConfigInfo;

            if (config == null || config.MaterialTypeList == null)
            {
                return null;
            }

            return config.MaterialTypeList.FirstOrDefault(m => m.Id == key);
        }

        string GetResourceTypeName(string key)
        {
            DocumentType type = GetResourceTypeInfo(key);

            if (type == null)
            {
                return string.Empty;
            }

            return type.Name;
        }

        /// <summary>
        /// Same lookup as GetMatterTypeInfo but over ResourceTypeList. Only null or empty keys are
        /// rejected up front.
        /// </summary>
        DocumentType GetResourceTypeInfo(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            DocumentConfigInfo config = CONSTANT.DocumentConfigInfo;

            if (config == null || config.ResourceTypeList == null)
            {
                return null;
            }

            return config.ResourceTypeList.FirstOrDefault(m => m.Id == key);
        }

        /// <summary>
        /// Codes 1, 2 and 3 have their own text. Null and every other code show the not-uploaded
        /// text.
        /// </summary>
        string GetUploadStatusType(int? status)
        {
            if (status.HasValue)
            {
                switch (status.Value)
                {
                    case 1:
                        return "已上传";
                    case 2:
                        return "正在上传";
                    case 3:
                        return "等待上传";
                    default:
                        return "未上传";
                }
            }

            return "未上传";
        }

        /// <summary>
        /// Sort key for AddData. Codes 1 and 2 map to 1, and everything else maps to 0.
        /// </summary>
        int GetOrderValue(int? status)
        {
            if (status.HasValue)
            {
                switch (status.Value)
                {
                    case 1:
                        return 1;
                    case 2:
                        return 1;
                    default:
                        return 0;
                }
            }

            return 0;
        }

        /// <summary>
        /// A time is shown only for status 1 with a time present, formatted like 2020-01-31 14:05.
        /// Every other case gives an empty cell.
        /// </summary>
        string GetUploadTime(int? status, DateTime? time)
        {
            if (status.HasValue && status.Value == 1)
            {
                if (time.HasValue)
                {

                    return time.Value.ToString("yyyy-MM-dd HH:mm");
                }
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// 查询条件改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cboFitter_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindData();
        }

        #region 搜索功能
        void StopCheckSearch()
        {
            // The handler is unhooked before the text is cleared, so clearing does not start a
            // search.
            this.tbSearch.TextChanged -= TbSearch_TextChanged;

            this.tbSearch.Text = string.Empty;
        }

        void StartCheckSearch()
        {
            // Removing before adding keeps exactly one subscription, even when this is called more
            // than once.
            this.tbSearch.TextChanged -= TbSearch_TextChanged;
            this.tbSearch.TextChanged += TbSearch_TextChanged;
        }

        /// <summary>
        /// Each keystroke resets the one-shot timer to fire once, 1000 ms later. Typing faster than
        /// that delays the search until the user pauses.
        /// </summary>
        void TbSearch_TextChanged(object sender, EventArgs e)
        {
            _searchText = tbSearch.Text.Trim();

            CreateTimer();
            timer.Change(1000, -1);
        }

        void CreateTimer()
        {
            if (timer == null)
            {
                TimerCallback callback = KeepAliveTick;

                timer = new System.Threading.Timer(callback, null, Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Runs on a timer thread and hands the search off to a task. It passes the text current at
        /// firing time.
        /// </summary>
        private void KeepAliveTick(object state)
        {
            Task.Factory.StartNew(() => SearchValue(_searchText));
        }

        /// <summary>
        /// 搜索值
        /// </summary>
        /// <param name="searchValue"></param>
        void SearchValue(string searchValue)
        {
            //清空行
            this.Invoke(new Action(() =>
            {
                dgvDocument.Rows.Clear();
            }));

            // Iterates a copy so that changes to _docItems during the search do not break the
            // loop.
            foreach (var item in _docItems.ToList())
            {
                if (searchValue != _searchText)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(item.TITLE))
                {
                    continue;
                }

                if (item.TITLE.Contains(searchValue))
                {
                    bool canUpload = CheckCanUpload(item);

                    this.Invoke(new Action(() => AddData(item, canUpload)));
                }
            }
        }
        #endregion
    }
}
