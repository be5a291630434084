using System;
using System.Collections.Generic;
using System.Windows;
using WelriLix.Ui.Controls;
using WelriLix.Common;
using WelriLix.PlainObject;
using WelriLix.PlainObject.XMPP;
using Newtonsoft.Json;
using WelriLix.PlainObject.XMPP.Json.Group;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.agsXMPPNet.EventArg;

namespace WelriLix.mediators
{
    public class CreateUserGroupMediator : PopUpMangerMediator
    {
        private string _createIqid;
        public CreateUserGroupMediator(CreateUserGroup ui)
            : base("CreateUserGroupMediator",ui)
        {
        }

        public override void Dispose()
        {
            getUI().btConsole.Click -= new RoutedEventHandler(WMbtClose_Click);
            
            PopWindowMangerProxy popProxy = facde.GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy;
            popProxy.Dispose(POPWindowType.CREATE_GROUP.ToString());
            
            base.Dispose();
        }

        public CreateUserGroup getUI()
        {
            return _viewUI as CreateUserGroup;
        }

        protected override void InitUI()
        {
            base.InitUI();
            getUI().btConsole.Click += new RoutedEventHandler(WMbtClose_Click);
            getUI().btConfirm.Click += new RoutedEventHandler(btnConfim_Click);
        }

        private void btnConfim_Click(object sender,EventArgs ea)
        {
            XMPPServerProxy proxy = _facde.GetProxy("XMPPServerProxy") as XMPPServerProxy;
            
            JsonCreateGroup group = new JsonCreateGroup();
            group.Desc = getUI().txtdesc.Text.Trim();
            group.GroupName = string.Empty;
            group.GroupType = (int)GroupTypeEnum.CROWD_GROUP_TYPE;
            // The request carries no members; the creator is added only locally after success.
            group.MemberList = new List<string>() { };
            group.NaturalName = getUI().txtGroupName.Text.Trim();
            group.Subject = getUI().txtsubject.Text.Trim();
            proxy.CreateGroup(group, GroupDbType.JID,CreateGroupCallBack);
        }

        private void CreateGroupCallBack(XmppIqReturnEventArgs arg)
        {
            switch (arg.Status)
            {
                case IqReceiveStatus.IQ_VALIDATE:

                    XMPPServerProxy proxy = _facde.GetProxy("XMPPServerProxy") as XMPPServerProxy;

                    // The server callback may arrive off the UI thread, and the body reads the
                    // dialog's text boxes, so it runs through the dialog's dispatcher.
                    getUI().btConfirm.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        GroupProxy gproxy = _facde.GetProxy("GroupDataProxy") as GroupProxy;

                        // Creation time is stored in the current culture's format.
                        string date = DateTime.Now.ToString();
                        // The group ID comes from the reply's UserState. Name and description are
                        // read again from the text boxes at this point, so edits made after
                        // confirming are what gets stored. The login user is sole member and
                        // owner.
                        gproxy.AddGroup(arg.UserState.ToString(), new List<string>(1) { proxy.GetLoginUser().UserJID }, getUI().txtGroupName.Text.Trim(), getUI().txtdesc.Text.Trim(), date, proxy.GetLoginUser().UserJID);
                        WMbtClose_Click(null, null);
                    }));
                    break;
                // Any status other than IQ_VALIDATE counts as failure.
                default:
                    this.SendNotification("_promptMsgByUI", "创建群失败");
                    break;
            }
        }

        private string getNewGroupNo(string jsonStr)
        {
            string obj = "";
            obj = jsonStr.Split(new char[] { ':' })[1].Trim().Substring(0).Trim();
            obj = obj.Substring(1, obj.Length - 3);
            
            return obj;
        }
        
    }
}
