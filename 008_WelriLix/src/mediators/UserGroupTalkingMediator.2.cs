/*
 * Runs a group chat window that is either a regular group view (UserGroupTalking) or a project
 * group view (ProjectGroupTalking), checking the view type at each UI access so one mediator
 * serves both. InitUI attaches the view's button, menu and download-proxy handlers, and Dispose
 * detaches the same set. A shared-file list of at most six newest entries is filled by an
 * asynchronous XMPP query and kept current by the download proxy's status and delete events.
 * Downloads started here put their ids in lstFileId, so only those produce a short bubble message,
 * hidden by a one-shot timer or a click. Member context-menu items for admin, transfer and removal
 * depend on _userRole, set by InitGroup and UpdateUserRole.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using AlreRa;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.mediators;
using WelriLix.mvc.mediators.chat.Group;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.FileProxy;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.ViewModels;
using WelriLix.ViewModels.MainProject;
using WelriLix.Views;

namespace WelriLix.mediators
{
    public class UserGroupTalkingMediator : ChatMediatorGroupBase
    {
        /// <summary>
        /// Assigned in InitUI, so Dispose detaches its events only when it is not null, for example
        /// when Dispose runs before InitUI.
        /// </summary>
        private FileDownloadProxy fileDownloadProxy;
        /// <summary>
        /// Rows shown in lvwGroupFileShare, which only the regular view binds; they are added and
        /// removed through DispatcherHelper because server and proxy callbacks can arrive off the
        /// UI thread.
        /// </summary>
        private ObservableCollection<GroupFileShowInfo> lstFile = new ObservableCollection<GroupFileShowInfo>();
        /// <summary>
        /// Created lazily by CreateTimer with due time and period -1, so it stays idle until
        /// BubbleShowMessage arms it.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Defaults to MEMBER, which hides every role-based menu item and disables the add and
        /// dissolve buttons until InitGroup finds the user's member entry.
        /// </summary>
        private GroupUserRole _userRole = GroupUserRole.MEMBER;

        /// <summary>
        /// Ids of downloads started from this window; an id leaves the list on complete, fail or
        /// any status other than started or downloading, so bubble messages stop at the first final
        /// status.
        /// </summary>
        private List<string> lstFileId = new List<string>();
        private string _groupGameoverIqid;

        /// <summary>
        /// Set in Kicking_menu_Click just before the kick request and read by
        /// GroupKickOutUserCallBack to update the member lists and the message.
        /// </summary>
        private string _removeUserName;
        private string _removeUserId;
        private string key;
        private ProjectGroupTalking ui;
        private string groupname;

        /// <summary>
        /// Full paths already returned by GetFileName with isCheck true, so the same name is not
        /// handed out twice even before the first file exists on disk.
        /// </summary>
        private List<string> lstFileName=new List<string>();
        /// <summary>
        /// Row model for one shared file; only Status raises PropertyChanged, so any change to the
        /// other properties after the row is bound is not announced to the view.
        /// </summary>
        public class GroupFileShowInfo : GalaSoft.MvvmLight.ViewModelBase
        {
            public string Id { get; set; }
            public string FilePath { get; set; }
            public string FileName { get; set; }
            public long FileSize { get; set; }
            public string FileId { get; set; }
            public WelriLix.PlainObject.Enum.FileDownloadStatus Status
            {
                get
                {
                    return status;
                }
                set
                {
                    // Assigning the same status again raises no notification.
                    if (status == value)
                        return;
                    status = value;
                    RaisePropertyChanged(() => Status);
                }
            }

            private WelriLix.PlainObject.Enum.FileDownloadStatus status;

            public void SetStatus(FileDownloadStatus status)
            {
                Status = status;
            }
        }

        /// <summary>
        /// Unlike the project constructor, this one registers no Messenger handler.
        /// </summary>
        public UserGroupTalkingMediator(UserGroupTalking ui, string key, string groupname)
            : base(key, ui, groupname)
        {
            _isGroupChat = true;
        }

        /// <summary>
        /// The base constructor runs first, so _targetID is expected to be set by the time
        /// RegistMessenger builds its token from it.
        /// </summary>
        public UserGroupTalkingMediator(ProjectGroupTalking ui, string key, string groupname)
            : base(key, ui, groupname)
        {
            _isGroupChat = true;
            RegistMessenger();
        }

        /// <summary>
        /// The token ends with this group's id, so only a message sent for this group reaches this
        /// handler; the bool payload is ignored, and Dispose removes the registration with
        /// Unregister(this).
        /// </summary>
        private void RegistMessenger()
        {
            Messenger.Default.Register<bool>(this, "OpenSMEsisProject" + _targetID, (M) =>
            {
                ChatProcess2.GetSMEsisProjectWebURL(_targetID);
            });
        }

        /// <summary>
        /// Any view that is not a UserGroupTalking goes through the ProjectGroupTalking cast, whose
        /// as-cast yields null for any other type.
        /// </summary>
        public object GetUI()
        {
            if (_viewUI is UserGroupTalking)
            {
                return _viewUI as UserGroupTalking;
            }
            else
            {
                return _viewUI as ProjectGroupTalking;
            }
        }

        protected override void RegistFileTransfer()
        {
            base.RegistFileTransfer();
        }

        /// <summary>
        /// Returns false for every call.
        /// </summary>
        protected override bool CheckIsFileTransfer()
        {
            return false;
        }

        /// <summary>
        /// Detaches the same handlers InitUI attached for the current view type, then drops the
        /// Messenger registration before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            if (fileDownloadProxy != null)
            {
                fileDownloadProxy.FileDownloadStatusChanged -= FileDownloadProxyOnFileStatusChanged;
                fileDownloadProxy.FileDelete -= FileDownloadProxyOnFileDelete;
            }
            // The regular view has seven handlers to detach, the project view only three, matching
            // InitUI.
            if (GetUI() is UserGroupTalking)
            {
                UserGroupTalking uiTmp = GetUI() as UserGroupTalking;
                uiTmp.btnGroupSet.Click -= BtnGroupSet_Click;
                uiTmp.btnAddDiscuss.Click -= BtnAddDiscuss_Click;
                uiTmp.btnGroupFileShare.Click -= BtnGroupFileShareOnClick;
                uiTmp.lblFileMore.MouseDown -= LblFileMoreOnMouseDown;
                uiTmp.GroupFileMenuMessage -= GroupFileMenuMessage;
                uiTmp.WMbtAddUser.Click -= WMbtAddUserOnClick;
                uiTmp.WMbtDissolution.Click -= WMbtDissolutionOnClick;
            }
            else
            {
                ProjectGroupTalking uiTmp = GetUI() as ProjectGroupTalking;
                uiTmp.btnGroupFileShare.Click -= BtnGroupFileShareOnClick;
                uiTmp.lblFileMore.MouseDown -= LblFileMoreOnMouseDown;
                uiTmp.GroupFileMenuMessage -= GroupFileMenuMessage;
            }
            Messenger.Default.Unregister(this);
            base.Dispose();
        }

        /// <summary>
        /// Returns GroupChat for both view types; GetAnalysisChatType is where the two are told
        /// apart.
        /// </summary>
        protected override Common.ChatType GetCurChatType()
        {
            return Common.ChatType.GroupChat;
        }

        /// <summary>
        /// Base setup runs first; the proxy events are attached before the file list is requested,
        /// so status changes that arrive while the list loads are handled.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            fileDownloadProxy = FileDownloadProxy.Instance;
            fileDownloadProxy.FileDownloadStatusChanged += FileDownloadProxyOnFileStatusChanged;
            fileDownloadProxy.FileDelete += FileDownloadProxyOnFileDelete;
            if (GetUI() is UserGroupTalking)
            {
                UserGroupTalking uiTmp = GetUI() as UserGroupTalking;
                uiTmp.btnGroupSet.Click += BtnGroupSet_Click;
                uiTmp.btnAddDiscuss.Click += BtnAddDiscuss_Click;
                uiTmp.btnGroupFileShare.Click += BtnGroupFileShareOnClick;
                uiTmp.lblFileMore.MouseDown += LblFileMoreOnMouseDown;
                uiTmp.GroupFileMenuMessage += GroupFileMenuMessage;
                uiTmp.WMbtAddUser.Click += WMbtAddUserOnClick;
                uiTmp.WMbtDissolution.Click += WMbtDissolutionOnClick;
                // ReadGroupFileInfo returns at once and rows arrive later through its callback;
                // binding ItemsSource afterwards still shows them because ObservableCollection
                // announces each Add.
                ReadGroupFileInfo();
                uiTmp.lvwGroupFileShare.ItemsSource = lstFile;
            }
            else
            {
                // The project view gets its own view model as DataContext and never loads lstFile.
                ProjectGroupTalking uiTmp = GetUI() as ProjectGroupTalking;
                ProjectGroupViewModel vmodel = new ProjectGroupViewModel(_targetID);
                uiTmp.DataContext = vmodel;
                uiTmp.btnGroupFileShare.Click += BtnGroupFileShareOnClick;
                uiTmp.lblFileMore.MouseDown += LblFileMoreOnMouseDown;
                uiTmp.GroupFileMenuMessage += GroupFileMenuMessage;
            }
        }

        /// <summary>
        /// The list is cleared first, so an offline user sees an empty list instead of stale rows.
        /// </summary>
        public void ReadGroupFileInfo()
        {
            lstFile.Clear();
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.OFFLINE)
            {
                return;
            }
            // The callback adds nothing when the query fails, carries no state, or returns a null
            // or empty list.
            XMPPServerProxy.Instance.GetGroupShareFileList(_targetID, arg =>
            {
                if (arg.Status == IqReceiveStatus.SUCCESS)
                {
                    if (arg.UserState == null) return;
                    List<GroupFileModel> lstFileModel = arg.UserState as List<GroupFileModel>;
                    if (lstFileModel == null || lstFileModel.Count == 0)
                        return;
                    // Blocks the callback thread for one second before the list is processed.
                    Thread.Sleep(1000);

                    //按上传时间降序排序
                    lstFileModel.Sort((m, n) =>
                    {
                        DateTime mDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        DateTime mTime = mDate.AddMilliseconds(Convert.ToInt64(m.UploadTime));
                        DateTime nDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        var nTime = nDate.AddMilliseconds(Convert.ToInt64(n.UploadTime));
                        return nTime.CompareTo(mTime);
                    });

                    // Only the six newest files are shown; with ten files, GetRange keeps indexes
                    // 0 to 5.
                    if (lstFileModel.Count > 6)
                    {
                        lstFileModel = lstFileModel.GetRange(0, 6);
                    }
                    foreach (GroupFileModel fileModel in lstFileModel)
                    {
                        GroupFileShowInfo info = new GroupFileShowInfo();
                        info.Id = fileModel.Id;
                        info.FileName = fileModel.FileName;
                        info.FileId = fileModel.FileId;
                        // The server size is multiplied by 1024, so "15" becomes 15360.
                        info.FileSize = (Convert.ToInt64(fileModel.FileSize) * 1024);
                        // Status and local path come from the proxy's own record for this Id and
                        // FileId, so a file downloaded earlier shows its finished state and can be
                        // opened.
                        DownloadArg arg4 = fileDownloadProxy.GetFileDownloadStatus(info.Id, info.FileId);
                        info.SetStatus(arg4.FileDownloadStatus);
                        info.FilePath = arg4.FileName;
                        //处理在子线程里面不能添加集合元素
                        DispatcherHelper.Invoke(() =>
                        {
                            lstFile.Add(info);
                        });
                        Thread.Sleep(10);
                    }
                }
            });
        }

        /// <summary>
        /// Matches on FileId, not Id, and checks no target id; ToList takes a snapshot so the
        /// search does not enumerate a collection the UI thread may change.
        /// </summary>
        private void FileDownloadProxyOnFileDelete(object sender, string fileId)
        {
            List<GroupFileShowInfo> lstObj = lstFile.ToList();
            GroupFileShowInfo info = lstObj.FirstOrDefault(m => m.FileId == fileId);
            if (info == null)
                return;
            DispatcherHelper.BeginInvoke(() =>
            {
                lstFile.Remove(info);
            });
        }

        /// <summary>
        /// Events for other groups are ignored; every row in this group gets its status updated,
        /// but a message is shown only for ids this window started.
        /// </summary>
        private void FileDownloadProxyOnFileStatusChanged(object sender, DownloadArg e)
        {
            if (e.TargetId != _targetID)
            {
                return;
            }
            GroupFileShowInfo info = lstFile.FirstOrDefault(m => m.Id == e.Id);
            if (info == null)
                return;
            info.SetStatus(e.FileDownloadStatus);
            if (!lstFileId.Contains(e.Id))
            {
                return;
            }
            string message = string.Empty;
            switch (e.FileDownloadStatus)
            {
                case FileDownloadStatus.DOWNLOAD_STARTED:
                case FileDownloadStatus.DOWNLOADING:
                    message = "文件下载中...";
                    break;
                case FileDownloadStatus.DOWNLOAD_COMPLETE:
                    lstFileId.Remove(e.Id);
                    message = "文件下载完成！";
                    break;
                case FileDownloadStatus.DOWNLOAD_FAIL:
                    lstFileId.Remove(e.Id);
                    message = "文件下载失败!";
                    break;
                // Any other status ends tracking without a message.
                default:
                    lstFileId.Remove(e.Id);
                    break;
            }
            if (!string.IsNullOrEmpty(message))
            {
                BubbleShowMessage(message);
            }
        }

        /// <summary>
        /// The view sends one of four command words; any other word does nothing.
        /// </summary>
        private void GroupFileMenuMessage(string s, GroupFileShowInfo info)
        {
            switch (s)
            {
                case "download":
                    // Downloads into the remembered save folder and lets the proxy pick the final
                    // name, with isCheck set to true.
                    DownloadFile(info, AppInitProxy.Instance.FileSaveAsPath);
                    break;
                case "save":
                    SaveFileDialog dialog = new SaveFileDialog();
                    // TrimStart drops the leading dot, and the result is used in both the
                    // filter and the default extension. A file name with no extension gives an
                    // empty string here.
                    string extension = Path.GetExtension(info.FileName).TrimStart('.');
                    dialog.DefaultExt = extension;
                    dialog.Filter = string.Format("{0}文件|*.{0}", extension);
                    dialog.FileName = info.FileName;
                    dialog.OverwritePrompt = true;
                    dialog.InitialDirectory = AppInitProxy.Instance.FileSaveAsPath;
                    bool? b = dialog.ShowDialog();
                    // ShowDialog returns null or false on cancel; only an explicit true starts the
                    // download.
                    if (b.HasValue && b.Value)
                    {
                        var dir = Path.GetDirectoryName(dialog.FileName);
                        // The chosen folder becomes the next InitialDirectory and the target for
                        // the plain download command.
                        AppInitProxy.Instance.FileSaveAsPath = dir;
                        DownloadSaveFile(info, dialog.FileName);
                    }
                    break;
                case "open":
                    {
                        string path = info.FilePath;
                        // FilePath comes from the proxy record or an earlier Download; when the
                        // file is gone, the proxy is told through FileNotFound so its record can
                        // be updated.
                        if (File.Exists(path))
                        {
                            Process.Start(path);
                        }
                        else
                        {
                            ShowDialog("文件已删除或者移除，请重新下载！", "提示");
                            fileDownloadProxy.FileNotFound(info.Id);
                        }
                    }
                    break;
                case "openDir":
                    {
                        string path = info.FilePath;
                        if (File.Exists(path))
                        {
                            // Explorer's /select switch opens the folder with the file
                            // highlighted; the quotes keep paths with spaces in one argument.
                            string args = string.Format(@"/select,""{0}""", path);
                            Process.Start("Explorer", args);
                        }
                        else
                        {
                            ShowDialog("文件已删除或者移除，请重新下载！", "提示");
                            fileDownloadProxy.FileNotFound(info.Id);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Save-as path: the name the user chose goes through the proxy with isCheck set to false
        /// and is then downloaded.
        /// </summary>
        private void DownloadSaveFile(GroupFileShowInfo info, string fileName)
        {
            fileName = fileDownloadProxy.GetFileName(fileName, false);
            Download(info, fileName);
        }

        /// <summary>
        /// Path.GetFileName keeps only the last segment of the server name, so "a\b.txt" becomes
        /// "b.txt" and the file lands in dir; names made only of dots and spaces, such as "..",
        /// start no download.
        /// </summary>
        private void DownloadFile(GroupFileShowInfo info, string dir)
        {
            string name = Path.GetFileName(info.FileName);
            if (string.IsNullOrEmpty(name) || name.Trim('.', ' ').Length == 0)
                return;
            string fileName = Path.Combine(dir, name);
            fileName = fileDownloadProxy.GetFileName(fileName, true);
            Download(info, fileName);
        }

        private void Download(GroupFileShowInfo info, string fileName)
        {
            // The id is tracked before DownloadFile is called, so any status event raised for it,
            // even during the call, produces a bubble message.
            info.FilePath = fileName;
            lstFileId.Add(info.Id);
            FileDownloadStatus status = fileDownloadProxy.DownloadFile(info.Id, info.FileId, info.FileName, fileName, info.FileSize, _targetID);
            // The status returned by the call is also applied directly to the row.
            info.SetStatus(status);
        }

        /// <summary>
        /// Each new message sets the text, re-arms the timer for one firing after 2000 ms (period
        /// -1) and shows the bubble, so a newer message restarts the two-second countdown.
        /// </summary>
        private void BubbleShowMessage(string str)
        {
            ShowBubble(str);
            CreateTimer();
            timer.Change(2000, -1);
            ShowBubble(true);
        }

        /// <summary>
        /// The early return attaches the bubble's MouseDown handler only once, however many
        /// messages are shown.
        /// </summary>
        private void CreateTimer()
        {
            if (timer != null)
                return;

            if (GetUI() is UserGroupTalking)
            {
                (GetUI() as UserGroupTalking).BubbleGrid.MouseDown += BubbleGridOnMouseDown;
            }
            else
            {
                (GetUI() as ProjectGroupTalking).BubbleGrid.MouseDown += BubbleGridOnMouseDown;
            }
            System.Threading.TimerCallback tickHandler = KeepAliveTick;
            // Due time and period of -1 create the timer disabled.
            timer = new System.Threading.Timer(tickHandler, null, -1, -1);
        }

        /// <summary>
        /// A click cancels the pending firing and hides the bubble at once.
        /// </summary>
        private void BubbleGridOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (timer == null)
                return;
            timer.Change(-1, -1);
            ShowBubble(false);
        }

        /// <summary>
        /// Runs on a thread-pool thread; ShowBubble queues the change to the dispatcher.
        /// </summary>
        private void KeepAliveTick(object state)
        {
            ShowBubble(false);
        }

        /// <summary>
        /// Both ShowBubble overloads queue their change with BeginInvoke, so they can be called
        /// from timer and event threads.
        /// </summary>
        private void ShowBubble(string showMessage)
        {
            DispatcherHelper.BeginInvoke(new Action(() =>
            {
                if (GetUI() is UserGroupTalking)
                {
                    (GetUI() as UserGroupTalking).BubbleTextBlock.Text = showMessage;
                }
                else
                {
                    (GetUI() as ProjectGroupTalking).BubbleTextBlock.Text = showMessage;
                }
            }));
        }

        private void ShowBubble(bool isShow)
        {
            DispatcherHelper.BeginInvoke(new Action(() =>
            {
                if (GetUI() is UserGroupTalking)
                {
                    (GetUI() as UserGroupTalking).BubbleGrid.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    (GetUI() as ProjectGroupTalking).BubbleGrid.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// Returns a path that is not on disk; with isCheck set, it must also not be reserved in
        /// lstFileName. Example: if "C:\d\a.txt" exists, it tries "C:\d\a(1).txt", "C:\d\a(2).txt"
        /// and so on; with isCheck false, lstFileName is neither read nor updated.
        /// </summary>
        private string GetFileName(string fileName, bool isCheck)
        {
            bool isHave = File.Exists(fileName);
            if (!isHave)
            {
                if (isCheck)
                {
                     // With isCheck set, a path that is not on disk but was reserved earlier
                     // counts as taken; a new path is reserved and returned unchanged.
                     isHave= lstFileName.Contains(fileName);//用户下载目录下的文件名列表一定是正确的
                     if(!isHave)
                     {
                         lstFileName.Add(fileName);//用户下载目录下的文件名列表一定是正确的
                     }
                } 
            }
            if (isHave)
            {
                string newFile = string.Empty;
                string dir = Path.GetDirectoryName(fileName);
                string extension = Path.GetExtension(fileName);
                string fileNameWith = Path.GetFileNameWithoutExtension(fileName);
                int i = 1;
                while (true)
                {
                    // Numbering starts at 1 and goes up until a free name is found; the path is
                    // rebuilt with a backslash from the directory, the base name, "(i)" and the
                    // original extension.
                    newFile = string.Format("{0}\\{1}({2}){3}", dir, fileNameWith, i, extension);
                    if (!File.Exists(newFile))
                    {
                        if (!isCheck)
                        {
                            break;
                        }
                        if (!lstFileName.Contains(newFile))
                        {
                            lstFileName.Add(newFile); //用户下载目录下的文件名列表一定是正确的
                            break;
                        }
                    }
                    i++;
                }
                return newFile;
            }
            return fileName;
        }

        /// <summary>
        /// Marking the event handled stops the MouseDown from travelling further up the visual
        /// tree.
        /// </summary>
        private void LblFileMoreOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            OpenFileShareWindow();
        }

        private void BtnGroupFileShareOnClick(object sender, RoutedEventArgs e)
        {
            OpenFileShareWindow();
        }

        /// <summary>
        /// The window is looked up by a per-group key and reused if it exists, even while offline;
        /// only creating a new one requires the user to be online.
        /// </summary>
        private void OpenFileShareWindow()
        {
            string key = WinGroupFileShareViewMediator.GetKey(_targetID);
            Window win = PopWindowMangerProxy.Instance.GetWindow(key);
            if (win != null)
            {
                win.Activate();
                win.Show();
                return;
            }
            if (WelriLix.proxys.UserStatusProxy.Instance.CurrentUserStatus().UserState == PlainObject.Enum.UserState.OFFLINE)
            {
                ShowDialog("您当前的状态为离线，不能查看共享文件。", "提示");
                return;
            }
            GroupFileShareView view = PopWindowMangerProxy.Instance.CreateInstance(POPWindowType.GROUP_FILE, key) as GroupFileShareView;
            // The new window gets its own mediator, told whether this is a regular group view.
            _facde.RegistMediator(new WinGroupFileShareViewMediator(_targetID, view, _viewUI is UserGroupTalking));
            view.Show();
        }

        /// <summary>
        /// Creating a discussion is refused with the helper's hint when CanCreateDiscuss is false;
        /// otherwise a user picker opens with the current member list.
        /// </summary>
        private void BtnAddDiscuss_Click(object sender, RoutedEventArgs e)
        {
            if (!CreateDiscussHelper.CanCreateDiscuss())
            {
                ShowDialog(CreateDiscussHelper.NotCreateDiscussHint, "提示");
                return;
            }
            UserSelectView win = new UserSelectView();
            win.DataContext = new UserSelectViewModel(UserSelectType.DiscussCreate, null, null, null, _membersList);
            win.ShowActivated = true;
            ShowWindow(win);
        }

        /// <summary>
        /// Opens the settings popup menu of whichever view type is shown.
        /// </summary>
        private void BtnGroupSet_Click(object sender, RoutedEventArgs e)
        {
            if (GetUI() is UserGroupTalking)
            {
                (GetUI() as UserGroupTalking).popSet.IsContextMenuOpen = true;
            }
            else
            {
                (GetUI() as ProjectGroupTalking).popSet.IsContextMenuOpen = true;
            }
        }

        protected override void RefreshGroupName()
        {
            SetGroupSubject(_groupVo.Group.NaturalName);
        }

        /// <summary>
        /// Sets both the header label and the window title.
        /// </summary>
        private void SetGroupSubject(string subject)
        {
            if (GetUI() is UserGroupTalking)
            {
                (GetUI() as UserGroupTalking).lbUserHeader.Content = subject;
                (GetUI() as UserGroupTalking).Title = subject;
            }
            else
            {
                (GetUI() as ProjectGroupTalking).lbUserHeader.Content = subject;
                (GetUI() as ProjectGroupTalking).Title = subject;
            }

        }

        /// <summary>
        /// 名片相关的聊天类型
        /// </summary>
        /// <returns>名片相关的聊天类型</returns>
        protected override AnalysisChatType  GetAnalysisChatType()
        {
            // Regular views report GroupsChat; any other view reports MainProjectChat.
            if(GetUI() is UserGroupTalking)
                {
                    return AnalysisChatType.GroupsChat;
                }
            return AnalysisChatType.MainProjectChat;

        }


        /// <summary>
        /// 创建项目组人员右键菜单
        /// </summary>
        protected override ContextMenu CreateUserItemContextMenu(GroupNodeVO groupNode)
        {
            // Items are added after the base items in this order: set or cancel admin, transfer
            // admin, transfer owner, remove; each builder returns null when the item does not
            // apply.
            ContextMenu contextMenu = base.CreateUserItemContextMenu(groupNode);
            //创始人可以设置取消管理员
            MenuItem setAdmin = CreateSetAdminMenuItem(groupNode);
            if (setAdmin != null)
                contextMenu.Items.Add(setAdmin);
            //管理员有移交权限
            MenuItem overAdmin = CreateOverAdminMenuItem(groupNode);
            if (overAdmin != null)
                contextMenu.Items.Add(overAdmin);
            //创始人有移交创始人权限
            MenuItem overCreate = CreateOverCreateMenuItem(groupNode);
            if (overCreate != null)
                contextMenu.Items.Add(overCreate);

            //创始人可以踢人
            MenuItem kickingItem = CreateRemoveGroupMenuItem(groupNode);
            if (kickingItem != null)
                contextMenu.Items.Add(kickingItem);
            return contextMenu;
        }

        /// <summary>
        /// Shown only to the owner (CREATERATOR) in a regular group view.
        /// </summary>
        private MenuItem CreateOverCreateMenuItem(GroupNodeVO groupNode)
        {
            if (_userRole != GroupUserRole.CREATERATOR || (_viewUI is ProjectGroupTalking))
            {
                return null;
            }
            MenuItem m = new MenuItem { Header = "移交群主" };
            m.Click += OverCreateOnClick;
            return m;
        }

        private void OverCreateOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Acts on the node GetSelectUserGroupNode returns at click time; with nothing selected
            // it does nothing.
            GroupNodeVO groupNode = GetSelectUserGroupNode();
            if (groupNode == null)
                return;
            string message =
                string.Format(
                    "您确定要移交群创建人(群主)给【{0}】？移交后您将不再有管理群的权限！",
                    groupNode.DisplayName);
            MessageBoxResult result = ShowDialogResult(message, "提示");
            if (result != MessageBoxResult.OK)
                return;
            // Sends the current user's number and name with the target's id and display name;
            // _userRole is not changed here and only changes through InitGroup or UpdateUserRole.
            _xmppserverpx.OverGroupCreater(
                _targetID, UserProxy.Instance.CurrentUserNo, UserProxy.Instance.CurrentUser.UserName,
                groupNode.userNode.id, groupNode.userNode.DisplayName, OverCreateAction);
        }

        private void OverCreateAction(XmppIqReturnEventArgs arg)
        {

        }

        /// <summary>
        /// Only an admin sees this, and only on a plain member; there is no view-type check, so it
        /// also appears in project groups.
        /// </summary>
        private MenuItem CreateOverAdminMenuItem(GroupNodeVO groupNode)
        {
            if (_userRole != GroupUserRole.ADMIN)
            {
                return null;
            }
            if (groupNode.UserRole != GroupUserRole.MEMBER)
                return null;
            MenuItem m = new MenuItem { Header = "移交管理员" };
            m.Click += OverAdminOnClick;
            return m;
        }

        private void OverAdminOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            GroupNodeVO groupNode = GetSelectUserGroupNode();
            if (groupNode == null)
                return;
            string message =
                   string.Format(
                       "您确定要把群管理员权限移交给【{0}】？移交后您将不再有管理员的权限！",
                       groupNode.DisplayName);
            MessageBoxResult result = ShowDialogResult(message, "提示");
            if (result != MessageBoxResult.OK)
                return;
            _xmppserverpx.OverGroupAdmin(
                _targetID, UserProxy.Instance.CurrentUserNo, UserProxy.Instance.CurrentUser.UserName,
                groupNode.userNode.id, groupNode.userNode.DisplayName, OverAdminAction);
        }

        private void OverAdminAction(XmppIqReturnEventArgs arg)
        {

        }

        /// <summary>
        /// Owner only, regular view only; an ADMIN node gets "cancel admin", a MEMBER node gets
        /// "set admin", and the owner or any other role gets no item.
        /// </summary>
        private MenuItem CreateSetAdminMenuItem(GroupNodeVO groupNode)
        {
            if (_userRole != GroupUserRole.CREATERATOR || (_viewUI is ProjectGroupTalking))
            {
                return null;
            }
            string header;
            switch (groupNode.UserRole)
            {
                case GroupUserRole.CREATERATOR:
                    return null;
                case GroupUserRole.ADMIN:
                    header = "取消管理员";
                    break;
                case GroupUserRole.MEMBER:
                    header = "设为管理员";
                    break;
                default:
                    return null;
            }
            MenuItem m = new MenuItem { Header = header };
            m.Click += SetAdminOnClick;
            return m;
        }

        private void SetAdminOnClick(object sender, RoutedEventArgs routedEventArgs)
        {

            GroupNodeVO groupNode = GetSelectUserGroupNode();
            if (groupNode == null)
                return;
            // The role at click time picks both the confirmation text and the flag sent to
            // SetAdmin: true promotes a member, false demotes an admin.
            bool brole = groupNode.UserRole == GroupUserRole.MEMBER;
            string message = brole ? "您确定要指定【{0}】作为群管理员！" : "您确定要取消【{0}】的群管理员身份！";
            message = string.Format(message, groupNode.DisplayName);
            MessageBoxResult result = ShowDialogResult(message, "提示");
            if (result != MessageBoxResult.OK)
                return;
            _xmppserverpx.SetAdmin(brole, _targetID,
                SetAdminAction, groupNode.userNode.id, groupNode.userNode.DisplayName,
                UserProxy.Instance.CurrentUser.UserName);
        }

        private void SetAdminAction(XmppIqReturnEventArgs arg)
        {
            switch (arg.Status)
            {
                case IqReceiveStatus.SUCCESS:
                    break;
                default:
                    bool b = (bool)arg.SrcUserState;
                    break;
            }
        }

        /// <summary>
        /// Offered only in the regular view, never by a MEMBER, never on a node with the caller's
        /// own role, and never on the owner; an ADMIN on a MEMBER node gets the item, an ADMIN on
        /// another ADMIN does not.
        /// </summary>
        private MenuItem CreateRemoveGroupMenuItem(GroupNodeVO groupNode)
        {
            if (_viewUI is ProjectGroupTalking)
            {
                return null;
            }
            if (_userRole == GroupUserRole.MEMBER)
            {
                return null;
            }
            if (_userRole == groupNode.UserRole)
            {
                return null;
            }
            if (groupNode.UserRole == GroupUserRole.CREATERATOR)
            {
                return null;
            }
            MenuItem m = new MenuItem { Header = "移出该群" };
            m.Click += Kicking_menu_Click;
            return m;
        }

        /// <summary>
        /// 初始化群详细信息.
        /// </summary>
        /// <param name="gvo"></param>
        protected override void InitGroup(GroupInfoModelBase gvo)
        {
            // The user's own entry is found by user number; if none is found, the role falls back
            // to MEMBER.
            Member member = gvo.Members.FirstOrDefault(p => GroupFactory.GetUserNo(p) == UserProxy.Instance.CurrentUserNo);
            _userRole = member == null ? GroupUserRole.MEMBER : member.UserRole;
            // Both branches run the same steps; SetUserRole only changes buttons in the regular
            // view.
            if (GetUI() is UserGroupTalking)
            {
                UserGroupTalking ui = GetUI() as UserGroupTalking;
                SetUserRole();
                ui.lbsubject.Content = _groupVo.Group.Desc;
                SetGroupSubject(_groupVo.Group.NaturalName);
            }
            else
            {
                ProjectGroupTalking ui = GetUI() as ProjectGroupTalking;
                SetUserRole();
                ui.lbsubject.Content = _groupVo.Group.Desc;
                SetGroupSubject(_groupVo.Group.NaturalName);
            }
        }

        /// <summary>
        /// 接收到服务端发来更改用户角色通知
        /// </summary>
        /// <param name="userRole">新角色</param>
        /// <param name="userId"></param>
        protected override void UpdateUserRole(GroupUserRole userRole, string userId)
        {
            // The base handles the change for any user; only a change to the current user updates
            // _userRole and the buttons.
            base.UpdateUserRole(userRole, userId);
            if (userId != UserProxy.Instance.CurrentUserNo)
                return;
            _userRole = userRole;
            SetUserRole();
        }

        /// <summary>
        /// Adding members is enabled for owner and admin, dissolving only for the owner; the
        /// project view has neither button.
        /// </summary>
        private void SetUserRole()
        {
            if (_viewUI is UserGroupTalking)
            {
                UserGroupTalking ui = _viewUI as UserGroupTalking;
                ui.WMbtAddUser.IsEnabled = (_userRole == GroupUserRole.CREATERATOR ||
                                                                         _userRole == GroupUserRole.ADMIN);
                ui.WMbtDissolution.IsEnabled = _userRole == GroupUserRole.CREATERATOR;
            }
        }

        /// <summary>
        /// 返回用于在提示窗口上显示的时候使用的“群”字或者“项目组”字
        /// </summary>
        /// <returns></returns>
        protected override string GetGroupHint()
        {

            // Returns "群" for a regular group and "项目组" for a project group.
            string result = "群";
            if (_viewUI is ProjectGroupTalking)
            {
                result = "项目组";
            }
            return result;
        }

        /// <summary>
        /// Dismissing the group is sent to the server only after the user confirms.
        /// </summary>
        private void WMbtDissolutionOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            MessageBoxResult result = ShowDialogResult("您真的要解散该群吗？", "提示");
            if (result != MessageBoxResult.OK)
                return;
            _xmppserverpx.GroupDismiss(_targetID, GroupDismissCallBack);
        }

        private void WMbtAddUserOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            GroupAddUser(UserSelectType.GroupAdd, _membersList);
        }

        /// <summary>
        /// On a successful reply the state is read as a code: "200" sends a success notification,
        /// "604" reports missing permission, any other code or a failed request reports failure.
        /// </summary>
        private void GroupDismissCallBack(XmppIqReturnEventArgs arg)
        {
            if (arg.Status == IqReceiveStatus.SUCCESS)
            {
                string aa = arg.UserState.ToString();
                if (aa == "200")
                {
                    facd.AppFacde.GetInstance().SendNotification("_promptMsgByUI", "解散群成功。");
                    return;
                }

                else if (aa == "604")
                {
                    ShowDialog("您的权限不足，请解散自己创建的群。", "提示");
                    return;
                }
                else
                {
                    ShowDialog("解散群失败。", "提示");
                    return;
                }
            }
            else
            {
                ShowDialog("解散群失败。", "提示");
                return;
            }
        }

        /// <summary>
        /// 移除群成员触发的执行函数
        /// </summary>
        /// <param name="sender">触发源</param>
        /// <param name="e">事件</param>
        private void Kicking_menu_Click(object sender, EventArgs e)
        {
            GroupNodeVO groupNode = GetSelectUserGroupNode();
            if (groupNode == null)
                return;

            // Nothing is sent unless the user confirms; the name and id are stored for the
            // callback before the checks below.
            if (ShowDialogResult(string.Format("您确定要移出群成员{0}吗？", groupNode.DisplayName), "提示") == MessageBoxResult.OK)
            {
                _removeUserName = groupNode.DisplayName;
                _removeUserId = groupNode.userNode.id;
                // Self-removal is refused only when AppInitProxy.Instance.RightList has entries
                // and the selected id equals the logged-in user name.
                if (AppInitProxy.Instance.RightList.Count > 0 && _removeUserId == _xmppserverpx.GetLoginUser().UserName)
                {
                    ShowDialog("非法操作！若该群不再使用请您解散它。", "提示");
                    return;
                }

                // The kick request takes a list of ids; here it holds only the selected member.
                List<string> memberIds = new List<string>();
                memberIds.Add(groupNode.userNode.id);

                _xmppserverpx.GroupKickOutUser(_targetID, memberIds, GroupKickOutUserCallBack);
            }
        }

        public void GroupKickOutUserCallBack(XmppIqReturnEventArgs arg)
        {
            if (arg.Status == IqReceiveStatus.SUCCESS)
            {
                // On success the member is removed from GroupFactory and _membersList and
                // reported, all on the application dispatcher, using the id and name stored by
                // Kicking_menu_Click.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    GroupFactory.RemoveMember(_targetID, _removeUserId);
                    _membersList.Remove(_removeUserId);
                    ShowDialog(string.Format("成功移除成员:{0}", _removeUserName), "提示");
                }));
            }
            else
            {
                ShowDialog("移出成员失败。", "提示");
            }
        }

        /// <summary>
        /// Defers entirely to the base check.
        /// </summary>
        protected override bool CheckIsSendFile(string[] files)
        {
            return base.CheckIsSendFile(files);
        }
    }
}
