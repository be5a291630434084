/*
 * Holds the immutable search arguments type and the mediator for a popup that shows one received
 * notice. SetMessage chooses a layout by the model id. A normal broadcast, id not -1, has its
 * recipient lists parsed from ToUserNo and turned into names. A third-party message, id -1, fills
 * the fields from its parsed payload and hides the reply button. InitUI hooks the close and reply
 * buttons and Dispose unhooks them, then releases the popup manager's entry for this key.
 */
using System;
using System.Collections.Generic;
using WelriLix.core;
using WelriLix.mediators;
using WelriLix.proxys;
using System.Windows;

using WelriLix.Common.Receive.msginfo;
using WelriLix.proxys.vos;
using WelriLix.PlainObject.Enum;

namespace WelriLix.mediators
{
    /// <summary>
    /// Read-only pair of a search mode and a user number, set once in the constructor.
    /// </summary>
    public class SearchDataEventArgs : EventArgs
    {
        private MainSearchType searchStatus;
        private string userNo;
        public SearchDataEventArgs(MainSearchType searchStatus, string userNo)
        {
            this.searchStatus = searchStatus;
            this.userNo = userNo;
        }
        public MainSearchType SearchStatus
        {
            get { return searchStatus; }
        }
        public string UserNo
        {
            get { return userNo; }
        }
    }






    public class ReceiveNoticeMediator : PopUpMangerMediator, IDisposable
    {
        ReceiveNotice receiveNoticeUI;
        private List<string> _listNotification;

        private string sendPersion;
        private agsXMPP.protocol.client.Message msg;

        public ReceiveNoticeMediator(ReceiveNotice ui, string key)
            : base(key, ui)
        {
            // Null if the base view is not a ReceiveNotice.
            receiveNoticeUI = _viewUI as ReceiveNotice;

        }

        public ReceiveNotice UI
        {
            get
            {
                return receiveNoticeUI;
            }
        }

        public override void Dispose()
        {
            try
            {
                // Removing a new delegate works because delegates compare equal by target and
                // method.
                receiveNoticeUI.btClose.Click -= new RoutedEventHandler(btClose_Click);
                receiveNoticeUI.btReplay.Click -= new RoutedEventHandler(btReplay_Click);
                PopWindowMangerProxy pxy = facde.GetProxy(ProxyName.PopWindowMangerProxy) as PopWindowMangerProxy;
                // The popup manager entry for this Key is released before the base cleanup; any
                // exception is only logged.
                pxy.Dispose(Key);
                base.Dispose();

                // Cleared so btClose_Click does nothing once disposed.
                receiveNoticeUI = null;

            }
            catch (Exception ex)
            {
                Common.LogHelper.WriteLog(this.GetType(), ex);
            
            }
        }

        /// <summary>
        /// Any failure here, such as an Mtime that DateTime.Parse cannot read or a payload that
        /// cannot be parsed, is logged and leaves the popup partly filled.
        /// </summary>
        public void SetMessage(PlainObject.Sqlite.IChatMessageModel model)
        {
            try
            {

                var noticeSendPersion = model.FromUserNo;
                var sendDate = DateTime.Parse(model.Mtime);
                // A missing subject shows as an empty title.
                var noticeSubject = model.Subject == null ? "" : model.Subject;
                var data = model.Message;

                if (model.id != -1)
                {
                    // For broadcasts, ToUserNo holds the JSON recipient lists; missing lists
                    // become empty lists.
                    var broadcast = Common.JsonToObject.GetNOticeMessage(model.ToUserNo);
                    var lstReceiveOrgs = broadcast.orgList == null ? new List<string>() : broadcast.orgList;
                    var lstReceivePersion = broadcast.userList == null ? new List<string>() : broadcast.userList;

                    LoadNoticeInfo(noticeSendPersion,
                        lstReceiveOrgs,
                        lstReceivePersion,
                        sendDate,
                        noticeSubject,
                       data);
                }
                else
                {
                    //第三方消息类型
                    var tmsg = ChatProcess2.GetMessageData<ThirdMessageData>(data);
                    // This branch never sets sendPersion, and the reply button is hidden, so reply
                    // cannot run for third-party messages.
                    receiveNoticeUI.tbSendPerson.Text = tmsg.SendName;
                    receiveNoticeUI.tbReceivePerson.Text = tmsg.Recevier;
                    receiveNoticeUI.tbSendTime.Text = sendDate.ToString("yyyy-MM-dd HH:mm");
                    receiveNoticeUI.tempTitle.Text = noticeSubject;
                    receiveNoticeUI.btReplay.Visibility = Visibility.Collapsed;
                    ChatProcess2.DecodeBoradcast(receiveNoticeUI.rtbSendMessage, data, true, tmsg.SourceTerminal);
                }

            }
            catch (Exception ex)
            {
                Common.LogHelper.SaveLogInfo(GetType(), "SetMessage#96# 打开广播异常: " + ex.ToString());
            }
        }


        /// <summary>
        /// Built from the base list on the first call; later calls return that same list instance.
        /// </summary>
        public override List<string> LstNotification()
        {
            if (_listNotification == null)
            {
                var lstE = base.LstNotification();
                _listNotification = lstE;
            }

            return _listNotification;
        }

        protected override void InitUI()
        {
            base.InitUI();
            // Paired with the removals in Dispose.
            receiveNoticeUI.btClose.Click += new RoutedEventHandler(btClose_Click);
            receiveNoticeUI.btReplay.Click += new RoutedEventHandler(btReplay_Click);

        }

        /// <summary>
        /// Replies to the sender stored by LoadNoticeInfo. An unknown sender or the logged-in user
        /// gets a dialog; otherwise OpenChatWindow is sent with the sender's user number.
        /// </summary>
        private void btReplay_Click(object sender, RoutedEventArgs e)
        {
            UserProxy uPx = UserProxy.Instance;
            Common.Receive.User theUser = uPx.GetUserBy(sendPersion);
            if (theUser == null)
            {
                ShowDialog("此用户不存在。", "提示");
                return;
            }
            if (theUser.UserNo == DataAccess.XMPP.MyXmppObject.RegisterUser.UserName)
            {
                ShowDialog("不能对自己回复。", "提示");
                return;
            }
            SendNotification("OpenChatWindow", theUser.UserNo);
        }

        private void LoadNoticeInfo(string sendPersion, List<string> lstReceiveOrgs, List<string> lstReceivePersion, DateTime sendDate, string noticeSubject, string data)
        {
            UserProxy uPx = UserProxy.Instance;

            // Stored before anything else so the reply button works even when the early return
            // below is taken.
            this.sendPersion = sendPersion;
            var sendUser = uPx.GetUserBy(sendPersion);
            // Falls back to the raw user number when no user matches it.
            receiveNoticeUI.tbSendPerson.Text = string.Format("{0}", sendUser == null ? sendPersion : sendUser.UserName);


            var sendName = string.Empty;
            var receiveName = string.Empty;
            // Unknown user numbers are skipped; each known name ends with ";".
            if (lstReceivePersion.Count > 0)
            {
                foreach (var item in lstReceivePersion)
                {
                    var ur = uPx.GetUserBy(item);
                    if (ur != null)
                        sendName += string.Format("{0};", ur.UserName);
                }
            }
            if (lstReceiveOrgs.Count > 0)
            {
                var lst = proxys.OrganizationDataProxy.Instance;
                var treeDic = lst.GetDictinaryTree();
                foreach (var node in lstReceiveOrgs)
                {
                    // Only org entries found in the tree and not user nodes contribute a name.
                    if (treeDic.ContainsKey(node))
                    {
                        var nodeModel = treeDic[node];
                        if (!nodeModel.isUserNode)
                        {
                            receiveName += string.Format("{0};", nodeModel.nodeName);
                        }
                    }
                }
            }
            // With no recipients at all, only the sender field is filled; receiver, time, title
            // and body stay empty.
            if (lstReceivePersion.Count == 0 && lstReceiveOrgs.Count == 0) return;
            // Org names come before person names. Example: one org "Sales" and one user "User A"
            // give "Sales;User A;".
            receiveNoticeUI.tbReceivePerson.Text = receiveName + sendName;
            receiveNoticeUI.tbSendTime.Text = sendDate.ToString("yyyy-MM-dd HH:mm");
            receiveNoticeUI.tempTitle.Text = noticeSubject;
            ChatProcess2.DecodeBoradcast(receiveNoticeUI.rtbSendMessage, data);
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            // Null after Dispose, so a late click is ignored.
            if (receiveNoticeUI != null)
            {
                receiveNoticeUI.Close();
            }
        }
    }
}
