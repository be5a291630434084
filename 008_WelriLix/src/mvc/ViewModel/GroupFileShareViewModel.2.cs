/*
 * View model for a group's shared-file panel. It loads the group's file list from one of two
 * sources: an XMPP server call when uploads are shown, or a project service returning JSON when
 * they are not. It keeps every entry in lstFileItems and a filtered, sorted copy in the bound
 * fileItems. Downloads and uploads go through the singleton FileDownloadProxy and FileUploadProxy,
 * whose events update each item's status and progress; a finished upload is added to the file
 * list. After each change to fileItems the total, selected and all-checked values are recomputed,
 * and short messages appear in a bubble that a one-shot threading timer hides after two seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using CommonJson;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using Microsoft.Win32;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.Common.Receive;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.FileProxy;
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
    /// The constructors build the collections, then the commands, then the proxy subscriptions.
    /// Only the pid constructor loads data at once; with the other, the caller must call Init.
    /// </summary>
    public class GroupFileShareViewModel:ViewModelBase
    {
        /// <summary>
        /// Set to the singleton in RegistDownloadEvent, which both constructors run before any
        /// command can fire. Every download call, status read and record deletion goes through this
        /// field.
        /// </summary>
        private FileDownloadProxy fileDownloadProxy;
        /// <summary>
        /// Set to the singleton in RegistUploadEvent. Start, retry, cancel and clear-record calls
        /// for uploads all use it.
        /// </summary>
        private FileUploadProxy fileUploadProxy;
                
        /// <summary>
        /// 群ID
        /// </summary>
        private string targetId;
        /// <summary>
        /// 所有群文件列表
        /// </summary>
        private List<FileShareDownloadItemModel> lstFileItems; 
        /// <summary>
        /// 显示群文件列表
        /// </summary>
        private ObservableCollection<FileShareDownloadItemModel> fileItems;
        /// <summary>
        /// 上传文件列表
        /// </summary>
        private ObservableCollection<FileShareUploadItemModel> uploadFileItems;
        
        private int totalCount;
        private int selectCount;
        private bool isAllChecked;
        private bool isSelfChecked;
        /// <summary>
        /// Current sort order. FileCompare toggles away from this value, and Sort writes it back
        /// through the property so the view's sort indicators follow.
        /// </summary>
        private ShareFileCompareType fileCompareType;
        private string searchText;
        /// <summary>
        /// When true, DeleteSelect removes every checked file. When false, it removes only files
        /// whose UserNo matches the current user.
        /// </summary>
        private bool isAdmin;
        /// <summary>
        /// Mirrors "at least one visible item is checked" and is set only in GetSelectCount.
        /// </summary>
        private bool isDownloadValid;

        #region 气泡

        private bool isShowBubble;
        private string bubbleStr;
        /// <summary>
        /// Shared text for the bubble shown whenever a download is queued, by single download,
        /// selection, save-as or retry.
        /// </summary>
        private static string fileDownloadMessageStr = "文件下载中...";

        #endregion

        #region 上传

        /// <summary>
        /// True while lstUploadFileId is non-empty, kept in step by CheckIsHaveFileUploading.
        /// </summary>
        private bool isUploading;
        /// <summary>
        /// Also acts as the data-source switch. True reads the list from the XMPP server and takes
        /// uploader names from local user lookup; false reads it from the project service and takes
        /// names from its JSON.
        /// </summary>
        private bool isShowUpload;
        /// <summary>
        /// One-shot guard so the stored failed-upload records are added to uploadFileItems at most
        /// once per view model. It is set before the query, so an empty result is not retried
        /// either.
        /// </summary>
        private bool isLoadErrorUpload;
        /// <summary>
        /// Ids of uploads under way. An id is added on a StartUpload status event and removed on
        /// cancel, fail, success or RemoveUpload; Close cancels whatever is left.
        /// </summary>
        private List<string> lstUploadFileId;

        /// <summary>
        /// Unlike the other properties, this setter raises the change even when the value is
        /// unchanged.
        /// </summary>
        public bool IsShowUpload
        {
            get { return isShowUpload; }
            set
            {
                isShowUpload = value;
                RaisePropertyChanged(() => IsShowUpload);
            }
        }

        public bool IsUploading
        {
            get { return isUploading; }
            set
            {
                if (isUploading == value)
                {
                    return;
                }
                isUploading = value;
                RaisePropertyChanged("IsUploading");
            }
        }

        #endregion

        public string BubbleStr
        {
            get { return bubbleStr; }
            set
            {
                if (bubbleStr == value)
                {
                    return;
                }
                bubbleStr = value;
                RaisePropertyChanged("BubbleStr");
            }
        }
        public bool IsShowBubble
        {
            get { return isShowBubble; }
            set
            {
                if (isShowBubble == value)
                {
                    return;
                }
                isShowBubble = value;
                RaisePropertyChanged("IsShowBubble");
            }
        }

        public bool IsDownloadValid
        {
            get { return isDownloadValid; }
            set
            {
                if (isDownloadValid == value)
                {
                    return;
                }
                isDownloadValid = value;
                RaisePropertyChanged("IsDownloadValid");
            }
        }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                if (searchText == value)
                {
                    return;
                }
                searchText = value;
                RaisePropertyChanged("SearchText");
            }
        }

        public ShareFileCompareType FileCompareType
        {
            get { return fileCompareType; }
            set
            {
                if (fileCompareType == value)
                {
                    return;
                }
                fileCompareType = value;
                RaisePropertyChanged("FileCompareType");
            }
        }

        /// <summary>
        /// The code changes this collection in place with Clear, Add and Insert rather than
        /// replacing it, so the setter's notification is rarely the path by which the view sees
        /// changes.
        /// </summary>
        public ObservableCollection<FileShareDownloadItemModel> FileItems
        {
            get { return fileItems; }
            set
            {
                if (fileItems == value)
                {
                    return;
                }
                fileItems = value;
                RaisePropertyChanged("FileItems");
            }
        }

        public ObservableCollection<FileShareUploadItemModel> UploadFileItems
        {
            get { return uploadFileItems; }
            set
            {
                if (uploadFileItems == value)
                {
                    return;
                }
                uploadFileItems = value;
                RaisePropertyChanged("UploadFileItems");
            }
        }

        /// <summary>
        /// Counts the visible, filtered fileItems, not the full lstFileItems, so a search shrinks
        /// it.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                if (totalCount == value)
                {
                    return;
                }
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        /// <summary>
        /// Number of visible items whose IsChecked is true. Commands read it before acting, so
        /// GetSelectCount must run after any check change.
        /// </summary>
        public int SelectCount
        {
            get { return selectCount; }
            set
            {
                if (selectCount == value)
                {
                    return;
                }
                selectCount = value;
                RaisePropertyChanged("SelectCount");
            }
        }

        /// <summary>
        /// Derived in GetSelectCount. Setting it does not check or uncheck items; CheckAllCommand
        /// does that.
        /// </summary>
        public bool IsAllChecked
        {
            get { return isAllChecked; }
            set
            {
                if (isAllChecked == value)
                {
                    return;
                }
                isAllChecked = value;
                RaisePropertyChanged("IsAllChecked");
            }
        }

        /// <summary>
        /// Bound to the "my files" check box. ShowSelfCommand reads the already toggled value, and
        /// SearchTextChanged clears it because a new search rebuilds the list from all files.
        /// </summary>
        public bool IsSelfChecked
        {
            get { return isSelfChecked; }
            set
            {
                if (isSelfChecked == value)
                {
                    return;
                }
                isSelfChecked = value;
                RaisePropertyChanged("IsSelfChecked");
            }
        }

        /// <summary>
        /// The item commands receive the row's FileShareDownloadItemModel as the command parameter
        /// from the view.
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
        /// The isUserGroup flag becomes isShowUpload, which picks the XMPP data source and shows
        /// the upload panel. This constructor does not call Init, so the list stays empty until the
        /// caller does.
        /// </summary>
        public GroupFileShareViewModel(string targetId, bool isAdmin, bool isUserGroup = true)
        {
            isShowUpload = isUserGroup;
            this.targetId = targetId;
            this.isAdmin = isAdmin;
            fileCompareType = ShareFileCompareType.UploadTimeDown;
            lstFileItems = new List<FileShareDownloadItemModel>();
            fileItems = new ObservableCollection<FileShareDownloadItemModel>();
            uploadFileItems = new ObservableCollection<FileShareUploadItemModel>();
            // Groups the upload list's default view by FileTime. Files picked in one dialog share
            // one timestamp string, so they appear under one header.
            CollectionViewSource.GetDefaultView(uploadFileItems).GroupDescriptions.Add(new PropertyGroupDescription("FileTime"));
            lstUploadFileId = new List<string>();
            RegistCommand();
            RegistDownloadEvent();
            RegistUploadEvent();
        }

        /// <summary>
        /// isShowUpload and isAdmin keep their default false here. The list therefore comes from
        /// the project service, only the user's own files can be deleted, and Init runs at once.
        /// </summary>
        public GroupFileShareViewModel(string pid)
        {
            targetId = pid;
            fileCompareType = ShareFileCompareType.UploadTimeDown;
            lstFileItems = new List<FileShareDownloadItemModel>();
            fileItems = new ObservableCollection<FileShareDownloadItemModel>();
            uploadFileItems = new ObservableCollection<FileShareUploadItemModel>();
            CollectionViewSource.GetDefaultView(uploadFileItems).GroupDescriptions.Add(new PropertyGroupDescription("FileTime"));
            lstUploadFileId = new List<string>();
            RegistCommand();
            RegistDownloadEvent();
            RegistUploadEvent();
            Init();
        }
        /// <summary>
        /// 注册命令
        /// </summary>
        private void RegistCommand()
        {
            // Commands are created before the event subscriptions and before Init, so bindings see
            // non-null commands as soon as the view model exists.
            SaveAsCommand = new RelayCommand<FileShareDownloadItemModel>(SaveAs);
            DownloadCommand = new RelayCommand<FileShareDownloadItemModel>(Download);
            OpenDirCommand = new RelayCommand<FileShareDownloadItemModel>(OpenDir);
            OpenFileCommand = new RelayCommand<FileShareDownloadItemModel>(OpenFile);
            CancelFailStatusCommand = new RelayCommand<FileShareDownloadItemModel>(CancelFailStatus);
            ReTryDownloadCommand = new RelayCommand<FileShareDownloadItemModel>(ReTryDownload);
            CancelDownloadCommand = new RelayCommand<FileShareDownloadItemModel>(CancelDownload);
            // RelayCommand<bool> expects a bool parameter, typically the header check box's
            // IsChecked.
            CheckAllCommand = new RelayCommand<bool>(CheckAll);
            ItemCheckCommand = new RelayCommand<FileShareDownloadItemModel>(ItemCheck);
            DownloadSelectCommand = new RelayCommand(DownloadSelect);
            DeleteSelectCommand = new RelayCommand(DeleteSelect);
            ShowSelfFileCommand = new RelayCommand(ShowSelfCommand);
            FileCompareCommand = new RelayCommand<string>(FileCompare);

            UploadFileCommand = new RelayCommand(UploadFile);
            ShowUploadCommand = new RelayCommand(ShowUpload);
            RetryUploadCommand = new RelayCommand<FileShareUploadItemModel>(RetryUpload);
            RemoveUploadCommand = new RelayCommand<FileShareUploadItemModel>(RemoveUpload);
        }

        /// <summary>
        /// 查看本人共享文件
        /// </summary>
        private void ShowSelfCommand()
        {
            
            //如果选中，显示本人的共享文件
            if (isSelfChecked)
            {
                // When checked, filters the current fileItems, which are already search-filtered
                // and sorted, down to the current user's UserNo, keeping their order. A snapshot
                // is taken first because the collection is cleared and refilled.
                var cacheItems = fileItems.ToList();
                fileItems.Clear();
                string curUserNo = UserProxy.Instance.CurrentUserNo;
                foreach (var item in cacheItems)
                {
                    if (item.UserNo == curUserNo)
                    {
                        fileItems.Add(item);
                    }
                }
                GetTotalCount();
                GetSelectCount();
            }
            else
            {
                // Unchecking rebuilds from the full list with the current search text and passes
                // the current sort, so the order the user picked survives the toggle.
                SearchInfo(searchText, fileCompareType);
            }
        }

        /// <summary>
        /// 删除所选文件
        /// </summary>
        private void DeleteSelect()
        {
            // Relies on selectCount from the last GetSelectCount. With nothing selected, no
            // confirmation is shown.
            if(selectCount == 0)
            {
                return;
            }
            
            var result = "确定要删除共享文件吗？";
            // ShowDialogResult asks the view through ShowDialogCompleted and returns the user's
            // answer; anything but a yes stops here with nothing removed.
            if(!ShowDialogResult(result))
            {
                return;
            }

            int selectedCount = 0;
            int isAccessDeleteCount = 0;

            // Iterates a copy because matching items are removed from fileItems inside the loop.
            var cacheItems = fileItems.ToList();
                
            var curUserNo = UserProxy.Instance.CurrentUserNo;

            var lstFileId=new List<string>();
            foreach (var item in cacheItems)
            {
                if (!item.IsChecked)
                {
                    continue;
                }
                selectedCount++;

                bool removed = false;
                // Example: a non-admin checks 5 files and owns 3. Those 3 are removed locally and
                // sent for deletion; the other 2 stay, and a dialog reports 5 chosen, 3 deleted, 2
                // failed.
                if(isAdmin)
                {
                    removed = true;
                }
                else if(item.UserNo == curUserNo)
                {
                    removed = true;
                }
                if(removed)
                {
                    isAccessDeleteCount++;
                    lstFileId.Add(item.FileId);
                    // Removed from both lists so a later search or sort, which rebuilds from
                    // lstFileItems, does not bring the file back.
                    lstFileItems.Remove(item);
                    fileItems.Remove(item);
                }
            }
            // Can be zero if checks changed after selectCount was last computed; then nothing is
            // reported.
            if (selectedCount <= 0)
            {
                return;
            }
            GetTotalCount();
            GetSelectCount();

            // Runs on a background task and is not awaited, so the success bubble or dialog
            // appears before the server answers.
            DeleteFile(lstFileId);
            if (selectedCount == isAccessDeleteCount)
            {
                result = "删除成功！";
                BubbleShowMessage(result);
            }
            else
            {
                result = string.Format("共选择{0}个文件，成功删除{1}个，失败{2}个\r\n失败原因：你没有删除权限！",
                                       selectedCount, isAccessDeleteCount, selectedCount - isAccessDeleteCount);
                ShowDialog(result);
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileIds"></param>
        private void DeleteFile(List<string> fileIds)
        {
            // An empty list, which happens when the user owned none of the checked files, returns
            // without starting a task. For each id, the local download record is dropped through
            // the proxy, then the XMPP server is asked to remove the share entry; the callback
            // does not change the view.
            if (!fileIds.Any())
            {
                return;
            }
            Task.Factory.StartNew(() =>
                {
                    foreach (var fileid in fileIds)
                    {
                        fileDownloadProxy.DeleteFile(fileid);
                        XMPPServerProxy.Instance.DeleteGroupShareFile(fileid, arg =>
                            {
                                var status = arg.Status;
                            }); 
                     }
                    //避站点server压力
                    Thread.Sleep(50);                    
            });
        }

        /// <summary>
        /// 下载选中的文件
        /// </summary>
        private void DownloadSelect()
        {
            // Each checked visible item is queued into the proxy's default download directory. The
            // bubble is shown once, and only if at least one item was queued.
            bool isSelect = false;
            var cacheItems = fileItems.ToList();
            foreach (var item in cacheItems)
            {
                if(!item.IsChecked)
                {
                    continue;
                }
                DownloadFile(item, fileDownloadProxy.DefaultDownloadDir);
                isSelect = true;
            }
            if (isSelect)
            {
                BubbleShowMessage(fileDownloadMessageStr);    
            }
        }

        /// <summary>
        /// 每一列选中变化
        /// </summary>
        /// <param name="obj"></param>
        private void ItemCheck(FileShareDownloadItemModel obj)
        {
            // The parameter is not used. The check box has already flipped IsChecked through its
            // binding, so only the counts need recomputing.
            GetSelectCount();
        }

        /// <summary>
        /// 全选或者全部不选
        /// </summary>
        /// <param name="isChecked"></param>
        private void CheckAll(bool isChecked)
        {
            // Applies the state only to visible items, so files hidden by a search or the
            // own-files filter keep their old check state.
            var cacheItems = fileItems.ToList();
            foreach (var item in cacheItems)
            {
                item.IsChecked = isChecked;
            }
            GetSelectCount();
        }

        /// <summary>
        /// Asks for a target path and, on confirmation, queues the download there and remembers the
        /// chosen folder in AppInitProxy.FileSaveAsPath for the next dialog. Example: "report.pdf"
        /// gives extension "pdf" and a filter showing only *.pdf. A cancelled or closed dialog
        /// returns without downloading.
        /// </summary>
        private void SaveAs(FileShareDownloadItemModel info)
        {
            var dialog = new SaveFileDialog();
            var fileNameExt = Path.GetExtension(info.FileName).TrimStart('.'); //获取扩展名，不带点

            dialog.DefaultExt = fileNameExt; //设置默认文件类型显示顺序
            dialog.Filter = string.Format("{0}文件|*.{0}", fileNameExt); //设置默认文件类型显示顺序
            dialog.FileName = GetLocalFileName(info.FileName);
            dialog.OverwritePrompt = true;
            dialog.InitialDirectory = AppInitProxy.Instance.FileSaveAsPath;
            var reuslt = dialog.ShowDialog();

            if (!reuslt.HasValue || !reuslt.Value)
            {
                return;
            }
            var dir = Path.GetDirectoryName(dialog.FileName);

            AppInitProxy.Instance.FileSaveAsPath = dir;
            DownloadSaveFile(info, dialog.FileName);
            BubbleShowMessage(fileDownloadMessageStr);
        }

        /// <summary>
        /// Passes false to the proxy's GetFileName where DownloadFile passes true. The proxy
        /// decides the final name from the chosen path.
        /// </summary>
        private void DownloadSaveFile(FileShareDownloadItemModel info, string fileName)
        {
            fileName = fileDownloadProxy.GetFileName(fileName, false);
            Download(info, fileName);
        }

        /// <summary>
        /// Builds the target from the directory and a cleaned file name, lets the proxy settle the
        /// final path with the flag set to true, then queues it.
        /// </summary>
        private void DownloadFile(FileShareDownloadItemModel info, string dir)
        {
            string fileName = Path.Combine(dir, GetLocalFileName(info.FileName));
            fileName = fileDownloadProxy.GetFileName(fileName, true);
            Download(info, fileName);
        }

        /// <summary>
        /// Keeps only the last path segment, so a server name containing folders cannot point
        /// outside the target directory. A null name becomes empty. A name that is empty, blank or
        /// only dots gets a leading underscore with its dots turned into underscores: ".." becomes
        /// "___", " " becomes "_", and "a.txt" is unchanged.
        /// </summary>
        private static string GetLocalFileName(string fileName)
        {
            var name = Path.GetFileName(fileName ?? string.Empty) ?? string.Empty;
            if (name.Trim().Trim('.').Length == 0)
            {
                name = "_" + name.Trim().Replace('.', '_');
            }
            return name;
        }

        private void Download(FileShareDownloadItemModel info, string fileName)
        {
            // Open and Open folder use the queue's path for the file: the new one when the download
            // starts, the one it has when it is already downloaded or under way.
            info.Progress = 0;
            // The status comes from the proxy's return value, so a file the proxy already has
            // queued or finished keeps that state instead of showing a fresh start.
            var downloadStatus = fileDownloadProxy.DownloadFile(info.Id, info.FileId, info.FileName, fileName,
                                                                info.FileSize, targetId);
            info.FilePath = fileDownloadProxy.GetFileDownloadStatus(info.Id, info.FileId).FileName;
            info.Status = downloadStatus;
        }
        /// <summary>
        /// Handler for DownloadCommand and retry: always targets the default download directory and
        /// shows the downloading bubble.
        /// </summary>
        private void Download(FileShareDownloadItemModel info)
        {
            DownloadFile(info, fileDownloadProxy.DefaultDownloadDir);
            
            BubbleShowMessage(fileDownloadMessageStr);
        }
        /// <summary>
        /// Selects the file in Explorer using the "/select," argument, with the path quoted so
        /// names containing spaces or commas stay one argument. A null or missing path makes
        /// File.Exists return false; the user is told to download again and the proxy is notified
        /// by item Id.
        /// </summary>
        private void OpenDir(FileShareDownloadItemModel info)
        {
            string path = info.FilePath;
            if(File.Exists(path))
            {
                string filePath = string.Format("/select,\"{0}\"", path);
                ProcessStartInfo startInfo = new ProcessStartInfo("Explorer",filePath);
                Process.Start(startInfo);
            }
            else
            {
                ShowDialog("文件已删除或者移除，请重新下载！");
                fileDownloadProxy.FileNotFound(info.Id);
            }
            

        }

        /// <summary>
        /// Process.Start with a bare path opens the file with the program associated with its type.
        /// A missing file takes the same re-download path as OpenDir.
        /// </summary>
        private void OpenFile(FileShareDownloadItemModel info)
        {
            string path = info.FilePath;
            if(File.Exists(path))
            {
                Process.Start(info.FilePath);
            }
            else
            {
                ShowDialog("文件已删除或者移除，请重新下载！");
                fileDownloadProxy.FileNotFound(info.Id);
            }
        }

        /// <summary>
        /// Resets the proxy record, keyed by FileId, to NotDownload. The item's Status is not set
        /// here and changes only if the proxy raises FileDownloadStatusChanged.
        /// </summary>
        private void CancelFailStatus(FileShareDownloadItemModel info)
        {
            fileDownloadProxy.UpdateStatus(info.FileId, FileDownloadStatus.NotDownload);
        }

        /// <summary>
        /// A retry is the same as a new download into the default directory. Download resets
        /// Progress to 0 first.
        /// </summary>
        private void ReTryDownload(FileShareDownloadItemModel info)
        {
            Download(info);
        }

        /// <summary>
        /// Cancels by the item's Id, the key the proxy uses for queued downloads.
        /// </summary>
        private void CancelDownload(FileShareDownloadItemModel info)
        {
            fileDownloadProxy.CancelDownload(info.Id);
        }

        /// <summary>
        /// Public entry point for loading the list. The pid constructor calls it; after the other
        /// constructor, the owner must call it.
        /// </summary>
        public void Init()
        {
            ReadGroupFileInfo();
        }

        private void ReadGroupFileInfo()
        {
            // Project-service branch. The group model is looked up locally first; if it is
            // missing, the load is logged and the list stays as it was.
            if (!isShowUpload)
            {
                var uid = UserProxy.Instance.ThirdUserNo;
                var projectInfo = proxys.GroupDir.GroupFactory.GetGroupModel(targetId);
                if (projectInfo == null)
                {
                    LogHelper.WriteLog(GetType(), "【读取群文件信息】字符串分割异常！");
                    return;
                }

                // The request and parsing run on a thread-pool task. ShowGroupFileInfo then fills
                // lstFileItems on that thread, and Sort marshals the change to fileItems onto the
                // dispatcher.
                Task.Factory.StartNew(() =>
                {
                    // The project id is the second '_'-separated part of the group name; for
                    // example, "abc_42_x" gives "42".
                    var result = ServiceLocator.Current.GetInstance<ProjectService>().GetProjectFiles(projectInfo.GroupName.Split(new[] { '_' })[1], uid);

                    Json_ProjectFile json_ProjectFile = new Json_ProjectFile();
                    try
                    {
                        // A parse exception is logged and ends the task, leaving the list
                        // unchanged.
                        json_ProjectFile = result.JsonDeserializeObject<Json_ProjectFile>();

                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(GetType(), "【解析出错，方法：ReadGroupFileInfo】错误信息" + ex);
                        return ;
                    }

                    // Status 0 with a non-null Result counts as success. Any other response is
                    // logged with its raw text.
                    if (json_ProjectFile != null && json_ProjectFile.Result != null && json_ProjectFile.Status == 0)
                    {
                        var list = new List<GroupFileModel>();
                        json_ProjectFile.Result.ForEach(m =>
                        {
                            GroupFileModel file = new GroupFileModel();
                            file.Id = m.id;
                            file.FileId = m.fastId;
                            file.FileName = m.name;
                            file.FileSize = (Int64)m.size;

                            DateTime fileUploadDateTime;
                            // A string that fails to parse leaves DateTime.MinValue, which gives a
                            // large negative stamp.
                            DateTime.TryParse(m.uploadTime, out fileUploadDateTime);

                            // The epoch is converted to local time, so subtracting it from the
                            // locally parsed upload time yields milliseconds since the UTC epoch.
                            // In a zone at UTC+8 the local epoch falls at 08:00, and both values
                            // carry the same offset. Ticks are 100 ns, so dividing by 10000 gives
                            // milliseconds.
                            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                            file.UploadTime = (fileUploadDateTime.Ticks - startTime.Ticks) / 10000;//时间戳，除以10000，转换为毫秒

                            file.UserName = m.uploadRsglSysUserName;

                            list.Add(file);
                        });

                        ShowGroupFileInfo(list);
                        return;
                    }

                        LogHelper.WriteLog(GetType(), "【读取群文件信息接口出错】返回信息：" + result);

                });
            }
            else
            {
                // XMPP branch. Only a Success reply with a non-null UserState reaches the list.
                // UserState is cast with "as", so a payload of another type arrives as null and
                // clears the list.
                XMPPServerProxy.Instance.GetGroupShareFileList(targetId, (arg) =>
                    {
                        if (arg.Status == IqReceiveStatus.Success)
                        {
                            if (arg.UserState == null)
                            {
                                return;
                            }
                            var items = arg.UserState as List<GroupFileModel>;
                            ShowGroupFileInfo(items);
                        }
                    });
            }
        }

        private void ShowGroupFileInfo(List<GroupFileModel> items)
        {
            // The full list is rebuilt from scratch each time. Null or empty input leaves it
            // empty, and the SearchInfo call at the end then empties the view as well.
            lstFileItems.Clear();
            if (items != null && items.Any())
            {
                foreach (var groupFileModel in items)
                {
                    FileShareDownloadItemModel model = new FileShareDownloadItemModel();
                    model.Id = groupFileModel.Id;
                    model.FileName = groupFileModel.FileName;
                    // The stored size is treated as kilobytes here; for example, 12 becomes 12288
                    // bytes for display and sorting.
                    model.FileSize = Convert.ToInt64(groupFileModel.FileSize)*1024; //这里手动*1024
                    model.IsChecked = false;
                    model.UploadTime = Convert.ToInt64(groupFileModel.UploadTime);
                    //时间戳转换
                    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                    // UploadTime is milliseconds since the UTC epoch and is shown as local time;
                    // for example, 0 shows the epoch moment in the local zone.
                    model.FileTime = epoch.AddMilliseconds(model.UploadTime).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
                    
                    // In XMPP mode, the uploader name comes from the local user directory, with a
                    // fixed unknown-user label when the number is not found. In project mode, the
                    // server's name is used as is.
                    if(IsShowUpload)
                    {
                        model.UserNo = groupFileModel.UserNo;
                        User user = UserProxy.Instance.GetUserBy(groupFileModel.UserNo);
                        if(user!=null)
                        {
                            model.UploadName = user.UserName;
                        }
                        else
                        {
                            model.UploadName ="未知";
                        }
                        
                    }
                    else
                    {
                        model.UploadName = groupFileModel.UserName;
                    }
                    model.FileId = groupFileModel.FileId;
                    // The proxy is asked for any existing record by Id and FileId, so a file
                    // already downloaded or still downloading keeps its status and local path
                    // after a reload.
                    var downloadStatus = fileDownloadProxy.GetFileDownloadStatus(model.Id, model.FileId);
                    model.Status = downloadStatus.FileDownloadStatus;
                    model.FilePath = downloadStatus.FileName;
                    lstFileItems.Add(model);
                }     
            }
            // Always resets to no search text and the default newest-first sort, whatever
            // SearchText or the previous order was.
            SearchInfo(string.Empty);
         }

        /// <summary>
        /// Called by the view as the search box changes. It drops the own-files filter and applies
        /// the default newest-first order rather than the current one.
        /// </summary>
        public void SearchTextChanged(string text)
        {
            IsSelfChecked = false;
            SearchInfo(text);
        }

        /// <summary>
        /// 搜索信息
        /// </summary>
        /// <param name="text"></param>
        /// <param name="compareType"></param>
        private void SearchInfo(string text, ShareFileCompareType compareType = ShareFileCompareType.UploadTimeDown)
        {
            // Filters the full list with string.Contains, which is ordinal and case-sensitive; for
            // example, "doc" matches "mydoc.txt" but not "MyDoc.txt". Null or empty text keeps
            // every file.
            var cacheItems = lstFileItems.Where(m => string.IsNullOrEmpty(text) || m.FileName.Contains(text)).ToList();
            Sort(cacheItems, compareType);
        }

        /// <summary>
        /// Sorts the given list in place, then replaces fileItems with it on the dispatcher.
        /// FileCompareType is updated at once, before the dispatched refresh.
        /// </summary>
        private void Sort(List<FileShareDownloadItemModel> lstItems, ShareFileCompareType type)
        {
            FileCompareType = type;
            Comparison<FileShareDownloadItemModel> comp = null;
            switch (type)
            {
                case ShareFileCompareType.UploadTimeUp:
                    // Descending cases swap the lambda's parameter names to reverse the order. For
                    // FileSizeDown with sizes 10 and 30, comparing 10 with 30 evaluates
                    // 30.CompareTo(10) = 1, so 30 comes first. The default branch covers
                    // UploadTimeDown and any other value.
                    comp = (a, b) => a.UploadTime.CompareTo(b.UploadTime);
                    break;
                case ShareFileCompareType.FileSizeDown:
                    comp = (b, a) => a.FileSize.CompareTo(b.FileSize);
                    break;
                case ShareFileCompareType.FileSizeUp:
                    comp = (a, b) => a.FileSize.CompareTo(b.FileSize);
                    break;
                case ShareFileCompareType.UploadNameDown:
                    comp = (b, a) => a.UploadName.CompareTo(b.UploadName);
                    break;
                case ShareFileCompareType.UploadNameUp:
                    comp = (a, b) => a.UploadName.CompareTo(b.UploadName);
                    break;
                default:
                    comp = (b, a) => a.UploadTime.CompareTo(b.UploadTime);
                    break;
            }
            // List.Sort is not stable, so items with equal keys may swap places between sorts.
            lstItems.Sort(comp);
            // The bound collection is only touched through DispatcherHelper, because Sort is also
            // reached from background tasks and proxy callbacks. Counts are recomputed after the
            // refill, so they match what is shown.
            DispatcherHelper.BeginInvoke(() =>
            {
                fileItems.Clear();
                foreach (var item in lstItems)
                {
                    fileItems.Add(item);
                }
                GetTotalCount();
                GetSelectCount();
            });
        }

        private void FileCompare(string compareName)
        {
            // Clicking the same column flips its direction, and clicking another column starts
            // that column descending; any name other than "FileSize" or "UploadName" means upload
            // time. Example: from UploadTimeDown, "UploadName" gives UploadNameDown, and a second
            // click gives UploadNameUp.
            var compareType = compareName=="FileSize"?
                (fileCompareType == ShareFileCompareType.FileSizeDown?ShareFileCompareType.FileSizeUp:ShareFileCompareType.FileSizeDown)
                : (compareName =="UploadName"? (fileCompareType == ShareFileCompareType.UploadNameDown?ShareFileCompareType.UploadNameUp:ShareFileCompareType.UploadNameDown):(fileCompareType == ShareFileCompareType.UploadTimeDown?ShareFileCompareType.UploadTimeUp:ShareFileCompareType.UploadTimeDown));

            // Re-sorts only the visible items, so the current search and own-files filter are
            // kept.
            var cacheItems = fileItems.ToList();
            Sort(cacheItems, compareType);
        }

        /// <summary>
         /// 关闭气泡 
         /// </summary>
        public void CloseBubble()
        {
            // Stops a pending hide, then hides the bubble right away by calling the timer's
            // callback directly. If no bubble was ever shown, the timer is null and only the hide
            // runs.
            if (timer != null)
            {
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            KeepAliveTick(null);
        }

        /// <summary>
        /// 双击预览文件
        /// </summary>
        /// <param name="obj"></param>
        public void DoubleListItem(object obj)
        {
            // Acts only on a FileShareDownloadItemModel. Downloads under way show the downloading
            // bubble, a completed file is opened, and any other status asks the user to download
            // first.
            if(obj==null)
            {
                return;
            }
            var info = obj as FileShareDownloadItemModel;
            if (info == null)
            {
                return;
            }
            switch (info.Status)
            {
                case FileDownloadStatus.StartDownload:
                case FileDownloadStatus.Downloading:
                    BubbleShowMessage("文件下载中...");
                    break;
                case FileDownloadStatus.DownloadCompleted:
                    //预览文件
                    OpenFile(info);
                    break;
                default:
                    BubbleShowMessage("请先下载文件后，再双击查看！");
                    break;
            }
        }

        private void GetTotalCount()
        {
            // Must run before GetSelectCount, which compares against the totalCount field.
            TotalCount = fileItems.Count;
        }
        private void GetSelectCount()
        {
            // Example: with 4 visible items all checked, IsAllChecked becomes true; with 0 items
            // it stays false even though 0 equals 0.
            SelectCount = fileItems.Count(m => m.IsChecked);
            if (totalCount > 0 && totalCount == selectCount)
            {
                IsAllChecked = true;
            }
            else
            {
                IsAllChecked = false;
            }
            IsDownloadValid = selectCount > 0;
        }

        /// <summary>
        /// 注册下载事件
        /// </summary>
        private void RegistDownloadEvent()
        {
            // The download proxy is a shared singleton, so these handlers stay attached, and keep
            // this view model reachable, until Dispose detaches them.
            fileDownloadProxy = FileDownloadProxy.Instance;
            fileDownloadProxy.DownloadCompleted += FileDownloadProxyOnDownloadCompleted;
            fileDownloadProxy.DownloadProgress += FileDownloadProxyOnDownloadProgress;
            fileDownloadProxy.FileDownloadStatusChanged += FileDownloadProxyOnFileStatusChanged;
        }

        /// <summary>
        /// 下载状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileDownloadProxyOnFileStatusChanged(object sender, DownloadArg e)
        {
            // Matched by the item Id. Only items currently in fileItems are updated, so a file
            // hidden by a filter keeps its old status until the list is reloaded.
            var info = fileItems.FirstOrDefault(m => m.Id == e.Id);
            if (info == null)
            {
                return;
            }
            info.Status = e.FileDownloadStatus;
        }

        /// <summary>
        /// 下载进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileDownloadProxyOnDownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            // Matched by FileId rather than Id, and only the first visible item with that FileId
            // is updated.
            var info = fileItems.FirstOrDefault(m => m.FileId == e.FileId);
            if (info != null)
            {
                info.Progress = e.DownloadPercent;
            }
        }

        /// <summary>
        /// 下载文件完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileDownloadProxyOnDownloadCompleted(object sender, DownloadCompletedEventArgs e)
        {
            // Only failure is announced here; success reaches the item through the status-changed
            // event.
            if (e.Status == DownloadStatus.Fail)
            {
                BubbleShowMessage("文件下载失败！");
            }
        }

        /// <summary>
        /// 显示对话框
        /// </summary>
        private void ShowDialog(string str)
        {
            // Message-only use of ShowDialogCompleted, with the return value ignored. The view
            // must assign the delegate before any command that shows a dialog runs.
            ShowDialogCompleted(str, false);
        }

        private bool ShowDialogResult(string str)
        {
           // The true flag asks for a confirmation, and the returned bool is the user's answer.
           return ShowDialogCompleted(str, true);
        }

        /// <summary>
        /// Assigned by the view. Its second argument selects confirmation (true) or plain message
        /// (false).
        /// </summary>
        public ShowDialogHandel ShowDialogCompleted;

        /// <summary>
        /// 气泡消息提示
        /// </summary>
        /// <param name="str"></param>
        private void BubbleShowMessage(string str)
        {
            // Each call replaces the text and restarts the two-second window. Example: messages
            // one second apart hide two seconds after the second one. A period of Infinite makes
            // the timer fire once.
            BubbleStr = str;
            CreateTimer();
            timer.Change(2*1000, Timeout.Infinite);
            IsShowBubble = true;
        }

        /// <summary>
        /// Created lazily on the first bubble and reused for every later one, so only one hide is
        /// ever pending.
        /// </summary>
        private System.Threading.Timer timer;

        /// <summary>
        /// 创建定时器
        /// </summary>
        private void CreateTimer()
        {
            // The timer is created disarmed, with both times set to Infinite; BubbleShowMessage
            // arms it with Change.
            if(timer!=null)
            {
                return;
            }
            TimerCallback callback = KeepAliveTick;
            timer = new System.Threading.Timer(callback,null,Timeout.Infinite,Timeout.Infinite);
        }

        /// <summary>
        /// When fired by the timer, this runs on a thread-pool thread and sets IsShowBubble from
        /// there. CloseBubble also calls it directly with a null state.
        /// </summary>
        private void KeepAliveTick(object state)
        {
            IsShowBubble = false;
        }

        private void ShowUpload()
        {
            // Opening the upload panel is where stored failed uploads first appear; later calls do
            // nothing.
            LoadErrorUpload();
        }

        /// <summary>
        /// 加载失败记录
        /// </summary>
        private void LoadErrorUpload()
        {
            if(isLoadErrorUpload)
            {
                return;
            }
            isLoadErrorUpload = true;
            // Stored upload records for this group come back newest first by mtime and are shown
            // as failed, so the user can retry or remove them. Each item gets a fresh Id from the
            // model's constructor.
            var cacheItem = FileProxy.GetInstance().GetAllList(targetId, 10);
            if (cacheItem == null || !cacheItem.Any())
            {
                return;
            }
            cacheItem.Sort((a, b) => b.mtime.CompareTo(a.mtime));
            foreach (var fileInfoModel in cacheItem)
            {
                var item = new FileShareUploadItemModel();
                item.FileId = fileInfoModel.fileId;
                item.FileName = fileInfoModel.name;
                item.FilePath = fileInfoModel.sourceUrl;
                item.FileSize = Convert.ToInt64(fileInfoModel.size);
                item.FileTime = fileInfoModel.mtime;
                item.Status = FileUploadStatus.UploadFail;
                uploadFileItems.Add(item);
            }
        }

        /// <summary>
        /// Returns whether the view may close. With no uploads under way it returns true without
        /// asking; otherwise it asks, and on yes cancels every listed upload through the proxy.
        /// </summary>
        public bool Close()
        {
            bool close = true;
            var cacheItems = lstUploadFileId.ToList();
            if(cacheItems.Any())
            {
                close = ShowDialogResult("正在上传文件，确定要删除关闭吗？");
                if(close)
                {
                    fileUploadProxy.CloseCancelUpload(cacheItems.ToArray());
                }
            }
            return close;
        }

        /// <summary>
        /// 判断是否存在正在上传文件
        /// </summary>
        private void CheckIsHaveFileUploading()
        {
            // Called after every change to lstUploadFileId, so IsUploading stays in step with it.
            IsUploading = lstUploadFileId.Any();
        }

        /// <summary>
        /// 删除上传记录
        /// </summary>
        private void RemoveUpload(FileShareUploadItemModel item)
        {
            // Removes the row and any in-progress id, updates IsUploading, and clears the proxy's
            // record under the same Id. A null item does nothing.
            if(item==null)
            {
                return;
            }
            uploadFileItems.Remove(item);
            lstUploadFileId.Remove(item.Id);
            CheckIsHaveFileUploading();
            fileUploadProxy.ClearRecord(item.Id);
        }

        /// <summary>
        /// 重新上传
        /// </summary>
        /// <param name="item"></param>
        private void RetryUpload(FileShareUploadItemModel item)
        {
            if(item==null)
            {
                return;
            }
            // Resets the message to the default text, so a "file missing" note from an earlier
            // attempt does not linger.
            item.FailMessage = "上传失败！";
            // Reuses the item's Id, so later status and progress events still match this row. The
            // UploadSuccess callback copies the server file id onto the item.
            var uploadStatus = fileUploadProxy.RetryUploadFile(item.FilePath, targetId,item.FileTime, item.Id,item.FileSize);
            uploadStatus.UploadSuccess = () =>
                {
                    item.FileId = uploadStatus.FileId;
                };
            BubbleShowMessage("文件上传中...");
        }

        /// <summary>
        /// 上传文件 
        /// </summary>
        private void UploadFile()
        {
            // Lets the user pick several files; a cancelled or empty selection does nothing. The
            // failed-upload records are loaded first, so new items inserted at the top sit above
            // them.
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = true;
            var result = openFileDialog.ShowDialog();
            if (!result.HasValue || !result.Value)
            {
                return;
            }
            var fileNames = openFileDialog.FileNames;
            if (fileNames.Length == 0)
            {
                return;
            }

            LoadErrorUpload();

            // One timestamp string is shared by the whole batch, which groups these files under
            // one header and later becomes their FileTime on success.
            var time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var targetNo = targetId;
            bool showMessage = false;
            bool showDialogMessage = false;
            string allowMaxSizeMessage = "文件大小超过1G限制!";
            foreach (var fileName in fileNames)
            {
                var uploadStatus = true;

                var item=new FileShareUploadItemModel();
                var fileName1 = Path.GetFileName(fileName);
                item.FileName = fileName1;
                item.FilePath = fileName;
                item.FileTime = time;
                item.Status = FileUploadStatus.StartUpload;

                var fileInfo = new System.IO.FileInfo(fileName);
                var fileLength = fileInfo.Length;
                // The limit is 1 GiB (1024^3 bytes); for example, a 1073741825-byte file is marked
                // SizeOutRange and not sent, while exactly 1073741824 bytes is allowed. Oversized
                // files still appear in the list with their failure message.
                if (fileLength > 1073741824L)
                {
                    item.Status = FileUploadStatus.SizeOutRange;
                    item.FailMessage = allowMaxSizeMessage;
                    uploadStatus = false;
                    showDialogMessage = true;
                }

                item.FileSize = fileLength;
                // Inserted at index 0, so the newest picks show first.
                uploadFileItems.Insert(0, item);
                if (uploadStatus)
                {
                    // A fresh Id replaces the constructor's value before the proxy starts;
                    // progress, completion and status events are all matched by this Id.
                    item.Id = Guid.NewGuid().ToString();
                    var uploadStatusArg = fileUploadProxy.StartUploadFile(fileName, targetNo, time, item.Id, fileLength);
                    uploadStatusArg.UploadSuccess = () =>
                    {
                        item.FileId = uploadStatusArg.FileId;
                    };
                    showMessage = true;
                }
            }
            if (showDialogMessage)
            {
                // When any file was too large, the size message takes the bubble even if other
                // files started uploading.
                BubbleShowMessage(allowMaxSizeMessage);
            }
            else if (showMessage)
            {
                BubbleShowMessage("文件上传中...");
            }
        }

        /// <summary>
        /// 注册上传事件
        /// </summary>
        private void RegistUploadEvent()
        {	
            // Same pattern as the download side: the singleton's events drive status, progress and
            // failure text on the upload rows.
            fileUploadProxy = FileUploadProxy.Instance;
            fileUploadProxy.UploadCompleted += FileUploadProxyOnUploadCompleted;
            fileUploadProxy.UploadProgress += FileUploadProxyOnUploadProgress;
            fileUploadProxy.FileUploadStatusChanged += FileUploadProxyOnFileUploadStatusChanged;
        }

        /// <summary>
        /// 上传状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void FileUploadProxyOnFileUploadStatusChanged(object sender, UploadArg arg)
        {
            // The upload proxy is shared across groups, so events for other targets are ignored,
            // as are ids not in this view's list.
            if (arg.TargetId != targetId)
            {
                return;
            }
            var item = uploadFileItems.FirstOrDefault(m => m.Id == arg.Id);
            if (item == null)
            {
                return;
            }
            item.Status = arg.FileUploadStatus;

            // StartUpload adds the id to the in-progress list; cancel, fail and success remove it;
            // other statuses leave the list alone.
            switch (arg.FileUploadStatus)
            {
                case FileUploadStatus.StartUpload:
                    lstUploadFileId.Add(arg.Id);
                    CheckIsHaveFileUploading();
                    break;
                case FileUploadStatus.CancelUpload:                
                case FileUploadStatus.UploadFail:
                case FileUploadStatus.UploadSuccess:
                    lstUploadFileId.Remove(arg.Id);
                    CheckIsHaveFileUploading();
                    break;
            }
            if (arg.FileUploadStatus == FileUploadStatus.UploadSuccess)
            {
                //存入openfire数据库
                AddGroupFileToOpenfire(item);
                
                var info = new FileShareDownloadItemModel();
                info.Id = item.Id;
                info.FileId = item.FileId;
                info.FileName = item.FileName;
                info.FilePath = item.FilePath;
                info.FileSize = item.FileSize;
                info.FileTime = item.FileTime;
                info.Status = FileDownloadStatus.NotDownload;
                info.UserNo = UserProxy.Instance.CurrentUserNo;
                info.UploadName = UserProxy.Instance.CurrentUser.UserName;
                //时间戳转换
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // FileTime is the batch's local "yyyy-MM-dd HH:mm:ss" string. Subtract ignores
                // DateTimeKind, so that wall-clock time is measured directly against the epoch
                // with no time-zone shift.
                var date1 = Convert.ToDateTime(item.FileTime);
                info.UploadTime = (long)date1.Subtract(epoch).TotalMilliseconds;
                // Inserted at the top of both lists on the dispatcher, so the new file shows first
                // whatever the current sort or search.
                DispatcherHelper.BeginInvoke(() =>
                {
                    lstFileItems.Insert(0, info);
                    fileItems.Insert(0, info);
                    GetTotalCount();
                    GetSelectCount();
                });
            }
            var str = string.Empty;
            // Only failure and success produce a bubble. Start, cancel and other statuses stay
            // silent.
            switch (arg.FileUploadStatus)
            {
                case FileUploadStatus.UploadFail:
                    str = "文件上传失败!";
                    break;
                case FileUploadStatus.UploadSuccess:
                    str = "文件上传成功！";
                    break;
            }
            if (!string.IsNullOrEmpty(str))
            {
                BubbleShowMessage(str);
            }
        }

        private void AddGroupFileToOpenfire(FileShareUploadItemModel item)
        {
            // FileSize is sent as bytes divided by 1000 with integer division (1500 bytes gives
            // 1), and the exact byte count goes in FileSizeByte. UploadTime is sent as 0, and
            // FileType and UseType are fixed values.
            var info = new GroupFileModel
                {
                    FileId = item.FileId,
                    FileName = item.FileName,
                    FileSize = (item.FileSize / 1000)//以KB记,因为客户端传入是Byte,所以要/1000
                    ,
                    FileSizeByte = item.FileSize
                    ,
                    FileType = "1"
                    ,
                    GroupNo = targetId,
                    Id = item.Id,
                    UploadTime = 0,
                    UserNo =UserProxy.Instance.CurrentUserNo,
                    UseType = 3
                };
            XMPPServerProxy.Instance.AddGroupShareFileInfo(info,AddGroupShareFileToOpenfireCompleted);
        }


        /// <summary>
        /// Completion callback for the registration; the reply is not used.
        /// </summary>
        private void AddGroupShareFileToOpenfireCompleted(agsXMPPNet.EventArg.XmppIqReturnEventArgs args)
        {
            
        }

        /// <summary>
        /// 上传进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileUploadProxyOnUploadProgress(object sender, UploadProgressEventArgs e)
        {
            // Progress is matched by e.Key, which carries the item's Id given at start or retry.
            var item = uploadFileItems.FirstOrDefault(m => m.Id == e.Key);
            if (item == null)
            {
                return;
            }
            item.Progress = e.UploadPercent;
        }

        /// <summary>
        /// 上传完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileUploadProxyOnUploadCompleted(object sender, UploadCompletedEventArgs e)
        {
            // Only a missing source file changes the row here, by setting its message; the status
            // itself comes through the status-changed event.
            if (e.Status == UploadStatus.FileNotExists)
            {
                var item = uploadFileItems.FirstOrDefault(m => m.Id == e.Key);
                if (item != null)
                {
                    item.FailMessage = "上传失败,文件不存在！";
                }
            }
        }

        /// <summary>
        /// Detaches the three download handlers from the singleton, then empties both file lists.
        /// </summary>
        public void Dispose()
        {
            if (fileDownloadProxy != null)
            {
                fileDownloadProxy.DownloadCompleted -= FileDownloadProxyOnDownloadCompleted;
                fileDownloadProxy.DownloadProgress -= FileDownloadProxyOnDownloadProgress;
                fileDownloadProxy.FileDownloadStatusChanged -= FileDownloadProxyOnFileStatusChanged;
            }
            lstFileItems.Clear();
            fileItems.Clear();
        }


        /// <summary>
        /// Row model for one shared file. Only Status, Progress and IsChecked raise change
        /// notifications; the plain auto-properties are meant to be set before the row is shown.
        /// </summary>
        public class FileShareDownloadItemModel : ViewModelBase
        {
            private FileDownloadStatus status;
            private int progress;
            private bool isChecked;

            public FileDownloadStatus Status
            {
                get { return status; }
                set
                {
                    if (status == value)
                    {
                        return;
                    }
                    status = value;
                    RaisePropertyChanged("Status");
                }
            }

            public int Progress
            {
                get { return progress; }
                set
                {
                    if (progress == value)
                    {
                        return;
                    }
                    progress = value;
                    RaisePropertyChanged("Progress");
                }
            }

            /// <summary>
            /// 上传人编号
            /// </summary>
            public string UserNo
            {
                get;
                set;
            }
            /// <summary>
            /// 上传人
            /// </summary>
            public string UploadName
            {
                get;
                set;
            }
            /// <summary>
            /// 选中
            /// </summary>
            public bool IsChecked
            {
                get { return isChecked; }
                set
                {
                    if (isChecked == value)
                    {
                        return;
                    }
                    isChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }
            /// <summary>
            /// 文件名
            /// </summary>
            public string FileName
            {
                get ;
                set;
            }
            /// <summary>
            /// 文件路径
            /// </summary>
            public string FilePath
            {
                get;
                set;
            }
            /// <summary>
            /// 文件时间
            /// </summary>
            public string FileTime
            {
                get;
                set;
            }
            public long UploadTime
            {
                get;
                set;
            }

            public long FileSize
            {
                get;
                set;
            }

            /// <summary>
            /// 上传fileId
            /// </summary>
            public string FileId
            {
                get;
                set;
            }

            /// <summary>
            /// 唯一ID
            /// </summary>
            public string Id
            {
                get;
                set;
            }
        }
        /// <summary>
        /// 上传文件模型
        /// </summary>
        public class FileShareUploadItemModel : CommonModelBase
        {
            /// <summary>
            /// Upload row model. Status, Progress and FailMessage notify through CommonModelBase's
            /// RaisePropertyChanged, and the rest are plain values.
            /// </summary>
            private FileUploadStatus status;
            private int progress;

            /// <summary>
            /// Default failure text, shown until a handler or retry replaces it.
            /// </summary>
            private string failMessage = "上传失败！";
            public FileShareUploadItemModel()
            {
                // Every row gets a 32-hex-digit Id from the constructor, so even oversized files
                // never sent have one. UploadFile replaces it for files it starts.
                Id = Guid.NewGuid().ToString("N");
            }

            public FileUploadStatus Status
            {
                get { return status; }
                set
                {
                    if (status == value)
                    {
                        return;
                    }
                    status = value;
                    RaisePropertyChanged("Status");
                }
            }

            public int Progress
            {
                get { return progress; }
                set
                {
                    if (progress == value)
                    {
                        return;
                    }
                    progress = value;
                    RaisePropertyChanged("Progress");
                }
            }

            public string FailMessage
            {
                get { return failMessage; }
                set
                {
                    if (failMessage == value)
                    {
                        return;
                    }
                    failMessage = value;
                    RaisePropertyChanged("FailMessage");
                }
            }

            /// <summary>
            /// 文件名
            /// </summary>
            public string FileName
            {
                get;
                set;
            }
            /// <summary>
            /// 文件路径
            /// </summary>
            public string FilePath
            {
                get;
                set;
            }
            /// <summary>
            /// 文件时间
            /// </summary>
            public string FileTime
            {
                get;
                set;
            }

            public long UploadTime
            {
                get;
                set;
            }

            public long FileSize
            {
                get;
                set;
            }
            /// <summary>
            /// 上传fileId
            /// </summary>
            public string FileId
            {
                get;
                set;
            }
            /// <summary>
            /// 唯一ID
            /// </summary>
            public string Id
            {
                get;
                set;
            }

        }


        /// <summary>
        /// Model->Json封装父类
        /// </summary>
        public class Json_ProjectFile : Json_ResposeResultBase<List<ProjectFileItem>>
        {

        }
        /// <summary>
        /// Model-> 群文件
        /// </summary>
        public class ProjectFileItem
        {
            public string name { get; set; }
            public string id { get; set; }
            public string fastId { get; set; }
            /// <summary>
            /// Truncated to Int64 when read and then treated as kilobytes when shown.
            /// </summary>
            public double size { get; set; }
            /// <summary>
            /// Parsed with DateTime.TryParse as a local time and turned into milliseconds since the
            /// UTC epoch.
            /// </summary>
            public string uploadTime { get; set; }
            public string uploadRsglSysUserName { get; set; }
        }


    }

   
}
