/*
 * Runs the create-group pop-up: it wires the dialog's close and confirm buttons, builds a
 * group-creation request from the dialog's text fields, and sends it through the XMPP server
 * proxy. The proxy answers through a callback. On success, that callback requests the new group's
 * info and closes the dialog. On any other status it sends a failure prompt notification. Dispose
 * detaches the close handler and releases the pop-up registered under the CREATE_GROUP type, then
 * runs the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using WelriLix.Ui.Controls;
using WelriLix.Common;
using WelriLix.PlainObject;
using WelriLix.PlainObject.XMPP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IqGroup = agsXMPP.protocol.iq.group.Group;
using WelriLix.mvc.proxys.GroupDir;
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
            // The pop-up entry is keyed by the enum member's name string, here "CREATE_GROUP".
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
            // Handlers are attached only after base.InitUI has run.
            getUI().btConsole.Click += new RoutedEventHandler(WMbtClose_Click);
            getUI().btConfirm.Click += new RoutedEventHandler(btnConfim_Click);
        }

        private void btnConfim_Click(object sender,EventArgs ea)
        {
            XMPPServerProxy proxy = _facde.GetProxy("XMPPServerProxy") as XMPPServerProxy;
            
            JsonCreateGroup group = new JsonCreateGroup();
            group.Desc = getUI().txtdesc.Text.Trim();
            // GroupName stays empty in the request because the server reply supplies the new
            // group's name, which CreateGroupCallBack parses.
            group.GroupName = string.Empty;
            group.GroupType = (int)GroupDbType.Group;
            // The request carries no members; the group info read after success holds the creator.
            group.MemberList = new List<string>() { };
            group.NaturalName = getUI().txtGroupName.Text.Trim();
            group.Subject = getUI().txtsubject.Text.Trim();
            // The call returns before the server answers, and the outcome is delivered later to
            // CreateGroupCallBack.
            proxy.CreateGroup(group, GroupDbType.Group,CreateGroupCallBack);
        }

        private void CreateGroupCallBack(XmppIqReturnEventArgs arg)
        {
            switch (arg.Status)
            {
                case IqReceiveStatus.Success:

                    XMPPServerProxy proxy = _facde.GetProxy("XMPPServerProxy") as XMPPServerProxy;

                    // The server callback may arrive off the UI thread, and the body closes the
                    // dialog, so it runs through the dialog's dispatcher.
                    getUI().btConfirm.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The reply carries {"groupName":...} of the new group; its info is read
                        // and stored as GroupMemberChangedCommand does.
                        string groupName = (string)JObject.Parse(((IqGroup)arg.UserState).Resp)["groupName"];
                        // GetGroupInfo is asynchronous, so the dialog closes right after the
                        // request is issued. The group data is stored through
                        // GroupFactory.SetGroupData only when that info reply arrives, possibly
                        // after the dialog is gone.
                        proxy.GetGroupInfo(groupName, info => GroupFactory.SetGroupData(JsonToObject.GetUserUserGroup(((IqGroup)info.UserState).Resp)));
                        WMbtClose_Click(null, null);
                    }));
                    break;
                // Any status other than Success counts as failure.
                default:
                    // The failure prompt goes out as a "_promptMsgByUI" notification and leaves
                    // the dialog open so the user can retry.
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
