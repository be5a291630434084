/*
 * Runs the popup that composes and sends a broadcast notice. Recipient ids arrive either as the
 * constructor's target list or in the body of a "_groupMemberChanged_iq" notification.
 * AddUserMembers stores them, and ShowUserMembersName resolves each id against the organization
 * tree into users or organizations, shows their names and enforces the configured recipient limit.
 * InitUI must run first because it creates the lists and hooks the button, text and paste handlers
 * that Dispose later removes. On send, the subject and body are checked, and a BroadCastMessage
 * carrying the chosen user numbers and organization ids goes to XMPPServerProxy.
 */
using agsXMPP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.Common.Request;
using WelriLix.DataAccess.XMPP;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.core;
using WelriLix.mvc.Common.ProcessProcotol;

namespace WelriLix.mediators
{
    public class SendNoticeMediator : PopUpMangerMediator, IDisposable
    {
        private SendNotice sendNoticeUI;
        /// <summary>
        /// Cached notification names, built once by LstNotification.
        /// </summary>
        private List<string> _listNotification;
        /// <summary>
        /// Raw recipient ids from the last AddUserMembers call; the send button refuses to send
        /// while this is null or empty.
        /// </summary>
        private List<string> _userMembers;
        /// <summary>
        /// Organization nodes among the recipients; their ids become the broadcast's orgList and
        /// are passed to the add-person dialog.
        /// </summary>
        private List<PropertyNodeItem> lstOrgan;
        /// <summary>
        /// Users among the recipients; their UserNo values become the broadcast's userList and are
        /// passed to the add-person dialog.
        /// </summary>
        private List<User> lstUser;
        /// <summary>
        /// Initial recipients, read in InitUI through a cast to List&lt;string&gt;.
        /// </summary>
        private object targetInfo;
        private CommandBinding pasteBinding;
        /// <summary>
        /// 只需注册UI，方法不需要注册名称
        /// </summary>
        /// <param name="ui"></param>
        public SendNoticeMediator(SendNotice ui, object _targetInfo)
            : base("SendNotice", ui)
        {
            this.sendNoticeUI = _viewUI as SendNotice;
            this.targetInfo = _targetInfo;
        }

        public SendNotice UI
        {
            get
            {
                return this.sendNoticeUI;
            }
        }

        /// <summary>
        /// Removes the four handlers added in InitUI and asks PopWindowMangerProxy to release the
        /// SendNotice window. Any exception is swallowed, so a failure part way leaves the
        /// remaining steps undone.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                _userMembers = null;
                lstOrgan = null;
                lstUser = null;
                this.sendNoticeUI.btSendNotice.Click -= this.btSendNotice_Click;
                this.sendNoticeUI.btClose.Click -= this.btClose_Click;
                this.sendNoticeUI.rtbSendMessage.TextChanged -= rtbSendMessage_TextChanged;
                this.sendNoticeUI.btAddPerson.Click -= this.btAddPerson_Click;
                PopWindowMangerProxy popProxy = this.facde.GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy;
                popProxy.Dispose(POPWindowType.SendNotice.ToString());

                base.Dispose();
                // Cleared after the base cleanup; btClose_Click checks for this null.
                sendNoticeUI = null;
            }
            catch
            {
            }
        }

        protected override void InitUI()
        {
            base.InitUI();
            _userMembers = new List<string>();
            lstOrgan = new List<PropertyNodeItem>();
            lstUser = new List<User>();
            this.sendNoticeUI.rtbSendMessage.Document.Blocks.Clear();
            this.sendNoticeUI.tbNoticeObject.IsReadOnly = true;
            this.sendNoticeUI.btSendNotice.Click += this.btSendNotice_Click;
            this.sendNoticeUI.btClose.Click += this.btClose_Click;
            this.sendNoticeUI.rtbSendMessage.TextChanged += rtbSendMessage_TextChanged;
            this.sendNoticeUI.btAddPerson.Click += btAddPerson_Click;
            // Called directly so the remaining-character label is filled before any typing,
            // showing 2000 for the cleared document.
            rtbSendMessage_TextChanged(null, null);
            if (targetInfo != null)
            {
                AddUserMembers(targetInfo as List<string>);
            }
            // Clears the box's existing command bindings and leaves Paste bound only to
            // PasteBindingOnExecuted.
            BindCommand();
        }

        /// <summary>
        /// 绑定粘贴
        /// </summary>
        private void BindCommand()
        {
            pasteBinding = new CommandBinding(ApplicationCommands.Paste);
            pasteBinding.Executed += new ExecutedRoutedEventHandler(PasteBindingOnExecuted);
            this.sendNoticeUI.rtbSendMessage.CommandBindings.Clear();
            this.sendNoticeUI.rtbSendMessage.CommandBindings.Add(pasteBinding);
        }

        /// <summary>
        /// 粘贴事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PasteBindingOnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RichTextBox richTextBox = sender as RichTextBox;
            // Paste is handled by CopyDataHelper.PastRichtextBoxTextOnly instead of the box's own
            // paste handling.
            CopyDataHelper.PastRichtextBoxTextOnly(richTextBox);
        }

        /// <summary>
        /// Adds "_groupMemberChanged_iq" to the base list once; later calls return the same list.
        /// </summary>
        public override List<string> LstNotification()
        {
            if (_listNotification == null)
            {
                List<string> noticeList = base.LstNotification();

                noticeList.Add("_groupMemberChanged_iq");
                _listNotification = noticeList;
            }
            return _listNotification;
        }

        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);

            // Dispatch is by the notification type's string form, so the case label must match the
            // name added in LstNotification.
            string actionName = action.GetNotificationType().ToString();
            switch (actionName)
            {
                case "_groupMemberChanged_iq":
                    UpdateGroupMember(action);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 更新讨论组成员
        /// </summary>
        /// <param name="action"></param>
        private void UpdateGroupMember(INotification action)
        {
            if (action.GetBody() != null)
            {
                // The body must be a List<string> of recipient ids; it replaces the current
                // recipients rather than adding to them.
                AddUserMembers(action.GetBody() as List<string>);
            }
        }

        /// <summary>
        /// 加载用户名称列表
        /// </summary>
        /// <param name="members"></param>
        private void AddUserMembers(List<string> members)
        {
            // All three lists are replaced, so each call starts a fresh selection; lstOrgan and
            // lstUser are filled again in ShowUserMembersName.
            _userMembers = new List<String>();
            lstOrgan = new List<PropertyNodeItem>();
            lstUser = new List<User>();
            members.ForEach(m =>
            {
                _userMembers.Add(m);
            });
            ShowUserMembersName();
        }

        /// <summary>
        /// 显示成员名称
        /// </summary>
        private void ShowUserMembersName()
        {
            UserProxy userProxy = _facde.GetProxy("UserProxy") as UserProxy;
            OrganizationDataProxy dataProxy = _facde.GetProxy("OrganizationDataProxy") as OrganizationDataProxy;
            string userNames = string.Empty;
            string organNames = string.Empty;
            Dictionary<string, PropertyNodeItem> organDic = dataProxy.GetDictinaryTree();
            var lst = new List<string>();
            foreach (var member in _userMembers)
            {
                // Each id is found by scanning every tree node, and ids with no matching node are
                // skipped without notice.
                var node = organDic.Values.FirstOrDefault(m => (m.id == member));
                if (node == null)
                    continue;
                if (node.isUserNode)
                {
                    // A user node whose user can't be found by UserProxy is skipped, so it adds no
                    // name and no count.
                    User user = userProxy.GetUserBy(node.id);
                    if (user != null)
                    {
                        userNames += string.Format("{0};", user.UserName);
                        lstUser.Add(user);
                        lst.Add(user.UserNo);
                    }
                }
                else
                {
                    // An organization is kept as one node for sending, but all its user nodes are
                    // added to lst so the limit check counts the people it covers. The local
                    // lstUser here shadows the field, which this branch leaves unchanged.
                    organNames += string.Format("{0};", node.nodeName);
                    lstOrgan.Add(node);

                    List<PropertyNodeItem> lstUser = dataProxy.GetAllUserNode(node.id).ToList();
                    if (lstUser != null)
                        lstUser.ForEach(m => lst.Add(m.id));
                }
            }
            // Duplicates are removed before counting. For example, organization A with users u1
            // and u2 plus u1 picked directly gives {u1, u2, u1}, which counts as 2, provided the
            // node id and UserNo are the same string.
            lst = lst.Distinct().ToList();
            // Organization names come first, then user names, each followed by ";".
            sendNoticeUI.tbNoticeObject.Text = organNames + userNames;

            // Over the limit, only _userMembers and the text are cleared; lstUser and lstOrgan
            // keep their entries, and sending is blocked by the empty-recipient check.
            if (lst.Count > AppInitProxy.Instance.NoticeMaxUserCount)
            {
                ShowDialog(string.Format("发送广播人数超出最大人数限制{0}人。", AppInitProxy.Instance.NoticeMaxUserCount), "提示");
                this.sendNoticeUI.tbNoticeObject.Text = string.Empty;
                _userMembers = new List<string>();
                return;
            }
        }

        private void btAddPerson_Click(object sender, RoutedEventArgs e)
        {
            // A fresh GUID keys both the popup window and the selector mediator registered for it.
            string sessionWindow = Guid.NewGuid().ToString();

            // This window stays disabled until the add-person window raises Closed.
            this.EnableWindow(false);
            PopWindowMangerProxy popProxy = _facde.GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy;
            AddDiscussUser addPersonView = popProxy.CreateInstance(POPWindowType.AddPersonToNotice, sessionWindow) as AddDiscussUser;
            addPersonView.Closed += (object o, EventArgs args) =>
            {
                this.EnableWindow(true);
            };
            // The current user numbers and organization ids are handed to
            // GroupUserSelectorMediator along with the window.
            List<string> userLst = new List<string>();
            lstUser.ForEach(m =>
            {
                userLst.Add(m.UserNo);
            });
            List<string> organLst = new List<string>();
            lstOrgan.ForEach(m =>
            {
                organLst.Add(m.id);
            });

            this._facde.RegistMediator(new GroupUserSelectorMediator(sessionWindow, addPersonView, userLst,organLst));
            addPersonView.WindowStartupLocation = WindowStartupLocation.Manual;
            addPersonView.Owner = this.sendNoticeUI;
            // Places the dialog 82 units below and 38 to the right of the notice window's top-left
            // corner.
            addPersonView.Top = this.sendNoticeUI.Top + 82;
            addPersonView.Left = this.sendNoticeUI.Left + 38;
            addPersonView.Activate();
            addPersonView.Show();
        }

        private void rtbSendMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            RichTextBox inputMsg = this.sendNoticeUI.rtbSendMessage;
            TextRange range = new TextRange(inputMsg.Document.ContentStart, inputMsg.Document.ContentEnd);
            // Remaining characters equal max(0, 2000 − length). For example, 150 characters show
            // 1850, and 2100 characters show 0.
            int count = ((2000 - range.Text.Length) > 0 ? (2000 - range.Text.Length) : 0);
            this.sendNoticeUI.tbInputMessageCount.Text = string.Format("还能输入{0}个字", count);
        }

        private void btSendNotice_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: online status, recipients, non-blank subject, subject of at
            // most 50 trimmed characters, body of at most 2000 characters, and non-blank body. The
            // first failure shows a dialog and stops.
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == WelriLix.PlainObject.Enum.UserState.Offline)
            {
                ShowDialog("您当前状态为离线，不能发送广播。", "提示");
                return;
            }

            if (_userMembers == null || _userMembers.Count <= 0)
            {
                ShowDialog("请选择广播用户。", "提示");
                return;
            }

            TextBox tbSubject = sendNoticeUI.tbSubject;
            if (string.IsNullOrWhiteSpace(tbSubject.Text))
            {
                ShowDialog("请输入广播主题。", "提示");
                tbSubject.Clear();
                tbSubject.Focus();
                return;
            }
            if (tbSubject.Text.Trim().Length > 50)
            {
                ShowDialog("广播主题字数不能超过50个。", "提示");
                tbSubject.Focus();
                return;
            }

            RichTextBox inputMsg = this.sendNoticeUI.rtbSendMessage;
            TextRange range = new TextRange(inputMsg.Document.ContentStart, inputMsg.Document.ContentEnd);
            string msg = range.Text;
            // The length is taken on the untrimmed text, matching the counter's 2000 limit.
            if (msg.Length > 2000)
            {
                ShowDialog("发送广播消息内容太长,超过2000字，请拆分后在发送。", "提示");
                return;
            }
            if (string.IsNullOrEmpty(msg.Trim()))
            {
                ShowDialog("请输入广播内容。", "提示");
                // A body of only whitespace is cleared so the user starts again from an empty box.
                inputMsg.Document.Blocks.Clear();
                return;
            }
            ClientMessageData clientMsg = new ClientMessageData();
            clientMsg.SendName = MyXmppObject.RegisterUser.UserNickName;
            // The message type is sent as the string "4".
            clientMsg.MsgType = 4.ToString();
            clientMsg.Content = msg;
            BroadCastMessage bcMeg = new BroadCastMessage();
            bcMeg.subject = tbSubject.Text.Trim();
            // The text travels as JSON of ClientMessageData, while recipients go separately in
            // jBroadCast. Organizations are sent as ids, not expanded into their users.
            bcMeg.body = JsonConvert.SerializeObject(clientMsg);
            bcMeg.jBroadCast = new JsonBroadCast();
            bcMeg.jBroadCast.userList = new List<string>();
            bcMeg.jBroadCast.orgList = new List<string>();
            lstUser.ForEach(m =>
            {
                bcMeg.jBroadCast.userList.Add(m.UserNo);
            });
            lstOrgan.ForEach(m =>
            {
                bcMeg.jBroadCast.orgList.Add(m.id);
            });
            // After sending, the message is logged, both inputs are cleared and the window is
            // closed.
            XMPPServerProxy.Instance.SendMessage(bcMeg);
            LogHelper.WriteLog(this.GetType(), bcMeg.ToString());
            inputMsg.Document.Blocks.Clear();
            tbSubject.Clear();
            this.sendNoticeUI.Close();
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Guards against a click after Dispose has set the view to null.
            if (this.sendNoticeUI != null)
            {
                this.sendNoticeUI.Close();
            }
        }
    }
}
