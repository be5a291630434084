/*
 * Backs a group file-sharing window. It loads the group's shared file list either through an XMPP
 * request (chat groups) or from a web service (project groups), and keeps a master list plus a
 * filtered, sorted copy bound to the view. Downloads, deletions and uploads go through the shared
 * download and upload proxy singletons. The constructors wire the commands and subscribe to proxy
 * events, and results from those events arrive asynchronously and are merged back into the lists,
 * with rebuilds of the bound list marshalled to the UI thread. Selection counts, the all-checked
 * flag and a two-second bubble message are recomputed after each change, while confirmation
 * dialogs go to the ShowDialogCompleted callback that the host must supply.
 */
using CommonJson;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.Common.Receive;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.FileProxy;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.Services;
using WelriLix.ViewModels.Common;

namespace WelriLix.mvc.ViewModel
{
    /// <summary>
    /// View model for one group's shared files, identified by targetId. Both the bound file list
    /// and the upload list live here, and every item command receives the row model it acts on as
    /// its parameter.
    /// </summary>
    public class GroupFileShareViewModel : ViewModelBase
    {
        /// <summary>
        /// Set to FileDownloadProxy.Instance in RegistDownloadEvent; every download, status lookup,
        /// local delete and cancel goes through this shared instance.
        /// </summary>
        private FileDownloadProxy fileDownloadProxy;

        /// <summary>
        /// Set to FileUploadProxy.Instance in RegistUploadEvent; uploads, retries, cancels and
        /// record clearing go through it.
        /// </summary>
        private FileUploadProxy fileUploadProxy;

        /// <summary>
        /// Group id used for loading, downloading and uploading; upload status events whose
        /// TargetId differs from it are ignored.
        /// </summary>
        private string targetId;

        /// <summary>
        /// Master list of every file loaded for the group. Searches start from it, and FileItems is
        /// rebuilt from a filtered, sorted copy, so both lists hold the same object instances.
        /// </summary>
        private List<FileShareDownloadItemModel> lstFileItems;

        /// <summary>
        /// Displayed subset of lstFileItems in the current sort order. Because the rows are shared
        /// objects, a status or checkbox change on a row shows wherever it is listed.
        /// </summary>
        private ObservableCollection<FileShareDownloadItemModel> fileItems;

        /// <summary>
        /// Upload rows, both new ones and failed ones loaded from stored records; the constructors
        /// group its default view by FileTime.
        /// </summary>
        private ObservableCollection<FileShareUploadItemModel> uploadFileItems;

        private int totalCount;

        private int selectCount;

        /// <summary>
        /// True only when at least one row is displayed and every displayed row is checked, as
        /// computed in GetSelectCount.
        /// </summary>
        private bool isAllChecked;

        /// <summary>
        /// When true the list is narrowed to rows whose UserNo equals the current user's number;
        /// typing a search clears it.
        /// </summary>
        private bool isSelfChecked;

        /// <summary>
        /// Current sort order; FileCompare decides the next order by comparing against it, and Sort
        /// writes it through the property.
        /// </summary>
        private ShareFileCompareType fileCompareType;

        /// <summary>
        /// Read by ShowSelfCommand when restoring the full list; SearchTextChanged filters with its
        /// own argument and does not write this field.
        /// </summary>
        private string searchText;

        /// <summary>
        /// Admins may delete any checked file; other users only files whose UserNo matches theirs.
        /// </summary>
        private bool isAdmin;

        /// <summary>
        /// True when at least one displayed row is checked, recomputed in GetSelectCount.
        /// </summary>
        private bool isDownloadValid;

        private bool isShowBubble;

        private string bubbleStr;

        /// <summary>
        /// Mirrors whether lstUploadFileId holds any id, refreshed by CheckIsHaveFileUploading.
        /// </summary>
        private bool isUploading;

        /// <summary>
        /// Bubble text shown after a download is started, assigned in the static constructor.
        /// </summary>
        private static string fileDownloadMessageStr;

        /// <summary>
        /// True for chat groups, which load over XMPP and track uploader numbers; false for project
        /// groups, which load from the web service.
        /// </summary>
        private bool isShowUpload;

        /// <summary>
        /// Dialog callback: the second argument is true when a yes/no answer is wanted, and the
        /// returned bool is that answer. It must be assigned before any dialog is shown, or
        /// invoking the null delegate throws NullReferenceException.
        /// </summary>
        public ShowDialogHandel ShowDialogCompleted;

        /// <summary>
        /// One-shot timer that hides the bubble; created lazily by CreateTimer and rearmed by each
        /// BubbleShowMessage.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Set on the first LoadErrorUpload call so stored upload records are read at most once per
        /// instance.
        /// </summary>
        private bool isLoadErrorUpload;

        /// <summary>
        /// Ids of uploads currently in flight: added when the proxy reports StartUpload, removed on
        /// fail, success or cancel, and removed by RemoveUpload.
        /// </summary>
        private List<string> lstUploadFileId;

        /// <summary>
        /// Unlike the other properties, its setter raises PropertyChanged even when the value is
        /// unchanged.
        /// </summary>
        public bool IsShowUpload
        {
            get
            {
                return this.isShowUpload;
            }
            set
            {
                this.isShowUpload = value;
                base.RaisePropertyChanged<bool>(() => this.IsShowUpload);
            }
        }

        public bool IsUploading
        {
            get
            {
                return this.isUploading;
            }
            set
            {
                bool flag = this.isUploading == value;
                if (!flag)
                {
                    this.isUploading = value;
                    base.RaisePropertyChanged("IsUploading");
                }
            }
        }

        public string BubbleStr
        {
            get
            {
                return this.bubbleStr;
            }
            set
            {
                bool flag = this.bubbleStr == value;
                if (!flag)
                {
                    this.bubbleStr = value;
                    base.RaisePropertyChanged("BubbleStr");
                }
            }
        }

        public bool IsShowBubble
        {
            get
            {
                return this.isShowBubble;
            }
            set
            {
                bool flag = this.isShowBubble == value;
                if (!flag)
                {
                    this.isShowBubble = value;
                    base.RaisePropertyChanged("IsShowBubble");
                }
            }
        }

        public bool IsDownloadValid
        {
            get
            {
                return this.isDownloadValid;
            }
            set
            {
                bool flag = this.isDownloadValid == value;
                if (!flag)
                {
                    this.isDownloadValid = value;
                    base.RaisePropertyChanged("IsDownloadValid");
                }
            }
        }

        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            set
            {
                bool flag = this.searchText == value;
                if (!flag)
                {
                    this.searchText = value;
                    base.RaisePropertyChanged("SearchText");
                }
            }
        }

        public ShareFileCompareType FileCompareType
        {
            get
            {
                return this.fileCompareType;
            }
            set
            {
                bool flag = this.fileCompareType == value;
                if (!flag)
                {
                    this.fileCompareType = value;
                    base.RaisePropertyChanged("FileCompareType");
                }
            }
        }

        public ObservableCollection<FileShareDownloadItemModel> FileItems
        {
            get
            {
                return this.fileItems;
            }
            set
            {
                bool flag = object.ReferenceEquals(this.fileItems, value);
                if (!flag)
                {
                    this.fileItems = value;
                    base.RaisePropertyChanged("FileItems");
                }
            }
        }

        public ObservableCollection<FileShareUploadItemModel> UploadFileItems
        {
            get
            {
                return this.uploadFileItems;
            }
            set
            {
                bool flag = object.ReferenceEquals(this.uploadFileItems, value);
                if (!flag)
                {
                    this.uploadFileItems = value;
                    base.RaisePropertyChanged("UploadFileItems");
                }
            }
        }

        public int TotalCount
        {
            get
            {
                return this.totalCount;
            }
            set
            {
                bool flag = this.totalCount == value;
                if (!flag)
                {
                    this.totalCount = value;
                    base.RaisePropertyChanged("TotalCount");
                }
            }
        }

        public int SelectCount
        {
            get
            {
                return this.selectCount;
            }
            set
            {
                bool flag = this.selectCount == value;
                if (!flag)
                {
                    this.selectCount = value;
                    base.RaisePropertyChanged("SelectCount");
                }
            }
        }

        public bool IsAllChecked
        {
            get
            {
                return this.isAllChecked;
            }
            set
            {
                bool flag = this.isAllChecked == value;
                if (!flag)
                {
                    this.isAllChecked = value;
                    base.RaisePropertyChanged("IsAllChecked");
                }
            }
        }

        public bool IsSelfChecked
        {
            get
            {
                return this.isSelfChecked;
            }
            set
            {
                bool flag = this.isSelfChecked == value;
                if (!flag)
                {
                    this.isSelfChecked = value;
                    base.RaisePropertyChanged("IsSelfChecked");
                }
            }
        }

        /// <summary>
        /// All commands are created in RegistCommand; item commands receive the clicked row model
        /// as their parameter.
        /// </summary>
        public ICommand SaveAsCommand { get; set; }

        public ICommand DownloadCommand { get; set; }

        public ICommand OpenDirCommand { get; set; }

        public ICommand OpenFileCommand { get; set; }

        public ICommand CancelFailStatusCommand { get; set; }

        public ICommand ReTryDownloadCommand { get; set; }

        public ICommand CancelDownloadCommand { get; set; }

        public ICommand CheckAllCommand { get; set; }

        public ICommand ItemCheckCommand { get; set; }

        public ICommand DownloadSelectCommand { get; set; }

        public ICommand DeleteSelectCommand { get; set; }

        public ICommand ShowSelfFileCommand { get; set; }

        public ICommand FileCompareCommand { get; set; }

        public ICommand UploadFileCommand { get; set; }

        public ICommand ShowUploadCommand { get; set; }

        public ICommand RemoveUploadCommand { get; set; }

        public ICommand RetryUploadCommand { get; set; }

        /// <summary>
        /// Chat-group constructor. isUserGroup selects the XMPP list and upload handling. It does
        /// not load anything itself, so the caller must call Init afterwards.
        /// </summary>
        public GroupFileShareViewModel(string targetId, bool isAdmin, bool isUserGroup = true)
        {
            this.isShowUpload = isUserGroup;
            this.targetId = targetId;
            this.isAdmin = isAdmin;
            this.fileCompareType = ShareFileCompareType.UploadTimeDown;
            this.lstFileItems = new List<FileShareDownloadItemModel>();
            this.fileItems = new ObservableCollection<FileShareDownloadItemModel>();
            this.uploadFileItems = new ObservableCollection<FileShareUploadItemModel>();
            // The grouping is added before any item is inserted so upload rows picked in the same
            // batch appear under one FileTime header.
            CollectionViewSource.GetDefaultView(this.uploadFileItems).GroupDescriptions.Add(new PropertyGroupDescription("FileTime"));
            this.lstUploadFileId = new List<string>();
            this.RegistCommand();
            this.RegistDownloadEvent();
            this.RegistUploadEvent();
        }

        /// <summary>
        /// Project-group constructor. isShowUpload and isAdmin keep their false defaults, so the
        /// list comes from the web service, deletion is limited to the user's own files, and Init
        /// runs at once.
        /// </summary>
        public GroupFileShareViewModel(string pid)
        {
            this.targetId = pid;
            this.fileCompareType = ShareFileCompareType.UploadTimeDown;
            this.lstFileItems = new List<FileShareDownloadItemModel>();
            this.fileItems = new ObservableCollection<FileShareDownloadItemModel>();
            this.uploadFileItems = new ObservableCollection<FileShareUploadItemModel>();
            CollectionViewSource.GetDefaultView(this.uploadFileItems).GroupDescriptions.Add(new PropertyGroupDescription("FileTime"));
            this.lstUploadFileId = new List<string>();
            this.RegistCommand();
            this.RegistDownloadEvent();
            this.RegistUploadEvent();
            this.Init();
        }

        /// <summary>
        /// Binds each command to its handler; RelayCommand&lt;T&gt; passes the command parameter
        /// straight through.
        /// </summary>
        private void RegistCommand()
        {
            this.SaveAsCommand = new RelayCommand<FileShareDownloadItemModel>(new Action<FileShareDownloadItemModel>(this.SaveAs));
            this.DownloadCommand = new RelayCommand<FileShareDownloadItemModel>(new Action<FileShareDownloadItemModel>(this.Download));
            this.OpenDirCommand = new RelayCommand<FileShareDownloadItemModel>(new Action<FileShareDownloadItemModel>(this.OpenDir));
            this.OpenFileCommand = new RelayCommand<FileShareDownloadItemModel>(new Action<FileShareDownloadItemModel>(this.OpenFile));
            this.CancelFailStatusCommand = new RelayCommand<FileShareDownloadItemModel>(new Action<FileShareDownloadItemModel>(this.CancelFailStatus));
            this.ReTryDownloadCommand = new RelayCommand<FileShareDownloadItemModel>(new Action<FileShareDownloadItemModel>(this.ReTryDownload));
            this.CancelDownloadCommand = new RelayCommand<FileShareDownloadItemModel>(new Action<FileShareDownloadItemModel>(this.CancelDownload));
            this.CheckAllCommand = new RelayCommand<bool>(new Action<bool>(this.CheckAll));
            this.ItemCheckCommand = new RelayCommand<FileShareDownloadItemModel>(new Action<FileShareDownloadItemModel>(this.ItemCheck));
            this.DownloadSelectCommand = new RelayCommand(new Action(this.DownloadSelect));
            this.DeleteSelectCommand = new RelayCommand(new Action(this.DeleteSelect));
            this.ShowSelfFileCommand = new RelayCommand(new Action(this.ShowSelfCommand));
            this.FileCompareCommand = new RelayCommand<string>(new Action<string>(this.FileCompare));
            this.UploadFileCommand = new RelayCommand(new Action(this.UploadFile));
            this.ShowUploadCommand = new RelayCommand(new Action(this.ShowUpload));
            this.RetryUploadCommand = new RelayCommand<FileShareUploadItemModel>(new Action<FileShareUploadItemModel>(this.RetryUpload));
            this.RemoveUploadCommand = new RelayCommand<FileShareUploadItemModel>(new Action<FileShareUploadItemModel>(this.RemoveUpload));
        }

        /// <summary>
        /// When the self filter is on, narrows the rows currently shown, which may already be
        /// search-filtered, to the current user's uploads and keeps their order. When it is off,
        /// rebuilds from the master list with SearchText and the current sort.
        /// </summary>
        private void ShowSelfCommand()
        {
            bool flag = this.isSelfChecked;
            if (flag)
            {
                ObservableCollection<FileShareDownloadItemModel> obsModel = this.fileItems;
                // A snapshot is needed because fileItems is cleared before the loop refills it.
                List<FileShareDownloadItemModel> lstModel = obsModel.ToList<FileShareDownloadItemModel>();
                this.fileItems.Clear();
                string uid = UserProxy.Instance.CurrentUserNo;
                foreach (FileShareDownloadItemModel item in lstModel)
                {
                    bool flag2 = item.UserNo != uid;
                    if (!flag2)
                    {
                        this.fileItems.Add(item);
                    }
                }
                this.GetTotalCount();
                this.GetSelectCount();
            }
            else
            {
                this.SearchInfo(this.searchText, this.fileCompareType);
            }
        }

        /// <summary>
        /// Asks for confirmation, then removes every checked row the user may delete. Removal from
        /// both lists happens locally before the background server calls, and the result is
        /// reported as one bubble or one dialog.
        /// </summary>
        private void DeleteSelect()
        {
            bool flag = this.selectCount == 0;
            if (!flag)
            {
                string str = "确定要删除共享文件吗？";
                bool flag2 = this.ShowDialogResult(str);
                if (flag2)
                {
                    ObservableCollection<FileShareDownloadItemModel> obsModel = this.fileItems;
                    List<FileShareDownloadItemModel> lstModel = obsModel.ToList<FileShareDownloadItemModel>();
                    int totalCount = 0;
                    int deleteCount = 0;
                    string uid = UserProxy.Instance.CurrentUserNo;
                    List<string> lstFileIds = new List<string>();
                    // Example: five rows are checked and a non-admin uploaded three of them, so
                    // totalCount is 5, deleteCount is 3, and only those three ids are sent for
                    // deletion.
                    foreach (FileShareDownloadItemModel item in lstModel)
                    {
                        bool isChecked = item.IsChecked;
                        if (isChecked)
                        {
                            totalCount++;
                            bool flag3 = false;
                            bool flag4 = this.isAdmin;
                            if (flag4)
                            {
                                flag3 = true;
                            }
                            else
                            {
                                bool flag5 = item.UserNo == uid;
                                if (flag5)
                                {
                                    flag3 = true;
                                }
                            }
                            bool flag6 = flag3;
                            if (flag6)
                            {
                                deleteCount++;
                                lstFileIds.Add(item.FileId);
                                // Removal from the master list as well keeps the rows from coming
                                // back on a later search or sort.
                                this.lstFileItems.Remove(item);
                                this.fileItems.Remove(item);
                            }
                        }
                    }
                    bool flag7 = totalCount <= 0;
                    if (!flag7)
                    {
                        this.GetTotalCount();
                        this.GetSelectCount();
                        // Starts the deletions without waiting; the dialog below reports only the
                        // permission outcome, not the server result.
                        this.DeleteFile(lstFileIds);
                        bool flag8 = totalCount == deleteCount;
                        if (flag8)
                        {
                            str = "删除成功！";
                            this.BubbleShowMessage(str);
                        }
                        else
                        {
                            // With the example above this reports 5 selected, 3 deleted and 2
                            // failed for lack of permission.
                            str = $"共选择{totalCount}个文件，成功删除{deleteCount}个，失败{totalCount - deleteCount}个\r\n失败原因：你没有删除权限！";
                            this.ShowDialog(str);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes each id from the proxy's local download records and sends an XMPP delete request
        /// for it, all on a thread-pool task. An empty list starts no task.
        /// </summary>
        private void DeleteFile(List<string> fileIds)
        {
            bool flag = !fileIds.Any<string>();
            if (!flag)
            {
                Task.Factory.StartNew(delegate ()
                {
                    foreach (string fileId in fileIds)
                    {
                        this.fileDownloadProxy.DeleteFile(fileId);
                        XMPPServerProxy.Instance.DeleteGroupShareFile(fileId, delegate (XmppIqReturnEventArgs arg)
                        {
                            IqReceiveStatus status = arg.Status;
                        });
                    }
                    Thread.Sleep(50);
                });
            }
        }

        /// <summary>
        /// Starts a download for every checked displayed row into ChatProcess2.FileSaveDir. The
        /// bubble appears only when at least one row was checked.
        /// </summary>
        private void DownloadSelect()
        {
            ObservableCollection<FileShareDownloadItemModel> obsModel = this.fileItems;
            List<FileShareDownloadItemModel> lstModel = obsModel.ToList<FileShareDownloadItemModel>();
            bool flag3 = false;
            foreach (FileShareDownloadItemModel item in lstModel)
            {
                bool isChecked = item.IsChecked;
                if (isChecked)
                {
                    this.DownloadFile(item, ChatProcess2.FileSaveDir);
                    flag3 = true;
                }
            }
            bool flag4 = flag3;
            if (flag4)
            {
                this.BubbleShowMessage(fileDownloadMessageStr);
            }
        }

        /// <summary>
        /// The checkbox binding has already toggled the row, so only the counts and the all-checked
        /// flag need recomputing.
        /// </summary>
        private void ItemCheck(FileShareDownloadItemModel obj)
        {
            this.GetSelectCount();
        }

        /// <summary>
        /// Sets every displayed row to the given state; rows hidden by a search keep their checkbox
        /// value.
        /// </summary>
        private void CheckAll(bool isChecked)
        {
            ObservableCollection<FileShareDownloadItemModel> obsModel = this.fileItems;
            List<FileShareDownloadItemModel> lstModel = obsModel.ToList<FileShareDownloadItemModel>();
            foreach (FileShareDownloadItemModel item in lstModel)
            {
                item.IsChecked = isChecked;
            }
            this.GetSelectCount();
        }

        /// <summary>
        /// Offers a save dialog filtered to the file's extension; for "report.pdf" the extension is
        /// "pdf" and the filter is "pdf文件|*.pdf". On OK the chosen folder is remembered in
        /// SaveAsDir with a trailing backslash and the download starts to the chosen path.
        /// </summary>
        private void SaveAs(FileShareDownloadItemModel info)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            string extension = (Path.GetExtension(info.FileName) ?? string.Empty).TrimStart('.');
            saveFileDialog.DefaultExt = extension;
            saveFileDialog.Filter = extension + "文件|*." + extension;
            saveFileDialog.FileName = info.FileName;
            saveFileDialog.OverwritePrompt = true;
            saveFileDialog.InitialDirectory = this.fileDownloadProxy.SaveAsDir;
            bool? showDialog = saveFileDialog.ShowDialog();
            bool flag = showDialog == true;
            if (flag)
            {
                // The trailing backslash matches how DownloadFile concatenates a directory with a
                // file name.
                string path = Path.GetDirectoryName(saveFileDialog.FileName) + "\\";
                this.fileDownloadProxy.SaveAsDir = path;
                this.DownloadSaveFile(info, saveFileDialog.FileName);
                this.BubbleShowMessage(fileDownloadMessageStr);
            }
        }

        /// <summary>
        /// Passes the user's chosen path through the proxy's GetFileName with false, where
        /// DownloadFile passes true, and then downloads to the returned name.
        /// </summary>
        private void DownloadSaveFile(FileShareDownloadItemModel info, string fileName)
        {
            fileName = this.fileDownloadProxy.GetFileName(fileName, false);
            this.Download(info, fileName);
        }

        /// <summary>
        /// Builds the target by plain concatenation, so dir must already end with a separator.
        /// Example: "D:\Files\" plus "a:b.txt" becomes "D:\Files\a_b.txt" before the proxy's
        /// GetFileName adjusts it.
        /// </summary>
        private void DownloadFile(FileShareDownloadItemModel info, string dir)
        {
            string fn = dir + GetLocalFileName(info.FileName);
            fn = this.fileDownloadProxy.GetFileName(fn, true);
            this.Download(info, fn);
        }

        /// <summary>
        /// Replaces every character Path.GetInvalidFileNameChars reports with '_'. A name that is
        /// empty or made only of dots and spaces gets a leading '_', so null becomes "_" and ".."
        /// becomes "_..".
        /// </summary>
        private static string GetLocalFileName(string fileName)
        {
            string name = fileName ?? string.Empty;
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            if (name.Trim('.', ' ').Length == 0)
            {
                name = "_" + name;
            }
            return name;
        }

        /// <summary>
        /// Records the target path and resets progress before asking the proxy to download, then
        /// shows whatever status the proxy returns. The last flag is true exactly when the window
        /// is a project group.
        /// </summary>
        private void Download(FileShareDownloadItemModel info, string fileName)
        {
            info.FilePath = fileName;
            info.Progress = 0;
            FileDownloadStatus status = this.fileDownloadProxy.DownloadFile(info.FileId, info.FileName, fileName, info.FileSize, this.targetId, !this.IsShowUpload, null);
            info.Status = status;
        }

        /// <summary>
        /// Downloads to the proxy's default directory and shows the bubble; used both by the row's
        /// download button and by retry.
        /// </summary>
        private void Download(FileShareDownloadItemModel info)
        {
            this.DownloadFile(info, this.fileDownloadProxy.DefaultDownloadDir);
            this.BubbleShowMessage(fileDownloadMessageStr);
        }

        /// <summary>
        /// Opens Explorer with "/select," so the folder opens with the file highlighted; the quotes
        /// keep paths with spaces intact. If the file is gone, the user is told and the proxy is
        /// notified through FileNotFound.
        /// </summary>
        private void OpenDir(FileShareDownloadItemModel info)
        {
            string fileName = info.FilePath;
            bool flag = File.Exists(fileName);
            if (flag)
            {
                // Example argument: /select,"D:\Files\a b.txt".
                string arg = $"/select,\"{fileName}\"";
                Process.Start("Explorer", arg);
            }
            else
            {
                this.ShowDialog("文件已删除或者移除，请重新下载！");
                this.fileDownloadProxy.FileNotFound(info.FileId);
            }
        }

        /// <summary>
        /// Process.Start with a file path opens it in its associated application. A missing file is
        /// handled the same way as in OpenDir.
        /// </summary>
        private void OpenFile(FileShareDownloadItemModel info)
        {
            string fileName = info.FilePath;
            bool flag = File.Exists(fileName);
            if (flag)
            {
                Process.Start(fileName);
            }
            else
            {
                this.ShowDialog("文件已删除或者移除，请重新下载！");
                this.fileDownloadProxy.FileNotFound(info.FileId);
            }
        }

        /// <summary>
        /// Only tells the proxy to reset the status to NotDownload; the row changes when the proxy
        /// reports the new status through FileDownloadStatusChanged.
        /// </summary>
        private void CancelFailStatus(FileShareDownloadItemModel info)
        {
            this.fileDownloadProxy.UpdateStatus(info.FileId, FileDownloadStatus.NotDownload);
        }

        private void ReTryDownload(FileShareDownloadItemModel info)
        {
            this.Download(info);
        }

        private void CancelDownload(FileShareDownloadItemModel info)
        {
            this.fileDownloadProxy.CancelDownload(info.FileId);
        }

        /// <summary>
        /// Public entry that loads the group's file list; the pid constructor calls it, and users
        /// of the other constructor must call it themselves.
        /// </summary>
        public void Init()
        {
            this.ReadGroupFileInfo();
        }

        /// <summary>
        /// Loads the file list on one of two paths, and both end in ShowGroupFileInfo with a list
        /// of GroupFileModel. Project groups query the web service on a thread-pool task; chat
        /// groups ask the XMPP server and receive the list in the callback.
        /// </summary>
        private void ReadGroupFileInfo()
        {
            bool flag = !this.isShowUpload;
            if (flag)
            {
                // The project path identifies the user by ThirdUserNo rather than CurrentUserNo.
                string uid = UserProxy.Instance.ThirdUserNo;
                GroupInfoModelBase projectInfo = GroupFactory.GetGroupModel(this.targetId);
                // No group model means nothing is loaded; the failure is only logged.
                if (projectInfo == null)
                {
                    LogHelper.WriteLog(base.GetType(), "【读取群文件信息】字符串分割异常！");
                }
                else
                {
                    Task.Factory.StartNew(delegate ()
                    {
                        CommonService service = new CommonService();
                        // The project id is the second '_'-separated part of the group name, so
                        // the name must contain at least one '_'.
                        string jsonResult = service.GetProjectFiles(projectInfo.GroupName.Split(new char[]
                        {
                    '_'
                        })[1], uid);
                        GroupFileShareViewModel.Json_ProjectFile revModel = new GroupFileShareViewModel.Json_ProjectFile();
                        try
                        {
                            // A parse failure is logged and the task returns, leaving the current
                            // list unchanged.
                            revModel = jsonResult.JsonDeserializeObject<GroupFileShareViewModel.Json_ProjectFile>();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog(base.GetType(), "【解析出错，方法：ReadGroupFileInfo】错误信息" + ex?.ToString());
                            return;
                        }
                        // Only Status 0 with a non-null Result counts as success; anything else is
                        // logged with the raw response.
                        bool flag2 = revModel != null && revModel.Result != null && revModel.Status == 0;
                        if (flag2)
                        {
                            List<GroupFileModel> lstModel = new List<GroupFileModel>();
                            revModel.Result.ForEach(delegate (GroupFileShareViewModel.ProjectFileItem M)
                            {
                                GroupFileModel model = new GroupFileModel();
                                model.FileId = M.fastId;
                                model.FileName = M.name;
                                // The size is kept as text here and multiplied by 1024 in
                                // ShowGroupFileInfo.
                                model.FileSize = M.size.ToString();
                                DateTime uploadTime = default(DateTime);
                                DateTime.TryParse(M.uploadTime, out uploadTime);
                                // The timestamp becomes milliseconds since local-time 1970-01-01,
                                // because a tick is 100 ns and 10,000 ticks make 1 ms. Example: an
                                // upload one second after that base gives 10,000,000 ticks and so
                                // "1000". An unparsable uploadTime leaves DateTime's default
                                // value.
                                DateTime baseTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                                model.UploadTime = ((uploadTime.Ticks - baseTime.Ticks) / 10000L).ToString();
                                model.UserName = M.uploadRsglSysUserName;
                                lstModel.Add(model);
                            });
                            // Runs on the worker thread; only the final rebuild of FileItems is
                            // marshalled to the UI thread inside Sort.
                            this.ShowGroupFileInfo(lstModel);
                        }
                        else
                        {
                            LogHelper.WriteLog(base.GetType(), "【读取群文件信息接口出错】返回信息：" + jsonResult);
                        }
                    });
                }
            }
            else
            {
                // Only a Success reply with a non-null UserState updates the list. The 'as' cast
                // gives null for any other type, and ShowGroupFileInfo then shows an empty list.
                XMPPServerProxy.Instance.GetGroupShareFileList(this.targetId, delegate (XmppIqReturnEventArgs arg)
                {
                    bool flag3 = arg.Status == IqReceiveStatus.Success;
                    if (flag3)
                    {
                        bool flag4 = arg.UserState == null;
                        if (!flag4)
                        {
                            List<GroupFileModel> lstModel = arg.UserState as List<GroupFileModel>;
                            this.ShowGroupFileInfo(lstModel);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Replaces the master list with the given files and reads each file's saved download
        /// state. It then always resets the view to no search filter and newest first; a null or
        /// empty list clears everything.
        /// </summary>
        private void ShowGroupFileInfo(List<GroupFileModel> items)
        {
            this.lstFileItems.Clear();
            bool flag = items != null && items.Any<GroupFileModel>();
            if (flag)
            {
                foreach (GroupFileModel item in items)
                {
                    FileShareDownloadItemModel info = new FileShareDownloadItemModel();
                    info.FileName = item.FileName;
                    // FileSize arrives as text and is multiplied by 1024, so "20" becomes 20480;
                    // Convert.ToInt64 throws on non-numeric text.
                    info.FileSize = Convert.ToInt64(item.FileSize) * 1024L;
                    info.IsChecked = false;
                    info.UploadTime = Convert.ToInt64(item.UploadTime);
                    DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    // UploadTime is read as milliseconds since 1970-01-01 UTC and shown in local
                    // time, so 0 displays as the local equivalent of midnight UTC on that date.
                    info.FileTime = dtStart.AddMilliseconds((double)info.UploadTime).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
                    bool isShowUpload = this.IsShowUpload;
                    if (isShowUpload)
                    {
                        info.UserNo = item.UserNo;
                        // Chat groups resolve the uploader's name from the local user directory
                        // and fall back to "未知" when the number is unknown; project groups use the
                        // name sent by the service.
                        User user = UserProxy.Instance.GetUserBy(item.UserNo);
                        if (user != null)
                        {
                            info.UploadName = user.UserName;
                        }
                        else
                        {
                            info.UploadName = "未知";
                        }
                    }
                    else
                    {
                        info.UploadName = item.UserName;
                    }
                    info.FileId = item.FileId;
                    // Restores each file's earlier download state and local path from the proxy,
                    // so completed downloads can be opened straight away.
                    DownloadArg arg = this.fileDownloadProxy.GetFileDownloadStatus(info.FileId);
                    info.Status = arg.FileDownloadStatus;
                    info.FilePath = arg.FileName;
                    this.lstFileItems.Add(info);
                }
            }
            this.SearchInfo(string.Empty, ShareFileCompareType.UploadTimeDown);
        }

        /// <summary>
        /// Clears the self-only filter and always resets to newest first, dropping any column sort
        /// the user picked.
        /// </summary>
        public void SearchTextChanged(string text)
        {
            this.IsSelfChecked = false;
            this.SearchInfo(text, ShareFileCompareType.UploadTimeDown);
        }

        /// <summary>
        /// Filters the master list with a case-sensitive string.Contains on FileName; null or empty
        /// text keeps every file. The result is handed to Sort, which also publishes it.
        /// </summary>
        private void SearchInfo(string text, ShareFileCompareType compareType = ShareFileCompareType.UploadTimeDown)
        {
            List<FileShareDownloadItemModel> lstSearch = (from m in this.lstFileItems
                                                          where (!string.IsNullOrEmpty(text)) ? m.FileName.Contains(text) : true
                                                          select m).ToList<FileShareDownloadItemModel>();
            this.Sort(lstSearch, compareType);
        }

        /// <summary>
        /// Sorts the given list and republishes it as FileItems. In the descending cases the lambda
        /// parameters are declared as (b, a), which swaps the comparison, so sizes 10, 30, 20 sort
        /// to 30, 20, 10. The default case is newest first and TimeSort_Reverse oldest first;
        /// List.Sort is not stable, so equal keys may change order.
        /// </summary>
        private void Sort(List<FileShareDownloadItemModel> lstItems, ShareFileCompareType type)
        {
            this.FileCompareType = type;
            Comparison<FileShareDownloadItemModel> comparison;
            switch (type)
            {
                case ShareFileCompareType.FileSize_DownSort:
                    comparison = ((FileShareDownloadItemModel b, FileShareDownloadItemModel a) => a.FileSize.CompareTo(b.FileSize));
                    break;
                case ShareFileCompareType.FileSize_UpSort:
                    comparison = ((FileShareDownloadItemModel a, FileShareDownloadItemModel b) => a.FileSize.CompareTo(b.FileSize));
                    break;
                case ShareFileCompareType.UploadName_UpSort:
                    comparison = ((FileShareDownloadItemModel a, FileShareDownloadItemModel b) => a.UploadName.CompareTo(b.UploadName));
                    break;
                case ShareFileCompareType.UploadName_DownSort:
                    comparison = ((FileShareDownloadItemModel b, FileShareDownloadItemModel a) => a.UploadName.CompareTo(b.UploadName));
                    break;
                case ShareFileCompareType.TimeSort_Reverse:
                    comparison = ((FileShareDownloadItemModel a, FileShareDownloadItemModel b) => a.UploadTime.CompareTo(b.UploadTime));
                    break;
                default:
                    comparison = ((FileShareDownloadItemModel b, FileShareDownloadItemModel a) => a.UploadTime.CompareTo(b.UploadTime));
                    break;
            }
            lstItems.Sort(comparison);
            // Callers run on worker threads as well as the UI thread, so the bound collection is
            // rebuilt through the dispatcher. The counts are recomputed inside the same delegate
            // so they match the rebuilt list.
            DispatcherHelper.BeginInvoke(delegate
            {
                this.fileItems.Clear();
                foreach (FileShareDownloadItemModel item in lstItems)
                {
                    this.fileItems.Add(item);
                }
                this.GetTotalCount();
                this.GetSelectCount();
            });
        }

        /// <summary>
        /// Toggles the sort for a column header. Starting from newest first, "FileSize" gives
        /// FileSize_DownSort, a second click gives UpSort and a third gives DownSort again. Any
        /// name other than the two checked ones toggles the time order. Only the displayed rows are
        /// re-sorted, so the current search and self filter stay in effect.
        /// </summary>
        private void FileCompare(string compareName)
        {
            ShareFileCompareType compareType;
            if (compareName == "FileSize")
            {
                compareType = ((this.fileCompareType == ShareFileCompareType.FileSize_DownSort) ? ShareFileCompareType.FileSize_UpSort : ShareFileCompareType.FileSize_DownSort);
            }
            else if (compareName == "UploadName")
            {
                compareType = ((this.fileCompareType == ShareFileCompareType.UploadName_DownSort) ? ShareFileCompareType.UploadName_UpSort : ShareFileCompareType.UploadName_DownSort);
            }
            else
            {
                compareType = ((this.fileCompareType == ShareFileCompareType.UploadTimeDown) ? ShareFileCompareType.TimeSort_Reverse : ShareFileCompareType.UploadTimeDown);
            }
            ObservableCollection<FileShareDownloadItemModel> obsModel = this.fileItems;
            List<FileShareDownloadItemModel> lstModel = obsModel.ToList<FileShareDownloadItemModel>();
            this.Sort(lstModel, compareType);
        }

        /// <summary>
        /// Disables a pending timer and hides the bubble at once; calling it before any bubble was
        /// shown only hides.
        /// </summary>
        public void CloseBubble()
        {
            bool flag = this.timer != null;
            if (flag)
            {
                this.timer.Change(-1, -1);
            }
            this.KeepAliveTick(null);
        }

        /// <summary>
        /// Double-clicking a row opens a completed download, reports a download in progress, or
        /// asks the user to download first; anything that is not a row model is ignored.
        /// </summary>
        public void DoubleListItem(object obj)
        {
            bool flag = obj == null;
            if (!flag)
            {
                FileShareDownloadItemModel info = obj as FileShareDownloadItemModel;
                bool flag2 = info == null;
                if (!flag2)
                {
                    FileDownloadStatus status = info.Status;
                    if (status == FileDownloadStatus.StartDownload || status == FileDownloadStatus.Downloading)
                    {
                        this.BubbleShowMessage("文件下载中...");
                    }
                    else if (status == FileDownloadStatus.DownloadCompleted)
                    {
                        this.OpenFile(info);
                    }
                    else
                    {
                        this.BubbleShowMessage("请先下载文件后，再双击查看！");
                    }
                }
            }
        }

        /// <summary>
        /// Counts only displayed rows, not the master list.
        /// </summary>
        private void GetTotalCount()
        {
            this.TotalCount = this.fileItems.Count;
        }

        /// <summary>
        /// Uses the totalCount field, so GetTotalCount must run first for IsAllChecked to be right.
        /// Example: 3 rows with 3 checked sets IsAllChecked; 0 rows never does, even though 0
        /// equals 0.
        /// </summary>
        private void GetSelectCount()
        {
            this.SelectCount = (from m in this.fileItems
                                where m.IsChecked
                                select m).Count<FileShareDownloadItemModel>();
            bool flag = this.totalCount > 0 && this.totalCount == this.selectCount;
            if (flag)
            {
                this.IsAllChecked = true;
            }
            else
            {
                this.IsAllChecked = false;
            }
            this.IsDownloadValid = (this.selectCount > 0);
        }

        /// <summary>
        /// The proxy is a process-wide singleton, so this instance also receives events for other
        /// groups' files; those find no matching row and are ignored. Dispose removes these three
        /// handlers.
        /// </summary>
        private void RegistDownloadEvent()
        {
            this.fileDownloadProxy = FileDownloadProxy.Instance;
            this.fileDownloadProxy.DownloadCompleted += new HttpDownloadHelper.DownloadCompletedHandel(this.FileDownloadProxyOnDownloadCompleted);
            this.fileDownloadProxy.DownloadProgress += new HttpDownloadHelper.DownloadProgressHandel(this.FileDownloadProxyOnDownloadProgress);
            this.fileDownloadProxy.FileDownloadStatusChanged += new FileDownloadProxy.FileDownloadStatusChangedHandel(this.FileDownloadProxyOnFileStatusChanged);
        }

        /// <summary>
        /// Matches only displayed rows by FileId; a row hidden by a filter is not updated by this
        /// event.
        /// </summary>
        private void FileDownloadProxyOnFileStatusChanged(object sender, DownloadArg e)
        {
            FileShareDownloadItemModel find = (from m in this.fileItems
                                               where m.FileId == e.FileId
                                               select m).FirstOrDefault<FileShareDownloadItemModel>();
            bool flag = find == null;
            if (!flag)
            {
                find.Status = e.FileDownloadStatus;
            }
        }

        /// <summary>
        /// Progress is copied as reported; an unmatched FileId is ignored.
        /// </summary>
        private void FileDownloadProxyOnDownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            FileShareDownloadItemModel find = (from m in this.fileItems
                                               where m.FileId == e.FileId
                                               select m).FirstOrDefault<FileShareDownloadItemModel>();
            bool flag = find == null;
            if (!flag)
            {
                find.Progress = e.DownloadPercent;
            }
        }

        /// <summary>
        /// Handles failures only. A JSON hint whose "code" is "702" shows the file-deleted message.
        /// An unparsable hint falls through to the generic failure message, and an empty hint shows
        /// nothing.
        /// </summary>
        private void FileDownloadProxyOnDownloadCompleted(object sender, DownloadCompletedEventArgs e)
        {
            bool flag = e.Status == DownloadStatus.Failed;
            if (flag)
            {
                bool flag2 = string.IsNullOrEmpty(e.Hint);
                if (!flag2)
                {
                    try
                    {
                        JObject json = JObject.Parse(e.Hint);
                        bool flag3 = json.Value<string>("code") == "702";
                        if (flag3)
                        {
                            this.BubbleShowMessage("下载失败，文件已被删除！");
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    this.BubbleShowMessage("文件下载失败！");
                }
            }
        }

        /// <summary>
        /// Informational dialog; any return value from the callback is discarded.
        /// </summary>
        private void ShowDialog(string str)
        {
            this.ShowDialogCompleted(str, false);
        }

        /// <summary>
        /// Confirmation dialog; DeleteSelect and Close act only when this returns true.
        /// </summary>
        private bool ShowDialogResult(string str)
        {
            return this.ShowDialogCompleted(str, true);
        }

        /// <summary>
        /// Each call replaces the text and rearms the timer to fire once after 2000 ms, so the
        /// latest message stays up for two full seconds. The timer callback runs on a thread-pool
        /// thread.
        /// </summary>
        private void BubbleShowMessage(string str)
        {
            this.BubbleStr = str;
            this.CreateTimer();
            this.timer.Change(2000, -1);
            this.IsShowBubble = true;
        }

        /// <summary>
        /// The timer is created disabled, with -1 as both due time and period; only
        /// BubbleShowMessage arms it.
        /// </summary>
        private void CreateTimer()
        {
            bool flag = this.timer != null;
            if (!flag)
            {
                TimerCallback tc = new TimerCallback(this.KeepAliveTick);
                this.timer = new Timer(tc, null, -1, -1);
            }
        }

        /// <summary>
        /// Callback of the bubble timer, also called directly by CloseBubble; the state argument is
        /// not used.
        /// </summary>
        private void KeepAliveTick(object state)
        {
            this.IsShowBubble = false;
        }

        /// <summary>
        /// Opening the upload panel loads stored upload records the first time only.
        /// </summary>
        private void ShowUpload()
        {
            this.LoadErrorUpload();
        }

        /// <summary>
        /// Adds the stored upload records for this target as failed rows, once per instance. The
        /// flag is set before querying, so an empty or null result is not queried again. The
        /// records are sorted by comparing mtime strings in reverse, placing larger strings first.
        /// </summary>
        private void LoadErrorUpload()
        {
            bool flag = this.isLoadErrorUpload;
            if (!flag)
            {
                this.isLoadErrorUpload = true;
                List<fileInfoModel> lstFile = FileProxy.GetInstance().GetAllList(this.targetId, 10);
                bool flag2 = lstFile == null || !lstFile.Any<fileInfoModel>();
                if (!flag2)
                {
                    lstFile.Sort((fileInfoModel b, fileInfoModel a) => a.mtime.CompareTo(b.mtime));
                    foreach (fileInfoModel item in lstFile)
                    {
                        FileShareUploadItemModel info = new FileShareUploadItemModel();
                        info.FileId = item.fileId;
                        info.FileName = item.name;
                        info.FilePath = item.sourceUrl;
                        info.FileSize = Convert.ToInt64(item.size);
                        info.FileTime = item.mtime;
                        // Every stored record starts as UploadFail and keeps its original FileId,
                        // so RetryUpload resumes under the same id.
                        info.Status = FileUploadStatus.UploadFail;
                        this.uploadFileItems.Add(info);
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the window may close. With no uploads in flight it returns true without
        /// asking. Otherwise it asks, cancels every running upload on yes, and returns false on no
        /// so the host can keep the window open.
        /// </summary>
        public bool Close()
        {
            bool canClose = true;
            // A copy is taken so the id array passed to the proxy does not depend on later changes
            // to the list.
            List<string> lstId = this.lstUploadFileId.ToList<string>();
            bool flag = lstId.Any<string>();
            if (flag)
            {
                canClose = this.ShowDialogResult("正在上传文件，确定要删除关闭吗？");
                if (canClose)
                {
                    this.fileUploadProxy.CloseCancelUpload(lstId.ToArray());
                }
            }
            return canClose;
        }

        /// <summary>
        /// Called after every change to lstUploadFileId so IsUploading stays in step with it.
        /// </summary>
        private void CheckIsHaveFileUploading()
        {
            this.IsUploading = this.lstUploadFileId.Any<string>();
        }

        /// <summary>
        /// Drops the row, forgets its in-flight id, refreshes IsUploading and asks the proxy to
        /// clear its record of the file.
        /// </summary>
        private void RemoveUpload(FileShareUploadItemModel item)
        {
            bool flag = item == null;
            if (!flag)
            {
                this.uploadFileItems.Remove(item);
                this.lstUploadFileId.Remove(item.FileId);
                this.CheckIsHaveFileUploading();
                this.fileUploadProxy.ClearRecord(item.FileId);
            }
        }

        /// <summary>
        /// Resets the failure text to the default and resubmits with the row's existing FileId and
        /// FileTime, so later events match this row and it stays under its time group.
        /// </summary>
        private void RetryUpload(FileShareUploadItemModel item)
        {
            bool flag = item == null;
            if (!flag)
            {
                item.FailMessage = "上传失败！";
                this.fileUploadProxy.RetryUploadFile(item.FilePath, this.targetId, FileUserType.ShareGroup, item.FileTime, FileType.File, item.FileId, item.FileSize);
                this.BubbleShowMessage("文件上传中...");
            }
        }

        /// <summary>
        /// Lets the user pick several files and starts one upload per file. Stored failed records
        /// are loaded first so new rows, inserted at index 0, appear above them. All files from one
        /// pick share the same FileTime, so the view groups them together.
        /// </summary>
        private void UploadFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            bool? showDialog = openFileDialog.ShowDialog();
            bool flag = showDialog == true;
            if (flag)
            {
                string[] selectFiles = openFileDialog.FileNames;
                bool flag2 = selectFiles.Length == 0;
                if (!flag2)
                {
                    this.LoadErrorUpload();
                    string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    bool hasFile = false;
                    bool hasError = false;
                    string errorText = "文件大小超过1G限制!";
                    string[] array = selectFiles;
                    for (int i = 0; i < array.Length; i++)
                    {
                        string fileName = array[i];
                        bool canUpload = true;
                        FileShareUploadItemModel info = new FileShareUploadItemModel();
                        info.FileName = Path.GetFileName(fileName);
                        info.FilePath = fileName;
                        info.FileTime = now;
                        info.Status = FileUploadStatus.StartUpload;
                        FileInfo f = new FileInfo(fileName);
                        long size = f.Length;
                        // 1073741824 is 1024 × 1024 × 1024 bytes. A larger file still gets a row,
                        // marked SizeOutRange with the size message and no FileId, and it is not
                        // sent to the proxy.
                        bool flag3 = size > 1073741824L;
                        if (flag3)
                        {
                            info.Status = FileUploadStatus.SizeOutRange;
                            info.FailMessage = errorText;
                            canUpload = false;
                            hasError = true;
                        }
                        info.FileSize = size;
                        this.uploadFileItems.Insert(0, info);
                        bool flag4 = canUpload;
                        if (flag4)
                        {
                            // A fresh GUID is the id every later proxy event for this upload is
                            // matched on.
                            info.FileId = Guid.NewGuid().ToString();
                            this.fileUploadProxy.StartUploadFile(fileName, this.targetId, FileUserType.ShareGroup, FileType.File, now, info.FileId, size);
                            hasFile = true;
                        }
                    }
                    // The size message takes priority; if any picked file was too large, it is
                    // shown even when other files started uploading.
                    bool flag5 = hasError;
                    if (flag5)
                    {
                        this.BubbleShowMessage(errorText);
                    }
                    else
                    {
                        bool flag6 = hasFile;
                        if (flag6)
                        {
                            this.BubbleShowMessage("文件上传中...");
                        }
                    }
                }
            }
        }

        private void RegistUploadEvent()
        {
            this.fileUploadProxy = FileUploadProxy.Instance;
            this.fileUploadProxy.UploadCompleted += new HttpUploadHelper.UploadCompletedHandel(this.FileUploadProxyOnUploadCompleted);
            this.fileUploadProxy.UploadProgress += new HttpUploadHelper.UploadProgressHandel(this.FileUploadProxyOnUploadProgress);
            this.fileUploadProxy.FileUploadStatusChanged += new FileUploadProxy.FileUploadStatusChangedHandel(this.FileUploadProxyOnFileUploadStatusChanged);
        }

        /// <summary>
        /// Reacts to upload status from the shared proxy, ignoring other targets and unknown ids.
        /// It keeps the in-flight id list current, turns a successful upload into a new download
        /// row, and shows a bubble on success or failure.
        /// </summary>
        private void FileUploadProxyOnFileUploadStatusChanged(object sender, UploadArg arg)
        {
            bool flag = arg.TargetId != this.targetId;
            if (!flag)
            {
                FileShareUploadItemModel find = (from m in this.uploadFileItems
                                                 where m.FileId == arg.FileId
                                                 select m).FirstOrDefault<FileShareUploadItemModel>();
                bool flag2 = find == null;
                if (!flag2)
                {
                    find.Status = arg.FileUploadStatus;
                    FileUploadStatus fileUploadStatus = arg.FileUploadStatus;
                    // StartUpload adds the id; fail, success and cancel remove it, and other
                    // statuses leave the list alone.
                    if (fileUploadStatus == FileUploadStatus.StartUpload)
                    {
                        this.lstUploadFileId.Add(arg.FileId);
                        this.CheckIsHaveFileUploading();
                    }
                    else if (fileUploadStatus == FileUploadStatus.UploadFail || fileUploadStatus == FileUploadStatus.UploadSuccess || fileUploadStatus == FileUploadStatus.CancelUpload)
                    {
                        this.lstUploadFileId.Remove(arg.FileId);
                        this.CheckIsHaveFileUploading();
                    }
                    // On success the uploaded file is added from local data rather than by
                    // reloading from the server, with the current user as uploader and NotDownload
                    // as its status.
                    bool flag3 = arg.FileUploadStatus == FileUploadStatus.UploadSuccess;
                    if (flag3)
                    {
                        FileShareDownloadItemModel info = new FileShareDownloadItemModel();
                        info.FileId = find.FileId;
                        info.FileName = find.FileName;
                        info.FilePath = find.FilePath;
                        info.FileSize = find.FileSize;
                        info.FileTime = find.FileTime;
                        info.Status = FileDownloadStatus.NotDownload;
                        info.UserNo = UserProxy.Instance.CurrentUserNo;
                        info.UploadName = UserProxy.Instance.CurrentUser.UserName;
                        DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        // Milliseconds between the FileTime text and 1970-01-01, so "1970-01-01
                        // 00:00:01" gives 1000.
                        info.UploadTime = (long)Convert.ToDateTime(find.FileTime).Subtract(dtStart).TotalMilliseconds;
                        DispatcherHelper.BeginInvoke(delegate
                        {
                            // Inserted at the top of both lists on the UI thread whatever the
                            // current search or sort, then the counts are refreshed.
                            this.lstFileItems.Insert(0, info);
                            this.fileItems.Insert(0, info);
                            this.GetTotalCount();
                            this.GetSelectCount();
                        });
                    }
                    // Only fail and success produce a bubble; start and cancel are silent.
                    string tips = string.Empty;
                    FileUploadStatus fileUploadStatus3 = arg.FileUploadStatus;
                    FileUploadStatus fileUploadStatus4 = fileUploadStatus3;
                    if (fileUploadStatus4 != FileUploadStatus.UploadFail)
                    {
                        if (fileUploadStatus4 == FileUploadStatus.UploadSuccess)
                        {
                            tips = "文件上传成功！";
                        }
                    }
                    else
                    {
                        tips = "文件上传失败!";
                    }
                    bool flag4 = !string.IsNullOrEmpty(tips);
                    if (flag4)
                    {
                        this.BubbleShowMessage(tips);
                    }
                }
            }
        }

        /// <summary>
        /// Matches upload rows by FileId only, with no target check; unknown ids are ignored.
        /// </summary>
        private void FileUploadProxyOnUploadProgress(object sender, UploadProgressEventArgs e)
        {
            FileShareUploadItemModel find = (from m in this.uploadFileItems
                                             where m.FileId == e.FileId
                                             select m).FirstOrDefault<FileShareUploadItemModel>();
            bool flag = find == null;
            if (!flag)
            {
                find.Progress = e.UploadPercent;
            }
        }

        /// <summary>
        /// Only FileNotFound is handled here, by changing the row's failure text; the failed status
        /// itself arrives through FileUploadStatusChanged.
        /// </summary>
        private void FileUploadProxyOnUploadCompleted(object sender, UploadCompletedEventArgs e)
        {
            bool flag = e.Status == UploadStatus.FileNotFound;
            if (flag)
            {
                FileShareUploadItemModel find = (from m in this.uploadFileItems
                                                 where m.FileId == e.FileId
                                                 select m).FirstOrDefault<FileShareUploadItemModel>();
                bool flag2 = find == null;
                if (!flag2)
                {
                    find.FailMessage = "上传失败,文件不存在！";
                }
            }
        }

        /// <summary>
        /// Detaches the three download handlers from the shared proxy so it stops calling into this
        /// instance, then empties both file lists.
        /// </summary>
        public void Dispose()
        {
            bool flag = this.fileDownloadProxy != null;
            if (flag)
            {
                this.fileDownloadProxy.DownloadCompleted -= new HttpDownloadHelper.DownloadCompletedHandel(this.FileDownloadProxyOnDownloadCompleted);
                this.fileDownloadProxy.DownloadProgress -= new HttpDownloadHelper.DownloadProgressHandel(this.FileDownloadProxyOnDownloadProgress);
                this.fileDownloadProxy.FileDownloadStatusChanged -= new FileDownloadProxy.FileDownloadStatusChangedHandel(this.FileDownloadProxyOnFileStatusChanged);
            }
            this.lstFileItems.Clear();
            this.fileItems.Clear();
        }

        /// <summary>
        /// Sets the shared download bubble text once for all instances.
        /// </summary>
        static GroupFileShareViewModel()
        {
            GroupFileShareViewModel.fileDownloadMessageStr = "文件下载中...";
        }

        /// <summary>
        /// Row of the shared-file list. Status, Progress and IsChecked notify the view when
        /// changed; the other properties are plain, so changes made after binding are not pushed to
        /// the view.
        /// </summary>
        public class FileShareDownloadItemModel : ViewModelBase
        {
            private FileDownloadStatus status;

            private int progress;

            public string UserNo { get; set; }

            public string UploadName { get; set; }

            public FileDownloadStatus Status
            {
                get
                {
                    return this.status;
                }
                set
                {
                    bool flag = this.status == value;
                    if (!flag)
                    {
                        this.status = value;
                        base.RaisePropertyChanged("Status");
                    }
                }
            }

            public int Progress
            {
                get
                {
                    return this.progress;
                }
                set
                {
                    bool flag = this.progress == value;
                    if (!flag)
                    {
                        this.progress = value;
                        base.RaisePropertyChanged("Progress");
                    }
                }
            }

            private bool isChecked;

            public bool IsChecked
            {
                get
                {
                    return this.isChecked;
                }
                set
                {
                    bool flag = this.isChecked == value;
                    if (!flag)
                    {
                        this.isChecked = value;
                        base.RaisePropertyChanged("IsChecked");
                    }
                }
            }

            public string FileName { get; set; }

            public string FilePath { get; set; }

            public string FileTime { get; set; }

            public long UploadTime { get; set; }

            public long FileSize { get; set; }

            public string FileId { get; set; }
        }

        /// <summary>
        /// Row of the upload list. Status, Progress and FailMessage notify through the base class;
        /// the remaining properties are plain.
        /// </summary>
        public class FileShareUploadItemModel : CommonModelBase
        {
            private FileUploadStatus status;

            private int progress;

            public FileUploadStatus Status
            {
                get
                {
                    return this.status;
                }
                set
                {
                    bool flag = this.status == value;
                    if (!flag)
                    {
                        this.status = value;
                        base.RaisePropertyChanged("Status");
                    }
                }
            }

            public int Progress
            {
                get
                {
                    return this.progress;
                }
                set
                {
                    bool flag = this.progress == value;
                    if (!flag)
                    {
                        this.progress = value;
                        base.RaisePropertyChanged("Progress");
                    }
                }
            }

            /// <summary>
            /// Default failure text, which RetryUpload writes back after a more specific message
            /// such as the file-not-found one.
            /// </summary>
            private string failMessage = "上传失败！";

            public string FailMessage
            {
                get
                {
                    return this.failMessage;
                }
                set
                {
                    bool flag = this.failMessage == value;
                    if (!flag)
                    {
                        this.failMessage = value;
                        base.RaisePropertyChanged("FailMessage");
                    }
                }
            }

            public string FileName { get; set; }

            public string FilePath { get; set; }

            public string FileTime { get; set; }

            public long UploadTime { get; set; }

            public long FileSize { get; set; }

            public string FileId { get; set; }
        }

        /// <summary>
        /// Response envelope of the project-files service; ReadGroupFileInfo reads its Status and
        /// its Result list.
        /// </summary>
        public class Json_ProjectFile : Json_ResposeResultBase<List<GroupFileShareViewModel.ProjectFileItem>> { }

        /// <summary>
        /// One file entry as the service sends it. ReadGroupFileInfo maps fastId to FileId, name to
        /// FileName, size to the FileSize text, uploadTime to milliseconds and
        /// uploadRsglSysUserName to UserName.
        /// </summary>
        public class ProjectFileItem
        {
            public string name { get; set; }

            public string id { get; set; }

            public string fastId { get; set; }

            public double size { get; set; }

            public string uploadTime { get; set; }

            public string uploadRsglSysUserName { get; set; }
        }
    }
}
