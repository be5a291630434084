/*
 * Runs the shared-file window of one group chat: it fetches the group's file list over XMPP into
 * lstFile, which is bound to lvwFile, and lets the user download one or several files, upload one
 * file, delete checked files and sort the list. Each upload or download adds a
 * GroupFileProgressMvcModel at the top of lstProgress, which is bound to lvwProgress, and the HTTP
 * helper's events update that entry until it completes. A finished transfer is recorded in the
 * local file store through SaveDb, and ReadGroupFileInfo later reads those records to mark rows as
 * downloaded. InitUI must run first to bind the collections and hook up the handlers.
 * RegistSubMediator does the first load, and a successful upload reloads the list. Closing the
 * window while transfers are running asks for confirmation and then sets the cancel flag on each
 * running helper.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.Common.Receive;
using WelriLix.DataAccess.XMPP;
using WelriLix.mediators;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.mediators.chat.Group;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.File;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.Services;
using WelriLix.Views;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using MessageBox = System.Windows.MessageBox;
using FileType = WelriLix.PlainObject.Enum.FileType;

namespace WelriLix.mvc.mediators.chat.Group
{
    /// <summary>
    /// Mediator for one group's file window, registered under the key from GetKey(targetId);
    /// Dispose releases the popup entry under that same key.
    /// </summary>
    public class WinGroupFileShareMediator : PopUpMangerMediator
    {
        /// <summary>
        /// Group id: it keys the mediator, is sent as Licensee on upload, and selects the group in
        /// list and permission lookups.
        /// </summary>
        private string targetId;
        private WinGroupFileShare window;

        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        /// <summary>
        /// The base key comes from GetKey, so each group gets its own key, e.g. targetId "g1" gives
        /// "g1_FileShare".
        /// </summary>
        public WinGroupFileShareMediator(string targetId, WinGroupFileShare ui) : base(GetKey(targetId), ui)
        {
            this.targetId = targetId;
            window = ui;
        }

        /// <summary>
        /// Rows of the file list, bound as ItemsSource of lvwFile in InitUI; background tasks
        /// change it only through DispatcherHelper calls.
        /// </summary>
        ObservableCollection<GroupFileViewModel> lstFile = new ObservableCollection<GroupFileViewModel>();

        /// <summary>
        /// One entry per transfer, newest first because entries are inserted at index 0; this class
        /// only inserts, never removes.
        /// </summary>
        ObservableCollection<GroupFileProgressMvcModel> lstProgress = new ObservableCollection<GroupFileProgressMvcModel>();

        /// <summary>
        /// Member values match the SelectedIndex values 0 to 3 of cboSort, as mapped in
        /// CboSortOnSelectionChanged.
        /// </summary>
        public enum CompareType
        {
            UploadTime = 0,
            UploadUser = 1,
            FileName = 2,
            FileSize = 3
        }

        /// <summary>
        /// Starts as UploadTime (0), so before the user picks an order Sort lists the newest
        /// uploads first.
        /// </summary>
        private CompareType compareType;
        private bool isShowDig = true;
        private bool showDlgValue = true;
        /// <summary>
        /// Target paths already handed out during one batch download, so two checked files with the
        /// same name get different paths even though neither exists on disk yet.
        /// </summary>
        private List<string> lstFileName = new List<string>();
        public static string GetKey(string targetId)
        {
            return string.Format("{0}_FileShare", targetId);
        }

        /// <summary>
        /// Removes this window's popup registration before the base class disposes.
        /// </summary>
        public override void Dispose()
        {
            PopWindowMangerProxy.Instance.Dispose(GetKey(targetId));
            base.Dispose();
        }
        protected override void InitUI()
        {
            base.InitUI();
            // When no group model is found the name label keeps its design-time content.
            GroupInfoModelBase model = GroupFactory.GetGroupModel(targetId);

            if (model != null)
            {
                window.lbnaturalName.Content = model.NodeName;
            }

            // The handlers below are attached to lvwFile itself, so Checked, Unchecked and Click
            // events bubbling up from any row template reach a single handler each.
            window.cboSort.SelectionChanged += CboSortOnSelectionChanged;
            window.lvwFile.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(CheckBoxChecked));
            window.lvwFile.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(CheckBoxChecked));
            window.lvwFile.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(LvwButtonClick));
            window.btnDeleteFile.Click += BtnDeleteFileOnClick;
            window.btnUploadFile.Click += BtnUploadFileOnClick;
            window.btnDownloadLst.Click += BtnDownloadLstOnClick;
            // Items must be empty before ItemsSource is set, otherwise WPF throws an
            // InvalidOperationException.
            window.lvwFile.Items.Clear();
            window.lvwFile.ItemsSource = lstFile;
            window.lvwProgress.Items.Clear();
            window.lvwProgress.ItemsSource = lstProgress;
        }

        /// <summary>
        /// Only unfinished transfers trigger the prompt; declining returns without closing, while
        /// OK sets the cancel flag on each unfinished helper and closes without waiting for them to
        /// stop.
        /// </summary>
        protected override void WMbtClose_Click(object sender, EventArgs e)
        {
            if (lstProgress != null && lstProgress.Count > 0)
            {
                var lst = lstProgress.Where(m => m.IsComplete == false).ToList();
                if (lst.Count > 0)
                {
                    if (ShowDialogResult("您有文件正在上传或下载，确认关闭窗口么？这将导致文件上传或下载失败。", "提示")
                        == MessageBoxResult.OK)
                    {
                        foreach (var model in lst)
                        {
                            if (!model.IsComplete)
                            {
                                if (model.HttpDownload != null)
                                {
                                    model.HttpDownload.IsCancelDownload = true;
                                }
                                if (model.HttpUpload != null)
                                {
                                    model.HttpUpload.IsCancelUpload = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            
            base.WMbtClose_Click(sender, e);
        }

        /// <summary>
        /// Walks up the visual tree until it finds an element whose runtime type is exactly T
        /// (subclasses do not match) and returns it, or null when the root is passed; callers cast
        /// the result.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            return source;
        }

        /// <summary>
        /// Handles every button click bubbling out of lvwFile. It finds the row that holds the
        /// clicked button and selects only that row, so SelectedItem yields the row's model, then
        /// it acts on the button's Tag.
        /// </summary>
        private void LvwButtonClick(object sender, RoutedEventArgs e)
        {
            var btn = e.OriginalSource as Button;
            if (btn == null)
            {
                return;
            }

            var item = VisualUpwardSearch<ListViewItem>(e.OriginalSource as DependencyObject) as ListViewItem;

            if (item == null)
            {
                return;
            }

            // Clearing the selection first leaves the clicked row as the only selected item.
            window.lvwFile.SelectedItem = null;
            item.IsSelected = true;
            GroupFileViewModel model = window.lvwFile.SelectedItem as GroupFileViewModel;
            if (model == null)
            {
                return;
            }
            // The Tag picks the action; any value other than the four cases falls through the
            // switch and does nothing.
            string tag = btn.Tag.ToString();

            switch (tag)
            {
                case "Download":
                    // Downloads into the saved default folder; the progress popup opens only when
                    // DownloadFile actually started a transfer.
                    if (!DownloadFile(model, AppInitProxy.Instance.FileSaveAsPath))
                    {
                        return;
                    }
                    window.popProgress.IsOpen = true;
                    break;

                case "SaveTo":
                    // The chosen folder is also stored as the new default save path for later
                    // downloads.
                    FolderBrowserDialog dig = new FolderBrowserDialog();
                    dig.SelectedPath = AppInitProxy.Instance.FileSaveAsPath;
                    if (dig.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    string dir = dig.SelectedPath;
                    AppInitProxy.Instance.FileSaveAsPath = dir;
                    if (!DownloadFile(model, dir))
                    {
                        return;
                    }
                    window.popProgress.IsOpen = true;
                    break;

                // When the local file is gone, its record is deleted and the row is reset to not
                // downloaded and idle, so the Download button is offered again.
                case "OpenFile":
                    string filePath = model.FilePath;
                    if (File.Exists(filePath))
                    {
                        Process.Start(filePath);
                    }
                    else
                    {
                        ShowDialog("文件已删除或者移除，请重新下载！", "提示");
                        FileProxy.GetInstance().Delete(model.FileId);
                        model.IsNotDownloading = true;
                        model.IsDownload = false;
                    }
                    return;

                case "OpenDir":
                    string dirPath = model.FilePath;
                    if (File.Exists(dirPath))
                    {
                        // Explorer's /select switch opens the containing folder with the file
                        // highlighted.
                        string cmdArg = string.Format("/select,\"{0}\"", dirPath);
                        Process.Start("Explorer", cmdArg);
                    }
                    else
                    {
                        ShowDialog("文件已删除或者移除，请重新下载！", "提示");
                        FileProxy.GetInstance().Delete(model.FileId);
                        model.IsNotDownloading = true;
                        model.IsDownload = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Batch download of checked rows: rows already downloaded are only counted, rows currently
        /// downloading are skipped, and the rest start with isCheck true. Example: three rows
        /// checked, one already downloaded and two new, gives downFileCount 2 and downOverCount 1,
        /// so the popup opens. If only rows that are downloading are checked, both counts stay 0
        /// and the select-a-file prompt appears.
        /// </summary>
        private void BtnDownloadLstOnClick(object sender, RoutedEventArgs e)
        {
            if (lstFile.Count == 0)
            {
                return;
            }

            int downFileCount = 0;
            int downOverCount = 0;
            // A fresh list so names reserved by an earlier batch do not force extra numbering in
            // this one.
            lstFileName = new List<string>();
            foreach (GroupFileViewModel model in lstFile)
            {
                if (model.IsChecked)
                {
                    if (model.IsDownload)//下载完成，再次点击的是查看
                    {
                        downOverCount++;
                        continue;
                    }
                    if (!model.IsNotDownloading)
                    {
                        continue;
                    }
                    if (DownloadFile(model, AppInitProxy.Instance.FileSaveAsPath, true))
                    {
                        downFileCount++;
                    }
                    
                }
            }
            // Neither started nor finished means nothing usable was checked.
            if (downFileCount == 0 && downOverCount == 0)
            {
                ShowDialog("请选择您要下载的文件。", "提示");
                return;
            }
            if (downFileCount == 0 && downOverCount > 0)
            {
                ShowDialog("您选择的文件已经下载完成。", "提示");
                return;
            }

            window.popProgress.IsOpen = true;
            // Reservations only cover a single batch, so they are dropped once all of its target
            // paths have been chosen.
            lstFileName = new List<string>();
        }

        /// <summary>
        /// Uploads one picked file, and only after CheckFile accepts its size.
        /// </summary>
        private void BtnUploadFileOnClick(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();

            if (fileDialog.ShowDialog() == true && CheckFile(fileDialog.FileName))
            {
                UploadFile(fileDialog.FileName);
                window.popProgress.IsOpen = true;
            }
        }

        /// <summary>
        /// Rejects files larger than 1 GiB (1 × 1024 × 1024 × 1024 = 1,073,741,824 bytes) and tells
        /// the user why; a file of exactly that size passes, because the test is strictly greater.
        /// </summary>
        private bool CheckFile(string fileName)
        {
            bool result = true;
            FileInfo info = new FileInfo(fileName);
            if (info.Length > 1 * 1024 * 1024 * 1024L)
            {
                ShowDialog("单次上传的文件不能超过1G。", "提示");
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns a path that does not exist on disk and, when isCheck is set, is not already
        /// reserved in lstFileName, reserving it in that case. Example: if C:\d\a.txt and
        /// C:\d\a(1).txt both exist, the result is C:\d\a(2).txt. If the name is free on disk and
        /// isCheck is false, it is returned unchanged.
        /// </summary>
        private string GetFileName(string fileName,bool isCheck)
        {
            bool exists = File.Exists(fileName);//判断文件是否存在

            if (!exists)
            {
                if (isCheck)
                {
                    // With isCheck, a name that is free on disk but already handed to an earlier
                    // file in this batch is treated as taken.
                    exists = lstFileName.Contains(fileName);
                    if (!exists)
                    {
                        lstFileName.Add(fileName);
                    }
                }
            }
            if (exists)
            {
                string newFilePath = string.Empty;//存储修改后文件名 
                string dirPath = Path.GetDirectoryName(fileName);//文件父级目录  
                string fileExtension = Path.GetExtension(fileName);//后缀名  
                string filenameWithoutExtensiion = Path.GetFileNameWithoutExtension(fileName);//文件名无后缀名
                // Numbering starts at 1 and goes up until a free candidate is found.
                long i = 1;
                while (true)
                {
                    //重新命名文件名  
                    newFilePath = dirPath + "\\" + filenameWithoutExtensiion + "(" + i + ")" + fileExtension;
                    if (!File.Exists(newFilePath))
                    {
                        // With isCheck, a candidate that is free on disk but already reserved is
                        // skipped and the counter moves on.
                        if (isCheck)
                        {
                            bool exit = lstFileName.Contains(newFilePath);
                            if (!exit)
                            {
                                lstFileName.Add(newFilePath);
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    i++;
                }
                return newFilePath;
            }
            else
            {
                return fileName;
            }
        }

        /// <summary>
        /// Creates the progress entry first so it shows at once, wires the helper's events, fills
        /// the request and starts the upload. The completion handler reads info.FileId through the
        /// captured object when the upload ends, not at this point.
        /// </summary>
        private void UploadFile(string fileName)
        {
            JsonFileSendInfo info = new JsonFileSendInfo();
            GroupFileProgressMvcModel progress = new GroupFileProgressMvcModel();
            progress.FileName = Path.GetFileName(fileName);
            progress.IsUpload = true;
            progress.ProgressResult = "0";
            progress.OprateText = "取消上传";
            lstProgress.Insert(0, progress);

            HttpUploadHelper helper = new HttpUploadHelper();
            // Every outcome sets ProgressResult to "1" and IsComplete; only Success writes a local
            // record with status 100 and reloads the list so the new file appears.
            helper.UploadCompleted += (sender, args) =>
            {
                DispatcherHelper.Invoke(() =>
                {
                    progress.ProgressResult = "1";
                    progress.IsComplete = true;
                    switch (args.Status)
                    {
                        case UploadStatus.Success:
                            progress.OprateText = "打开";
                            progress.ProgressResultStr = "上传成功";
                            SaveDb(progress.FileName, info.FileId, fileName, args.FileSize, 100);
                            ReadGroupFileInfo();
                            break;

                        case UploadStatus.CancelUpload:
                            progress.OprateText = "重新上传";
                            progress.ProgressResultStr = "取消上传";
                            break;

                        case UploadStatus.Occupy:
                            progress.OprateText = "重新上传";
                            progress.ProgressResultStr = "上传失败,文件被占用";
                            break;

                        default:
                            progress.OprateText = "重新上传";
                            progress.ProgressResultStr = "上传失败";
                            break;
                    }
                });
            };
            // Progress values are applied through DispatcherHelper, like the completion handler.
            helper.UploadProgress += (sender, args) =>
            {
                DispatcherHelper.Invoke(() =>
                {
                    progress.Percent = args.UploadPercent;
                    progress.UploadSize = string.Format("({0}/{1})", args.UploadSizeStr, args.FileSizeStr);
                    progress.Speed = args.UploadSpeed;
                    progress.RemainTime = args.RemainTimeStr;
                });
            };
            // Credentials come from the registered XMPP user, and Licensee carries the group id
            // with the GroupShare user type.
            info.Cversion = "100";
            info.UserNo = MyXmppObject.RegisterUser.UserName;
            info.Password = MyXmppObject.RegisterUser.PassWord;
            info.Licensee = targetId;
            info.FileUserType = FileUserType.GroupShare;
            info.FilePath = fileName;
            info.FileType = FileType.Default;
            ILocalSetting setting = LocalSettingProxy.GetInstance();
            // The upload URL is built from the file-transfer address and port in local settings,
            // together with the file user type.
            string url = GetFileURL.getUploadFileURL(setting.FileTranslateAddress, setting.FileTranslatePort, info.FileUserType);
            string requestData = WelriLix.Common.Request.RequestJsonFileSend.GetJsonValue(info);
            helper.StartUpload(info.FilePath, info.FileId,requestData,url);
            // The helper is stored on the progress entry so that closing the window can set its
            // cancel flag.
            progress.HttpUpload = helper;
        }

        /// <summary>
        /// Writes one local record with the file id as both fileId and key and the local path in
        /// sourceUrl. ReadGroupFileInfo later reads sourceUrl back as FilePath. Callers pass status
        /// 100 after an upload and 101 after a download.
        /// </summary>
        private void SaveDb(string fileName, string fileId, string filePath, long fileSize,int status)
        {
            fileInfoModel model = new fileInfoModel();
            model.fileId = fileId;
            model.fileType = ((int)FileType.Default).ToString();
            model.key = fileId;
            model.name = fileName;
            model.size = fileSize.ToString();
            model.sourceUrl = filePath;
            model.mtime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            model.status = status.ToString();
            FileProxy.GetInstance().Insert(model);
        }

        /// <summary>
        /// Starts one download and returns true, or returns false without doing anything when the
        /// server name gives no usable file name. Path.GetFileName drops any directory part, so the
        /// file lands directly in dir; e.g. "docs/report.pdf" is saved as dir\report.pdf, and "."
        /// or ".." are refused.
        /// </summary>
        private bool DownloadFile(GroupFileViewModel model, string dir ,bool isCheck = false)
        {
            string shareName = Path.GetFileName(model.FileName);
            if (string.IsNullOrEmpty(shareName) || shareName == "." || shareName == "..")
            {
                return false;
            }
            string fileName = Path.Combine(dir, shareName);

            // isCheck is true only for batch downloads, where lstFileName reserves names across
            // the batch.
            fileName = GetFileName(fileName, isCheck);
            GroupFileProgressMvcModel progress = new GroupFileProgressMvcModel();
            progress.FileName = Path.GetFileName(fileName);
            progress.IsUpload = false;
            progress.ProgressResult = "0";
            progress.OprateText = "取消下载";
            lstProgress.Insert(0, progress);
            HttpDownloadHelper helper = new HttpDownloadHelper();
            string groupArg = ChatProcess2.GetImageDownloadUrlArg(model.FileId);
            // Copies the helper's progress figures onto the entry; the size text shows as
            // "(done/total)".
            helper.DownloadProgress += (sender, args) =>
            {
                progress.Percent = args.DownloadPercent;
                progress.UploadSize = string.Format("({0}/{1})", args.DownloadSizeStr, args.FileSizeStr);
                progress.Speed = args.DownloadSpeed;
                progress.RemainTime = args.RemainTimeStr;
            };
            // Each outcome sets IsNotDownloading back to true so the row can start again. Only
            // Success marks the row downloaded, stores its path and writes a local record with
            // status 101 and the server-reported size.
            helper.DownloadCompleted += (sender, args) =>
            {
                DispatcherHelper.Invoke(() =>
                {
                    progress.ProgressResult = "1";
                    progress.IsComplete = true;
                    switch (args.Status)
                    {
                        case DownloadStatus.Success:
                            model.IsNotDownloading = true;
                            model.IsDownload = true;
                            model.FilePath = fileName;
                            progress.ProgressResultStr = "下载成功";
                            progress.OprateText = "打开";
                            SaveDb(progress.FileName, model.FileId, fileName, model.FileSize, 101);
                            break;

                        case DownloadStatus.CancelDownload:
                            model.IsNotDownloading = true;
                            progress.OprateText = "重新下载";
                            progress.ProgressResultStr = "取消下载";
                            break;
                        case DownloadStatus.CreateFail:
                            model.IsNotDownloading = true;
                            progress.OprateText = "重新下载";
                            progress.ProgressResultStr = "下载失败,创建文件失败";
                            break;

                        default:
                            model.IsNotDownloading = true;
                            progress.OprateText = "重新下载";
                            progress.ProgressResultStr = "下载失败";
                            break;
                    }
                });
            };
            // The expected size from the list row is passed along with the unique target path and
            // the download argument built from the file id.
            helper.StartDownload(model.FileSize, fileName, groupArg, null);
            progress.HttpDownload = helper;
            // Marking the row busy makes batch downloads skip it until the completion handler
            // clears the flag.
            model.IsNotDownloading = false;
            
            return true;
        }

        /// <summary>
        /// Deletes checked rows the user may delete: files the user uploaded (UserNo equals the
        /// login user name) or any file when GetGroupIsAdmin is true. The prompts differ for one
        /// checked row and several. Example: three checked, two allowed, gives
        /// "您选中了3个文件，当前有权限删除2个". Server calls run on a background task, and only rows whose delete
        /// reply is Success are removed.
        /// </summary>
        private void BtnDeleteFileOnClick(object sender, RoutedEventArgs e)
        {
            List<GroupFileViewModel> lstDelete = new List<GroupFileViewModel>();
            if (lstFile != null && lstFile.Count > 0)
            {
                int selCount = lstFile.Count(m => m.IsChecked);

                if (selCount > 0)
                {
                    GroupInfoModelBase model = GroupFactory.GetGroupModel(targetId);
                    if (model == null)
                    {
                        return;
                    }
                    int unCanDel = 0;
                    foreach (GroupFileViewModel fileModel in lstFile)
                    {
                        if (fileModel.IsChecked)
                        {
                            bool canDel = false;
                            if (fileModel.UserNo == XMPPServerProxy.Instance.GetLoginUser().UserName)
                            {
                                canDel = true;
                            }
                            else
                            {
                                canDel = GroupFactory.GetGroupIsAdmin(model);
                            }
                            if (canDel)
                            {
                                lstDelete.Add(fileModel);
                            }
                            else
                            {
                                unCanDel++;
                            }
                        }
                    }
                    // Allowed plus refused equals the number of checked rows, so this branch means
                    // exactly one row was checked.
                    if (lstDelete.Count + unCanDel == 1)
                    {
                        if (lstDelete.Count == 0)
                        {
                            ShowDialog("您没有权限删除此文件。","提示");
                            return;
                        }

                        string temp = string.Format("您确定要删除此文件吗？");
                        if (ShowDialogResult(temp, "提示") != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (lstDelete.Count == 0)
                        {
                            string msg = string.Format("您选中了{0}个文件，没有权限删除，请联系管理员。", selCount);
                            ShowDialog(msg, "提示");
                            return;
                        }

                        string confirm = string.Format("您选中了{0}个文件，当前有权限删除{1}个，您确定要删除吗？", selCount, lstDelete.Count);
                        if (ShowDialogResult(confirm, "提示") != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }

                    Task.Factory.StartNew(() =>
                    {
                        foreach (var file in lstDelete)
                        {
                            // Each delete gets its own callback; a failed or timed-out reply
                            // leaves the row in place without a message.
                            XMPPServerProxy.Instance.DeleteGroupShareFile(file.FileId, (XmppIqReturnEventArgs arg) =>
                            {
                                if (arg.Status == IqReceiveStatus.Success)
                                {
                                    DispatcherHelper.BeginInvoke(() =>
                                    {
                                        lstFile.Remove(file);
                                    });
                                }
                            });
                        }
                        Thread.Sleep(50);
                    });
                }
                else
                {
                    ShowDialog("请选择您要删除的文件！", "提示");
                }
            }
        }

        /// <summary>
        /// Only the checkbox tagged "CheckAll" acts here, copying its state to every row; other
        /// checkboxes do nothing in this handler. Checked fires with IsChecked true and Unchecked
        /// with false, so Value is set in both.
        /// </summary>
        private void CheckBoxChecked(object sender, RoutedEventArgs e)
        {
            CheckBox box = e.OriginalSource as CheckBox;
            if (box == null)
            {
                return;
            }
            if (box.Tag == null)
            {
                return;
            }

            if (box.Tag.ToString() == "CheckAll")
            {
                foreach (GroupFileViewModel model in lstFile)
                {
                    model.IsChecked = box.IsChecked.Value;
                }
            }
        }

        /// <summary>
        /// An index outside 0 to 3, such as -1, keeps the previous order type, but Sort still runs.
        /// </summary>
        private void CboSortOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (window.cboSort.SelectedIndex)
            {
                case 0:
                    compareType = CompareType.UploadTime;
                    break;
                case 1:
                    compareType = CompareType.UploadUser;
                    break;
                case 2:
                    compareType = CompareType.FileName;
                    break;
                case 3:
                    compareType = CompareType.FileSize;
                    break;
            }
            Sort();
        }

        /// <summary>
        /// The first load of the file list happens when sub-mediators are registered.
        /// </summary>
        protected override void RegistSubMediator()
        {
            base.RegistSubMediator();

            ReadGroupFileInfo();
        }

        /// <summary>
        /// One row of the file list. Setters skip notification when the value is unchanged.
        /// FileSize notifies "FileSizeStr" and UploadTime notifies "UploadTimeStr", so bindings on
        /// the formatted strings refresh. FileId, FilePath and UserNo raise no notifications.
        /// </summary>
        public class GroupFileViewModel : ViewModelBase
        {
            private bool isChecked;
            private string fileName;
            private long fileSize;
            private string userName;
            private DateTime uploadTime;

            private bool isDownload;
            private bool isNotDownloading;

            public string FileId { get; set; }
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

            public string FileName
            {
                get
                {
                    return fileName;
                }
                set
                {
                    if (fileName == value)
                    {
                        return;
                    }
                    fileName = value;
                    RaisePropertyChanged("FileName");
                }
            }

            public string FilePath { get; set; }

            /// <summary>
            /// Size in bytes; ReadGroupFileInfo converts the server's kilobyte value before storing
            /// it.
            /// </summary>
            public long FileSize
            {
                get { return fileSize; }
                set
                {
                    if (fileSize == value)
                    {
                        return;
                    }
                    fileSize = value;
                    RaisePropertyChanged("FileSizeStr");
                }
            }


            /// <summary>
            /// Derived from fileSize on each read; the empty setter ignores assignments.
            /// </summary>
            public string FileSizeStr
            {
                get { return HttpHelper.GetByteSizeStr(fileSize); }
                set { }
            }

            public string UserName
            {
                get { return userName; }
                set
                {
                    if (userName == value)
                    {
                        return;
                    }
                    userName = value;
                    RaisePropertyChanged("UserName");
                }
            }

            public string UserNo
            {
                get;
                set;
            }

            public DateTime UploadTime
            {
                get { return uploadTime; }
                set
                {
                    if (uploadTime == value)
                    {
                        return;
                    }
                    uploadTime = value;
                    RaisePropertyChanged("UploadTimeStr");
                }
            }

            /// <summary>
            /// Formats the local upload time, e.g. 2024-01-02 03:04:05 style; the empty setter
            /// ignores assignments.
            /// </summary>
            public string UploadTimeStr
            {
                get { return uploadTime.ToString("yyyy-MM-dd HH:mm:ss"); }
                set
                {

                }
            }

            /// <summary>
            /// True once a local copy is recorded, either from the file store on load or after a
            /// successful download.
            /// </summary>
            public bool IsDownload
            {
                get { return isDownload; }
                set
                {
                    if (isDownload == value)
                    {
                        return;
                    }
                    isDownload = value;
                    RaisePropertyChanged("IsDownload");
                }
            }

            /// <summary>
            /// True while the row is idle and false from the start of a download until its
            /// completion handler runs.
            /// </summary>
            public bool IsNotDownloading
            {
                get { return isNotDownloading; }
                set
                {
                    if (isNotDownloading == value)
                    {
                        return;
                    }
                    isNotDownloading = value;
                    RaisePropertyChanged("IsNotDownloading");
                }
            }
        }

        /// <summary>
        /// One row of the transfer list. ProgressResult is "0" while running and "1" once finished,
        /// whatever the outcome. OprateText holds the label shown for the entry's action.
        /// IsComplete raises no notification and is read by the close handler. Only one of
        /// HttpUpload and HttpDownload is set on a given entry.
        /// </summary>
        public class GroupFileProgressMvcModel : ViewModelBase
        {
            private bool isUpload;
            private string uploadSize;
            private string fileName;
            private int percent;
            private string speed;
            private string remainTime;
            private string oprateText;

            private string progressResult = "";
            private string progressResultStr = "";

            public GroupFileProgressMvcModel()
            {
                IsComplete = false;
            }

            public bool IsComplete { get; set; }
            /// <summary>
            /// Notifies ProgressType rather than IsUpload, because the view shows the derived text;
            /// since the default is false, a download entry raises nothing here and already reads
            /// as a download.
            /// </summary>
            public bool IsUpload
            {
                get { return isUpload; }
                set
                {
                    if (isUpload == value)
                    {
                        return;
                    }
                    isUpload = value;
                    RaisePropertyChanged("ProgressType");
                }
            }

            /// <summary>
            /// Derived from isUpload; the empty setter ignores assignments.
            /// </summary>
            public string ProgressType
            {
                get
                {
                    if (isUpload)
                    {
                        return "文件上传";
                    }
                    return "文件下载";
                }
                set
                {
                }
            }

            public string UploadSize
            {
                get { return uploadSize; }
                set
                {
                    if (uploadSize == value)
                    {
                        return;
                    }
                    uploadSize = value;
                    RaisePropertyChanged("UploadSize");
                }
            }

            public string FileName
            {
                get { return fileName; }
                set
                {
                    if (fileName == value)
                    {
                        return;
                    }
                    fileName = value;
                    RaisePropertyChanged("FileName");
                }
            }

            public int Percent
            {
                get { return percent; }
                set
                {
                    if (percent == value)
                    {
                        return;
                    }
                    percent = value;
                    RaisePropertyChanged("Percent");
                }
            }

            public string Speed
            {
                get { return speed; }
                set
                {
                    if (speed == value)
                    {
                        return;
                    }
                    speed = value;
                    RaisePropertyChanged("Speed");
                }
            }

            public string RemainTime
            {
                get { return remainTime; }
                set
                {
                    if (remainTime == value)
                    {
                        return;
                    }
                    remainTime = value;
                    RaisePropertyChanged("RemainTime");
                }
            }

            public string OprateText
            {
                get { return oprateText; }
                set
                {
                    if (oprateText == value)
                    {
                        return;
                    }
                    oprateText = value;
                    RaisePropertyChanged("OprateText");
                }
            }

            public string ProgressResult
            {
                get { return progressResult; }
                set
                {
                    if (progressResult == value)
                    {
                        return;
                    }
                    progressResult = value;
                    RaisePropertyChanged("ProgressResult");
                }
            }

            public string ProgressResultStr
            {
                get { return progressResultStr; }
                set
                {
                    if (progressResultStr == value)
                    {
                        return;
                    }
                    progressResultStr = value;
                    RaisePropertyChanged("ProgressResultStr");
                }
            }

            public HttpUploadHelper HttpUpload { get; set; }

            public HttpDownloadHelper HttpDownload { get; set; }
        }

        /// <summary>
        /// Requests the group's share list and merges the reply into lstFile: rows missing from the
        /// reply are removed, new files are added on a background task, and existing rows get their
        /// name and time refreshed; Sort runs at the end. A successful reply that is null or empty
        /// leaves the rows as they are, and any other status shows an error and closes the window.
        /// </summary>
        public void ReadGroupFileInfo()
        {
            XMPPServerProxy.Instance.GetGroupShareFileList(targetId, (XmppIqReturnEventArgs arg) =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    if (arg.UserState == null)
                    {
                        return;
                    }
                    List<GroupFileModel> lstModel = arg.UserState as List<GroupFileModel>;
                    if (lstModel == null || lstModel.Count == 0)
                    {
                        return;
                    }
                    // Stale rows are found by file id and removed through DispatcherHelper before
                    // the merge starts.
                    if (lstFile.Count > 0)//移除已经删除的文件
                    {
                        List<string> lst = new List<string>();
                        lst = lstFile.Where(m => lstModel.Exists(n => n.FileId == m.FileId) == false)
                            .Select(m => m.FileId).ToList();
                        if (lst.Count > 0)
                        {
                            DispatcherHelper.Invoke(() =>
                            {
                                foreach (string id in lst)
                                {
                                    var model = lstFile.FirstOrDefault(m => m.FileId == id);
                                    if (model != null)
                                    {
                                        lstFile.Remove(model);
                                    }
                                }
                            });
                        }
                    }

                    // Builds rows on a background task. Each new row takes its user name from the
                    // local user cache when possible, and otherwise from a server query that falls
                    // back to "未知".
                    Task.Factory.StartNew(() =>
                    {
                        foreach (GroupFileModel model in lstModel)
                        {
                            var fileModel = lstFile.FirstOrDefault(m => m.FileId == model.FileId);
                            if (fileModel == null)
                            {
                                GroupFileViewModel file = new GroupFileViewModel();
                                file.FileName = model.FileName;
                                // The server size is in kilobytes, e.g. "10" becomes 10240 bytes.
                                file.FileSize = Convert.ToInt64(model.FileSize) * 1024;
                                file.IsChecked = false;
                                // Upload time is milliseconds since the Unix epoch in UTC; e.g.
                                // 86400000 gives 1970-01-02 00:00 UTC, which is then shown in
                                // local time.
                                DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                file.UploadTime = start.AddMilliseconds(Convert.ToInt64(model.UploadTime)).ToLocalTime();
                                file.IsNotDownloading = true;

                                file.UserNo = model.UserNo;
                                User userDate = UserProxy.Instance.GetUserBy(model.UserNo);
                                if (userDate != null)
                                {
                                    file.UserName = userDate.UserName;
                                }
                                else
                                {
                                    XMPPServerProxy.Instance.GetUserInfo((XmppIqReturnEventArgs e) =>
                                    {
                                        switch (arg.Status)
                                        {
                                            case IqReceiveStatus.Success:
                                                {
                                                    List<User> lstUser = e.UserState as List<User>;
                                                    if (lstUser != null && lstUser.Count > 0)
                                                    {
                                                        DispatcherHelper.Invoke(() =>
                                                        {
                                                            file.UserName = lstUser[0].UserName;
                                                        });
                                                    }
                                                    else
                                                    {
                                                        DispatcherHelper.Invoke(() =>
                                                        {
                                                            file.UserName = "未知";
                                                        });
                                                    }
                                                    break;
                                                }
                                            case IqReceiveStatus.TimeOut://超时
                                            case IqReceiveStatus.Fail://失败
                                                {
                                                    DispatcherHelper.Invoke(() =>
                                                    {
                                                        file.UserName = "未知";
                                                    });
                                                    break;
                                                }
                                        }
                                    }, new string[] { model.UserNo }, true);
                                }
                                file.FileId = model.FileId;

                                // A local record means the file was downloaded or uploaded here;
                                // its stored path becomes FilePath, and OpenFile checks later
                                // whether the file still exists.
                                var lstDb = FileProxy.GetInstance().GetFileInfo(model.FileId);
                                if (lstDb != null && lstDb.Count > 0)
                                {
                                    file.IsDownload = true;
                                    file.FilePath = lstDb[0].sourceUrl;
                                }
                                else
                                {
                                    file.IsDownload = false;
                                }

                                // The row is added through DispatcherHelper because this loop runs
                                // off the window's dispatcher.
                                DispatcherHelper.Invoke(() =>
                                {
                                    lstFile.Add(file);
                                });
                                Thread.Sleep(50);
                            }
                            else
                            {
                                // For rows already listed, only the name and upload time are
                                // refreshed; size, user and download state are kept.
                                DispatcherHelper.Invoke(() =>
                                {
                                    fileModel.FileName = model.FileName;
                                    DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                    fileModel.UploadTime = start.AddMilliseconds(Convert.ToInt64(model.UploadTime)).ToLocalTime();
                                });
                            }
                        }
                        // Sorting once after the whole merge applies the current order to the new
                        // rows too.
                        DispatcherHelper.Invoke(Sort);
                    });
                }
                else//超时、取消，失败，
                {
                    ShowDialogInvoke("获取群共享文件失败，请重新获取。", "提示");
                    // Closing goes through WMbtClose_Click, so running transfers still prompt
                    // before the window closes.
                    DispatcherHelper.Invoke(() => WMbtClose_Click(null, null));
                }
            });
        }

        /// <summary>
        /// Reorders lstFile in place using the current compareType: names, sizes and user names
        /// ascending, and upload time descending.
        /// </summary>
        public void Sort()
        {
            switch (compareType)
            {
                case CompareType.FileName:
                    lstFile.Sort((m, n) =>
                    {
                        // A culture-sensitive string comparison, ascending.
                        return m.FileName.CompareTo(n.FileName);
                    });
                    break;

                case CompareType.FileSize:
                    lstFile.Sort((m, n) =>
                    {
                        // Compares the byte sizes, smallest first.
                        return m.FileSize.CompareTo(n.FileSize);
                    }); break;

                case CompareType.UploadUser:
                    lstFile.Sort((m, n) =>
                    {
                        // User names are filled in asynchronously and may still be null; a null
                        // name sorts before any other name.
                        return string.Compare(m.UserName, n.UserName);
                    }); break;

                case CompareType.UploadTime:
                default:
                    lstFile.Sort((m, n) =>
                    {
                        // The arguments are reversed, so newest comes first; e.g. a file uploaded
                        // at 10:00 is listed before one uploaded at 09:00.
                        return n.UploadTime.CompareTo(m.UploadTime);
                    }); break;
            }
        }
    }
}
