/*
 * Runs one group chat window, shown either as a UserGroupTalking view or as a ProjectGroupTalking
 * view, and each access to the UI branches on which of the two _viewUI holds. InitUI hooks up
 * button, menu and download-proxy events, and Dispose unhooks the same handlers, so a handler
 * added in one must also be removed in the other. A short list of recent shared files comes from
 * the server's share-file listing and is kept in step with FileDownloadProxy events. Downloads
 * started from this window are tracked so that only they raise a bubble notice, which a one-shot
 * timer hides after two seconds. Member context menus depend on the current user's role, which is
 * set in InitGroup and UpdateUserRole, and their actions send admin, creator-transfer, kick and
 * dismiss requests through _xmppserverpx.
 */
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
using agsXMPP.Xml.Dom;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.facd;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.mediators.chat;
using WelriLix.mvc.mediators.chat.Group;
using WelriLix.mvc.proxys.FileProxy;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Ui.Controls;
using WelriLix.ViewModels;
using WelriLix.ViewModels.MainProject;
using WelriLix.Views;
using Application = System.Windows.Application;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using Window = System.Windows.Window;
using WelriLix.mvc.mediators;

namespace WelriLix.mediators
{
    /// <summary>
    /// Group chat mediator that adds shared files, role-based member menus and group management on
    /// top of ChatMediatorGroupBase.
    /// </summary>
    public class UserGroupTalkingMediator : ChatMediatorGroupBase
    {
        /// <summary>
        /// 文件下载
        /// </summary>
        private FileDownloadProxy fileDownloadProxy;

        /// <summary>
        /// Holds at most the six newest shared files, newest first. It is bound to
        /// lvwGroupFileShare only on the UserGroupTalking view, and it must be changed on the UI
        /// thread because it is data-bound.
        /// </summary>
        private ObservableCollection<GroupFileShowInfo> lstFile = new ObservableCollection<GroupFileShowInfo>();

        /// <summary>
        /// File ids of downloads started here through Download; status events for these ids show a
        /// bubble, and an id is dropped on any status other than Downloading.
        /// </summary>
        private List<string> lstFileId = new List<string>();
        /// <summary>
        /// Names reserved by GetFileName when isCheck is true, so two downloads in progress do not
        /// pick the same target path; entries are only added, never removed.
        /// </summary>
        private List<string> lstFileName = new List<string>();

        /// <summary>
        /// One-shot timer that hides the bubble; it is created lazily by CreateTimer and re-armed
        /// by each BubbleShowMessage.
        /// </summary>
        private System.Threading.Timer timer;
        private string _groupGameoverIqid;
        /// <summary>
        /// Stays User until InitGroup finds the current user in the member list; the menu builders
        /// and SetUserRole read it.
        /// </summary>
        private GroupUserRole _userRole = GroupUserRole.User;
        /// <summary>
        /// Set by Kicking_menu_Click just before the kick request and read by
        /// GroupKickOutUserCallBack, so only the most recent kick's target is remembered.
        /// </summary>
        private string _removeUserName;
        private string _removeUserId;
        private string key;
        private ProjectGroupTalking ui;
        private string groupname;

        /// <summary>
        /// The UserGroupTalking constructor does not register the Messenger listener; only the
        /// project view constructor does.
        /// </summary>
        public UserGroupTalkingMediator(UserGroupTalking ui, string key, string groupname) : base(key, ui, groupname)
        {
            _isGroupChat = true;
        }
        public UserGroupTalkingMediator(ProjectGroupTalking ui, string key, string groupname) : base(key, ui, groupname)
        {
            _isGroupChat = true;
            RegistMessenger();
        }

        /// <summary>
        /// The message token includes _targetID, so each project group's mediator reacts only to
        /// its own group's message; the bool payload is ignored. Dispose removes the registration
        /// through Messenger.Default.Unregister(this).
        /// </summary>
        private void RegistMessenger()
        {
            Messenger.Default.Register<bool>(this, "OpenSMEsisProject"+ _targetID, (M) =>
            {
                ChatProcess2.GetSMEsisProjectWebURL(_targetID);
            });
            
        }

        /// <summary>
        /// Any view that is not a UserGroupTalking is cast to ProjectGroupTalking, and that cast
        /// throws if _viewUI is neither type.
        /// </summary>
        public object GetUI()
        {
            if (_viewUI is UserGroupTalking)
            {
               return (UserGroupTalking)_viewUI;
               
            }
            else
            {
                return (ProjectGroupTalking)_viewUI;
            } 
        }

        protected override void RegistFileTransfer()
        {
            base.RegistFileTransfer();
        }

        /// <summary>
        /// Always false for group chats, whatever the base class would decide.
        /// </summary>
        protected override bool CheckIsFileTransfer()
        {
            return false;
        }
        
        /// <summary>
        /// Must undo exactly what InitUI subscribed. The download proxy is a shared singleton, so a
        /// handler left on it would keep this mediator alive and keep it receiving events after the
        /// window closes.
        /// </summary>
        public override void Dispose()
        {
            if (fileDownloadProxy != null)
            {
                fileDownloadProxy.FileDownloadStatusChanged -= FileDownloadProxyOnFileStatusChanged;
                fileDownloadProxy.FileDelete -= FileDownloadProxyOnFileDelete;
            }
            
            // Mirrors the branches in InitUI: the project view never subscribed the
            // group-settings, discussion, add-user or dissolve buttons, so they are not unhooked
            // here.
            if (GetUI() is UserGroupTalking)
            {
                var ui = GetUI() as UserGroupTalking;
                ui.btnGroupSet.Click -= BtnGroupSet_Click;
                ui.btnAddDiscuss.Click -= BtnAddDiscuss_Click;
                ui.btnGroupFileShare.Click -= BtnGroupFileShareOnClick;
                ui.lblFileMore.MouseDown -= LblFileMoreOnMouseDown;
                ui.GroupFileMenuMessage -= GroupFileMenuMessage;

                ui.WMbtAddUser.Click -= WMbtAddUserOnClick;
                ui.WMbtDissolution.Click -= WMbtDissolutionOnClick;
            }
            else
            {
                var ui = GetUI() as ProjectGroupTalking;
                ui.btnGroupFileShare.Click -= BtnGroupFileShareOnClick;
                ui.lblFileMore.MouseDown -= LblFileMoreOnMouseDown;
                ui.GroupFileMenuMessage -= GroupFileMenuMessage;
            }
            Messenger.Default.Unregister(this);
            base.Dispose();
        }

        protected override ChatType GetCurChatType()
        {
            return ChatType.GroupChat;
        }

        /// <summary>
        /// Calls the base InitUI first, then subscribes to the shared FileDownloadProxy. The
        /// user-group view loads the recent-file list and enables the management buttons; the
        /// project view instead gets a ProjectGroupViewModel for the same group as its DataContext.
        /// </summary>
        protected override void InitUI()
        {
            base.InitUI();
            fileDownloadProxy = FileDownloadProxy.Instance;
            fileDownloadProxy.FileDownloadStatusChanged += FileDownloadProxyOnFileStatusChanged;
            fileDownloadProxy.FileDelete += FileDownloadProxyOnFileDelete;
            if (GetUI() is UserGroupTalking)
            {
                var ui = GetUI() as UserGroupTalking;
                ui.btnGroupSet.Click += BtnGroupSet_Click;
                ui.btnAddDiscuss.Click += BtnAddDiscuss_Click;
                ui.btnGroupFileShare.Click += BtnGroupFileShareOnClick;
                ui.lblFileMore.MouseDown += LblFileMoreOnMouseDown;
                ui.GroupFileMenuMessage += GroupFileMenuMessage;

                ui.WMbtAddUser.Click += WMbtAddUserOnClick;
                ui.WMbtDissolution.Click += WMbtDissolutionOnClick;
                // Items are added later through the dispatcher into the same collection instance,
                // so setting ItemsSource after this call still shows them.
                ReadGroupFileInfo();
                ui.lvwGroupFileShare.ItemsSource = lstFile;
            }
            else
            {
                var ui = GetUI() as ProjectGroupTalking;
                var dataContext = new ProjectGroupViewModel(_targetID);
                ui.DataContext = dataContext;
                ui.btnGroupFileShare.Click += BtnGroupFileShareOnClick;
                ui.lblFileMore.MouseDown += LblFileMoreOnMouseDown;
                ui.GroupFileMenuMessage += GroupFileMenuMessage;
            }
        }

        /// <summary>
        /// Clears the list first, so an offline user sees no files. Otherwise it asks the server
        /// for the group's files and fills the list in the asynchronous callback; an empty, null or
        /// failed reply leaves the list empty.
        /// </summary>
        public void ReadGroupFileInfo()
        {
            lstFile.Clear();
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                return;
            }

            XMPPServerProxy.Instance.GetGroupShareFileList(_targetID, (arg) =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    if (arg.UserState == null) return;
                    var lstfiles = arg.UserState as List<GroupFileModel>;
                    if (lstfiles == null || lstfiles.Count == 0) return;
                    Thread.Sleep(1000);
                    // Sorts newest first by comparing n to m. UploadTime is read as milliseconds
                    // since the Unix epoch, so "2000" sorts before "1000"; converting both values
                    // to DateTime orders them the same way as comparing the raw numbers.
                    lstfiles.Sort((m, n) => new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(Convert.ToInt64(n.UploadTime)).CompareTo(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(Convert.ToInt64(m.UploadTime))));

                    // Keeps only the six newest entries; for example, with ten files, indices 0 to
                    // 5 survive.
                    if (lstfiles.Count > 6) lstfiles = lstfiles.GetRange(0, 6);
                    foreach (GroupFileModel m in lstfiles)
                    {
                        var info = new GroupFileShowInfo();
                        info.FileName = m.FileName;
                        info.FileId = m.FileId;
                        // The server size is treated as kilobytes, so "5" becomes 5120 bytes;
                        // Convert.ToInt64 throws on non-numeric text.
                        info.FileSize = Convert.ToInt64(m.FileSize) * 1024;
                        // Asks the proxy for any known local state of this file, passing the file
                        // id for both id arguments, so a file already downloaded shows its status
                        // and local path.
                        var args = fileDownloadProxy.GetFileDownloadStatus(info.FileId, info.FileId);
                        info.SetStatus(args.FileDownloadStatus);
                        info.FilePath = args.FileName;
                        // Invoke waits for the UI thread, so files are added in their sorted
                        // order.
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
        /// Works on a snapshot so the search does not touch the live bound collection from a non-UI
        /// thread. It does not check the group id, so any group's delete event with a matching file
        /// id removes the row.
        /// </summary>
        private void FileDownloadProxyOnFileDelete(object sender, string fileId)
        {
            var lst = lstFile.ToList();
            var info = lst.FirstOrDefault(m => m.FileId == fileId);
            if (info == null) return;
            DispatcherHelper.BeginInvoke(() =>
            {
                this.lstFile.Remove(info);
            });
        }

        /// <summary>
        /// Ignores other groups' events. It updates the row's status for every listed file, but
        /// shows a bubble only for downloads started from this window, which are the ids in
        /// lstFileId.
        /// </summary>
        private void FileDownloadProxyOnFileStatusChanged(object sender, DownloadArg e)
        {
            if (e.TargetId != _targetID) return;
            var fileId = e.FileId;
            var info = lstFile.FirstOrDefault(m => m.FileId == fileId);
            if (info == null) return;
            info.SetStatus(e.FileDownloadStatus);
            if (!lstFileId.Contains(e.FileId)) return;
            string showmsg = string.Empty;
            switch (e.FileDownloadStatus)
            {
                case FileDownloadStatus.Downloading:
                    showmsg = "文件下载中...";
                    break;
                case FileDownloadStatus.DownloadCompleted:
                    lstFileId.Remove(e.FileId);
                    showmsg = "文件下载完成！";
                    break;
                case FileDownloadStatus.DownloadFail:
                    lstFileId.Remove(e.FileId);
                    showmsg = "文件下载失败!";
                    break;
                default:
                    lstFileId.Remove(e.FileId);
                    break;
            }
            if (!string.IsNullOrEmpty(showmsg))
            {
                BubbleShowMessage(showmsg);
            }
        }

        /// <summary>
        /// Handles commands raised by the file list's context menu; a command string not listed
        /// here is ignored.
        /// </summary>
        private void GroupFileMenuMessage(string s, GroupFileShowInfo info)
        {
            switch (s)
            {
                case "download":
                    // Downloads straight into the shared save directory, with a name adjusted by
                    // the proxy.
                    DownloadFile(info, ChatProcess2.FileSaveDir);
                    break;
                case "save":
                    {
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        // The extension without its dot drives the filter; for "report.pdf" the
                        // extension is "pdf" and the filter is "pdf文件|*.pdf". A file with no
                        // extension gets an empty extension.
                        var ext = Path.GetExtension(info.FileName).TrimStart('.');
                        saveFileDialog.DefaultExt = ext;
                        saveFileDialog.Filter = string.Format("{0}文件|*.{0}", ext);
                        saveFileDialog.FileName = info.FileName;
                        saveFileDialog.OverwritePrompt = true;
                        saveFileDialog.InitialDirectory = fileDownloadProxy.SaveAsDir;
                        var dialogResult = saveFileDialog.ShowDialog();
                        // Null or false means the dialog was cancelled, and nothing is downloaded.
                        if (dialogResult == null || !dialogResult.Value) return;
                        // Remembers the chosen folder, with a trailing backslash, as the starting
                        // folder for the next Save As.
                        var dir = Path.GetDirectoryName(saveFileDialog.FileName) + "\\";
                        fileDownloadProxy.SaveAsDir = dir;
                        DownloadSaveFile(info, saveFileDialog.FileName);
                    }
                    break;
                case "open":
                    {
                        var path = info.FilePath;
                        if (File.Exists(path))
                        {
                            // Opens the file with the shell's default program for its type.
                            Process.Start(path);
                        }
                        else
                        {
                            ShowDialog("文件已删除或者移除，请重新下载！", "提示");
                            // Tells the proxy the local copy is gone so it can update that file's
                            // state; the row's status may then change through its events.
                            fileDownloadProxy.FileNotFound(info.FileId);
                        }
                    }
                    break;
                case "openDir":
                    {
                        var path = info.FilePath;
                        if (File.Exists(path))
                        {
                            // The Explorer /select switch opens the containing folder with the
                            // file highlighted; the quotes keep paths with spaces intact.
                            string arg = string.Format("/select,\"{0}\"", path);
                            Process.Start("Explorer", arg);
                        }
                        else
                        {
                            ShowDialog("文件已删除或者移除，请重新下载！", "提示");
                            fileDownloadProxy.FileNotFound(info.FileId);
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// The chosen path goes through the proxy's GetFileName with false, while DownloadFile
        /// passes true.
        /// </summary>
        private void DownloadSaveFile(GroupFileShowInfo info, string fileName)
        {
            fileName = fileDownloadProxy.GetFileName(fileName, false);
            
            Download(info, fileName);
        }

        private void DownloadFile(GroupFileShowInfo info, string dir)
        {
            // The directory is joined by plain concatenation, so it must end with a separator.
            // Path.GetFileName drops any folder part of the server-side name.
            var fileName = dir + Path.GetFileName(info.FileName);
            fileName = fileDownloadProxy.GetFileName(fileName, true);
           
            Download(info, fileName);
        }

        /// <summary>
        /// Records the target path and adds the id to lstFileId before starting, so status events
        /// from the proxy are already recognised as this window's download. The status returned at
        /// once is shown straight away.
        /// </summary>
        private void Download(GroupFileShowInfo info, string fileName)
        {
            info.FilePath = fileName;
            lstFileId.Add(info.FileId);
            var status = fileDownloadProxy.DownloadFile(info.FileId, info.FileId, info.FileName, fileName, info.FileSize, _targetID);
            info.SetStatus(status);
        }

        /// <summary>
        /// Sets the text, makes sure the timer exists, and arms it for one 2000 ms shot (period -1
        /// means no repeat). A new message inside two seconds restarts the countdown.
        /// </summary>
        private void BubbleShowMessage(string str)
        {
            ShowBubble(str);
            CreateTimer();
            timer.Change(2000, -1);
            ShowBubble(true);
        }

        /// <summary>
        /// Runs its body only once; the timer != null check keeps the bubble click handler from
        /// being attached twice. The timer starts disabled (-1, -1) until BubbleShowMessage arms
        /// it.
        /// </summary>
        private void CreateTimer()
        {
            if (timer != null) return;
            
            if (GetUI() is UserGroupTalking)
            {
                (GetUI() as UserGroupTalking).BubbleGrid.MouseDown += BubbleGridOnMouseDown;
            }
            else
            {
                (GetUI() as ProjectGroupTalking).BubbleGrid.MouseDown += BubbleGridOnMouseDown;
            }
            System.Threading.TimerCallback timercallback = new System.Threading.TimerCallback(KeepAliveTick);
            timer = new System.Threading.Timer(timercallback, null, -1, -1);
        }

        /// <summary>
        /// Clicking the bubble cancels the pending hide and hides it at once.
        /// </summary>
        private void BubbleGridOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (timer == null) return;
            timer.Change(-1, -1);
            ShowBubble(false);
        }

        /// <summary>
        /// Runs on a thread-pool thread; ShowBubble marshals the change to the UI thread itself.
        /// </summary>
        private void KeepAliveTick(object state)
        {
            ShowBubble(false);
        }

        /// <summary>
        /// BeginInvoke lets callers on download or timer threads set the text without blocking.
        /// </summary>
        private void ShowBubble(string showMessage)
        {
            DispatcherHelper.BeginInvoke(() =>
            {
                if (GetUI() is UserGroupTalking)
                {
                    (GetUI() as UserGroupTalking).BubbleTextBlock.Text = showMessage;
                }
                else
                {
                    (GetUI() as ProjectGroupTalking).BubbleTextBlock.Text = showMessage;
                }
            });
        }
        /// <summary>
        /// Both the timer callback and UI handlers use this, so the change is queued to the
        /// dispatcher.
        /// </summary>
        private void ShowBubble(bool isShow)
        {
            DispatcherHelper.BeginInvoke(() =>
            {
                if (GetUI() is UserGroupTalking)
                {
                    (GetUI() as UserGroupTalking).BubbleGrid.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    (GetUI() as ProjectGroupTalking).BubbleGrid.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Returns a path that does not exist on disk. With isCheck it also avoids, and then
        /// reserves, names already in lstFileName. If "C:\d\a.txt" exists or is reserved, it tries
        /// "C:\d\a(1).txt", "C:\d\a(2).txt" and so on, and returns the first free one. A free
        /// original name is reserved and returned unchanged.
        /// </summary>
        private string GetFileName(string fileName,bool isCheck)
        {
            var isExist = File.Exists(fileName);
            if (!isExist)
            {
                if (isCheck)
                {
                    isExist = lstFileName.Contains(fileName);
                    if (!isExist)
                    {
                        lstFileName.Add(fileName);
                    }
                }
            }
            if (isExist)
            {
                string saveAsName = string.Empty;
                var dir = Path.GetDirectoryName(fileName);
                var ext = Path.GetExtension(fileName);
                var mfileName = Path.GetFileNameWithoutExtension(fileName);
                long index = 1;
                while (true)
                {
                    // Rebuilds the path as directory\name(index)extension, keeping the original
                    // extension after the counter.
                    saveAsName = string.Format("{0}\\{1}({2}){3}", dir, mfileName, index, ext);
                    if (!File.Exists(saveAsName))
                    {
                        if (isCheck)
                        {
                            if (!lstFileName.Contains(saveAsName))
                            {
                                lstFileName.Add(saveAsName);
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    index++;
                }
                return saveAsName;
            }
            else
            {
                return fileName;
            }
        }

        /// <summary>
        /// Marks the mouse-down as handled so it does not go on to the parent elements.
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
        /// Opens the WinGroupFileShare window for this group. An existing window with the same key
        /// is brought forward even when the user is offline; a new one requires being online.
        /// </summary>
        private void OpenFileShareWindow1()
        {
            var key = WinGroupFileShareMediator.GetKey(_targetID);
            var win = PopWindowMangerProxy.Instance.GetWindow(key);
            if (win != null)
            {
                win.Activate();
                win.Show();
                return;
            }
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                ShowDialog("您当前的状态为离线，不能查看共享文件。", "提示");
                return;
            }
            var wingroupfileshare = PopWindowMangerProxy.Instance.CreateInstance(POPWindowType.WinGroupFileShare, key) as WinGroupFileShare;
            _facde.RegistMediator(new WinGroupFileShareMediator(_targetID, wingroupfileshare));
            wingroupfileshare.Show();
        }

        /// <summary>
        /// Opens the GroupFileShareView window for this group. Any existing window is reused before
        /// the offline check, and a new window's mediator is told whether the host is a user-group
        /// view.
        /// </summary>
        private void OpenFileShareWindow()
        {
            var key = WinGroupFileShareViewMediator.GetKey(_targetID);
            var win = PopWindowMangerProxy.Instance.GetWindow(key);
            if (win != null)
            {
                win.Activate();
                win.Show();
                return;
            }
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                ShowDialog("您当前的状态为离线，不能查看共享文件。", "提示");
                return; 
            }
            var wingroupfileshare = PopWindowMangerProxy.Instance.CreateInstance(POPWindowType.GroupFileShareView, key) as GroupFileShareView;
            // The mediator must be registered before Show so that it is in place when the window
            // appears.
            _facde.RegistMediator(new WinGroupFileShareViewMediator(_targetID, wingroupfileshare,_viewUI is UserGroupTalking));

            wingroupfileshare.Show();
        }

        private void BtnAddDiscuss_Click(object sender, RoutedEventArgs e)
        {
            // The helper decides whether a discussion may be created. If it may, the user picker
            // opens with the current group members passed in; otherwise the helper's hint is
            // shown.
            if (CreateDiscussHelper.CanCreateDiscuss())
            {
                UserSelectView view = new UserSelectView();
                view.DataContext = new UserSelectViewModel(UserSelectType.DiscussCreate, membersList: _membersList);
                view.ShowActivated = true;
                ShowWindow(view);
            }
            else
            {
                ShowDialog(CreateDiscussHelper.NotCreateDiscussHint, "提示");
            }
        }

        private void BtnGroupSet_Click(object sender, RoutedEventArgs e)
        {
            // Opens the settings popup attached to the settings button.
            if (GetUI() is UserGroupTalking)
            {
                (GetUI() as UserGroupTalking).popSet.IsContextMenuOpen = true;
            }
            else
            {
                (GetUI() as ProjectGroupTalking).popSet.IsContextMenuOpen = true;
            }
        }

        /// <summary>
        /// Called by the base class when the group name changes; it updates both the header and the
        /// window title.
        /// </summary>
        protected override void RefreshGroupName()
        {
            SetGroupSubject(_groupVo.Group.NaturalName);
        }

        private void SetGroupSubject(string subject)
        {
            if (GetUI() is UserGroupTalking)
            {
                var g1 = GetUI() as UserGroupTalking;
                g1.lbUserHeader.Content = subject;
                g1.Title = subject;
            }
            else
            {
                var g2 = GetUI() as ProjectGroupTalking;
                g2.lbUserHeader.Content = subject;
                g2.Title = subject;
            }
        }

        /// <summary>
        /// Adds role-dependent items after the base menu, in this order: set or cancel admin,
        /// transfer admin, transfer creator, remove member. Each builder returns null when its item
        /// does not apply, and a null item is skipped.
        /// </summary>
        protected override ContextMenu CreateUserItemContextMenu(GroupNodeVO groupNode)
        {
            var menu = base.CreateUserItemContextMenu(groupNode);

            var item2 = CreateSetAdminMenuItem(groupNode);
            if (item2 != null)
            {
                menu.Items.Add(item2);
            }
            var item3 = CreateOverAdminMenuItem(groupNode);
            if (item3 != null)
            {
                menu.Items.Add(item3);
            }
            var item4 = CreateOverCreateMenuItem(groupNode);
            if (item4 != null)
            {
                menu.Items.Add(item4);
            }

            var item1 = CreateRemoveGroupMenuItem(groupNode);
            if (item1 != null)
            {
                menu.Items.Add(item1);
            }

            return menu;
        }

        private MenuItem CreateOverCreateMenuItem(GroupNodeVO groupNode)
        {
            // Only the creator, and only on a user-group view, can hand over ownership.
            if (_userRole != GroupUserRole.Create || _viewUI is ProjectGroupTalking)
            {
                return null;
            }

            MenuItem item = new MenuItem();
            item.Header = "移交群主";
            item.Click += OverCreateOnClick;
            return item;
        }

        private void OverCreateOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // The member is looked up again from the current selection when the item is clicked,
            // not taken from the node the menu was built for.
            var groupNode = GetSelectUserGroupNode();
            if (groupNode == null)
            {
                return;
            }
            


            var tip = string.Format("您确定要移交群创建人(群主)给【{0}】？移交后您将不再有管理群的权限！",
                groupNode.DisplayName);
            if (ShowDialogResult(tip, "提示") != MessageBoxResult.OK)
            {
                return;
            }

            // Sends the current user and the chosen member; the empty callback makes no UI change
            // when the reply arrives.
            _xmppserverpx.OverGroupCreater(_targetID, UserProxy.Instance.CurrentUserNo, UserProxy.Instance.CurrentUser.UserName,
                groupNode.userNode.id, groupNode.userNode.DisplayName,
                OverCreateAction);
        }

        private void OverCreateAction(XmppIqReturnEventArgs arg)
        {
        }

        /// <summary>
        /// Offered only when the current user is an administrator and the target is a plain member;
        /// unlike the creator items, this does not exclude the project view.
        /// </summary>
        private MenuItem CreateOverAdminMenuItem(GroupNodeVO groupNode)
        {
            if (_userRole != GroupUserRole.Administrator)
            {
                return null;
            }
            if (groupNode.UserRole != GroupUserRole.User)
            {
                return null;
            }

            MenuItem item = new MenuItem();
            item.Header = "移交管理员";
            item.Click += OverAdminOnClick;
            return item;
        }

        private void OverAdminOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var groupNode = GetSelectUserGroupNode();
            if (groupNode == null)
            {
                return;
            }
            var tip = string.Format("您确定要把群管理员权限移交给【{0}】？移交后您将不再有管理员的权限！",
                groupNode.DisplayName);
            if (ShowDialogResult(tip, "提示") != MessageBoxResult.OK)
            {
                return;
            }

            _xmppserverpx.OverGroupAdmin(_targetID, UserProxy.Instance.CurrentUserNo, UserProxy.Instance.CurrentUser.UserName,
                groupNode.userNode.id, groupNode.userNode.DisplayName,
                OverAdminAction);
        }

        private void OverAdminAction(XmppIqReturnEventArgs arg)
        {
        }

        /// <summary>
        /// Only the creator on a user-group view can promote or demote. The label follows the
        /// target's role, and creators and unknown roles get no item.
        /// </summary>
        private MenuItem CreateSetAdminMenuItem(GroupNodeVO groupNode)
        {
            if (_userRole != GroupUserRole.Create || _viewUI is ProjectGroupTalking)
            {
                return null;
            }
            string headerName = null;
            switch (groupNode.UserRole)
            {
                case GroupUserRole.Create:
                    return null;
                case GroupUserRole.Administrator:
                    headerName = "取消管理员";
                    break;
                case GroupUserRole.User:
                    headerName = "设为管理员";
                    break;
                default:
                    return null;
            }
            MenuItem item = new MenuItem();
            item.Header = headerName;
            item.Click += SetAdminOnClick;
            return item;
        }

        private void SetAdminOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var groupNode = GetSelectUserGroupNode();
            if (groupNode == null)
            {
                return;
            }
            // The action is decided from the member's role at click time: a plain member is
            // promoted, and anyone else is demoted.
            bool isSetAdmin = groupNode.UserRole == GroupUserRole.User;

            string tip = isSetAdmin ? "您确定要指定【{0}】作为群管理员！" : "您确定要取消【{0}】的群管理员身份！";

            if (ShowDialogResult(string.Format(tip, groupNode.DisplayName), "提示") != MessageBoxResult.OK)
            {
                return;
            }

            _xmppserverpx.SetAdmin(isSetAdmin, _targetID, SetAdminAction, groupNode.userNode.id, groupNode.userNode.DisplayName, UserProxy.Instance.CurrentUser.UserName);
        }

        private void SetAdminAction(XmppIqReturnEventArgs arg)
        {
            // Success needs no action here; other statuses fall through to reading the request's
            // original state.
            switch (arg.Status)
            {
                case IqReceiveStatus.Success:
                    return;
                case IqReceiveStatus.TimeOut:
                    break;
                case IqReceiveStatus.Fail:
                    break;
            }
            bool isSetAdmin = (bool)arg.SrcUserState;
        }

        /// <summary>
        /// Shows a remove item only on a user-group view, only for an administrator or creator, and
        /// never for a member of the same role or for the creator. For example, creator removing
        /// admin: shown; admin removing admin: hidden; admin removing user: shown.
        /// </summary>
        private MenuItem CreateRemoveGroupMenuItem(GroupNodeVO groupNode)
        {
            if (_viewUI is ProjectGroupTalking)
            {
                return null;
            }
            if (_userRole == GroupUserRole.User)
            {
                return null;
            }
            if (_userRole == groupNode.UserRole)
            {
                return null;
            }
            if (groupNode.UserRole == GroupUserRole.Create)
            {
                return null;
            }

            MenuItem item = new MenuItem();
            item.Header = "移出该群";
            item.Click += Kicking_menu_Click;
            return item;
        }

        protected override void InitGroup(GroupInfoModelBase gvo)
        {
            // Finds the current user among the members; if the user is not listed, the role falls
            // back to User, which hides the management items and disables the buttons.
            var member = gvo.Members.FirstOrDefault(p => GroupFactory.GetUserNo(p) == UserProxy.Instance.CurrentUserNo);
            _userRole = member == null ? GroupUserRole.User : member.UserRole;
            if (GetUI() is UserGroupTalking)
            {
                var g1 =  GetUI() as UserGroupTalking;
                SetUserRole();
                g1.lbsubject.Content = _groupVo.Group.Desc;
                SetGroupSubject(_groupVo.Group.NaturalName);
            }
            else
            {
                var g2 = GetUI() as ProjectGroupTalking;
                SetUserRole();
                g2.lbsubject.Content = _groupVo.Group.Desc;
                SetGroupSubject(_groupVo.Group.NaturalName);
            }
        }

        /// <summary>
        /// The base class handles every member; only a change to the current user's own role
        /// updates _userRole and the buttons.
        /// </summary>
        protected override void UpdateUserRole(GroupUserRole userRole, string userId)
        {
            base.UpdateUserRole(userRole, userId);
            if (userId != UserProxy.Instance.CurrentUserNo)
            {
                return;
            }

            _userRole = userRole;
            SetUserRole();
        }

        /// <summary>
        /// Adding users is enabled for the creator or an administrator, and dissolving only for the
        /// creator. The project view has no such buttons and is left unchanged.
        /// </summary>
        private void SetUserRole()
        {
            
            if (_viewUI is UserGroupTalking)
            {
                var g1 = _viewUI as UserGroupTalking;
                g1.WMbtAddUser.IsEnabled = _userRole == GroupUserRole.Create ||
                    _userRole == GroupUserRole.Administrator;
                g1.WMbtDissolution.IsEnabled = _userRole == GroupUserRole.Create;
            }
        }

        /// <summary>
        /// The word used for the group in base-class messages: "群" normally, "项目组" for a project
        /// view.
        /// </summary>
        protected override string GetGroupHint()
        {
            string tip = "群";
            if (_viewUI is ProjectGroupTalking)
            {
                tip = "项目组";
            }
            return tip;
        }

        private void WMbtDissolutionOnClick(object sender, RoutedEventArgs routedEventArgs)
        {


            // Nothing is sent unless the user confirms with OK.
            if (ShowDialogResult("您真的要解散该群吗？", "提示") != MessageBoxResult.OK)
            {
                return;
            }

            _xmppserverpx.GroupDismiss(_targetID, GroupDismissCallBack);
        }

        private void WMbtAddUserOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            GroupAddUser(UserSelectType.GroupAdd, _membersList);
        }

        /// <summary>
        /// On a successful reply the server code in UserState decides the message: "200" sends a
        /// success notification, "604" reports insufficient permission, and any other code or a
        /// failed request reports failure.
        /// </summary>
        private void GroupDismissCallBack(XmppIqReturnEventArgs arg)
        {
            if (arg.Status == IqReceiveStatus.Success)
            {
                var res = arg.UserState.ToString();
                if (res == "200")
                {
                    AppFacde.GetInstance().SendNotification("_promptMsgByUI", "解散群成功。");
                }
                else if (res == "604")
                {
                    ShowDialog("您的权限不足，请解散自己创建的群。", "提示");
                }
                else
                {
                    ShowDialog("解散群失败。", "提示");
                }
            }
            else
            {
                ShowDialog("解散群失败。", "提示");
            }
        }
        /// <summary>
        /// 踢人
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Kicking_menu_Click(object sender, EventArgs e)
        {
            // Works on the member currently selected in the member list, and does nothing when no
            // member is selected.
            var node = GetSelectUserGroupNode();
            if (node == null)
            {
                return;
            }

            if (ShowDialogResult(string.Format("您确定要移出群成员{0}吗？", node.DisplayName), "提示") ==
                MessageBoxResult.OK)
            {

                // Stored for the callback, which needs the name and id after the reply arrives.
                _removeUserName = node.DisplayName;
                _removeUserId = node.userNode.id;

                // Refuses to kick the logged-in user when RightList has entries, by comparing the
                // member id with the login user name.
                if (AppInitProxy.Instance.RightList.Count > 0 &&
                    _removeUserId == _xmppserverpx.GetLoginUser().UserName)
                {
                    ShowDialog("非法操作！若该群不再使用请您解散它。", "提示");
                    return;
                }

                var lstUserId = new List<string>();
                lstUserId.Add(node.userNode.id);

                // Sends a single-element id list.
                _xmppserverpx.GroupKickOutUser(_targetID, lstUserId, GroupKickOutUserCallBack);
            }
        }
        public void GroupKickOutUserCallBack(XmppIqReturnEventArgs arg)
        {
            if (arg.Status == IqReceiveStatus.Success)
            {
                // Member-list changes run on the UI thread because _membersList and the group data
                // feed bound views.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Removes the member from the shared group data and from this window's list,
                    // then reports the name remembered when the kick started.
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

        protected override bool CheckIsSendFile(string[] files)
        {
            return base.CheckIsSendFile(files);
        }

        /// <summary>
        /// Row model for the recent-file list. Only Status raises change notifications, and only
        /// when the value actually changes; FilePath, FileName, FileSize and FileId changes after
        /// binding are not pushed to the view.
        /// </summary>
        public class GroupFileShowInfo : ViewModelBase
        {
            private FileDownloadStatus status;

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

            public string FilePath { get; set; }

            public string FileName { get; set; }

            public long FileSize { get; set; }

            public string FileId { get; set; }

            /// <summary>
            /// Goes through the Status setter, so passing the current status again raises no
            /// notification.
            /// </summary>
            public void SetStatus(FileDownloadStatus status)
            {
                Status = status;
            }
        }
    }
}
