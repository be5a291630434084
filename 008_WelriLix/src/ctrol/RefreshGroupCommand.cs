/*
 * Refreshes one group's data from the server. Execute takes the GroupRefreshArgs from the
 * notification, keeps them in a field and asks the XMPP proxy for the group's info, with
 * GetGroupInfo as the reply callback. The callback clears the stored args on failure or timeout
 * and passes a successful reply to RefreshGroup. RefreshGroup branches on the reply code: 200
 * loads the parsed group data into GroupFactory, and 605 removes the group and shows a notice. In
 * both cases the UI work is queued on the application dispatcher, and the stored args are what tie
 * the reply to its request.
 */
using System;
using WelriLix.core;
using WelriLix.proxys;
using WelriLix.agsXMPPNet;
using agsXMPP.protocol.client;
using agsXMPP.Xml;
using agsXMPP;
using agsXMPP.protocol.iq.group;
using agsXMPP.Xml.Dom;
using WelriLix.Common;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.PlainObject.Enum;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using WelriLix.mediators;
using WelriLix.mvc.proxys.GroupDir;


namespace WelriLix.ctrol
{
    /// <summary>
    /// 刷新群信息
    /// </summary>
    public class RefreshGroupCommand : CommandBase
    {
        private XMPPServerProxy _xmpp;
        /// <summary>
        /// Holds the args of the pending request so the asynchronous callbacks can read the group
        /// name, sender id and proxy; each Execute overwrites it.
        /// </summary>
        private GroupRefreshArgs _groupArgs;
        public override void Execute(WelriLix.core.INotification action)
        {

            _xmpp = facde.GetProxy(typeof(WelriLix.proxys.XMPPServerProxy).Name) as XMPPServerProxy;

            // A notification without a body sends no request and leaves the fields from any
            // earlier call untouched.
            if (action.GetBody() == null)
            {
                return;
            }

            // A body of another type makes groupArgs null, and the next line stores that null.
            GroupRefreshArgs groupArgs = action.GetBody() as GroupRefreshArgs;
            _groupArgs = groupArgs;
            //发送请求
            _xmpp.GetGroupInfo(groupArgs.groupName, GetGroupInfo);
         
        }

        /// <summary>
        /// 返回的Iq服务
        /// </summary>
        /// <param name="arg"></param>
        private void GetGroupInfo(WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs arg)
        {
            try
            {
                switch (arg.Status)
                {
                    // Failure and timeout are handled alike: the request is dropped with no UI
                    // change.
                    case IqReceiveStatus.Fail:
                    case IqReceiveStatus.TimeOut: //一定时间内没有接到信息
                        _groupArgs = null;
                        break;
                    // UserState carries the server's Group element, which RefreshGroup reads.
                    case IqReceiveStatus.Success: //成功返回
                        RefreshGroup(arg.UserState);

                        break;
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Runs only for a successful reply and decides the UI action from the Code attribute of
        /// the Group element.
        /// </summary>
        private void RefreshGroup(object req)
        {
            Group giq = req as Group;
            if (giq.Code == "200") //修改成功刷新界面
            {
                // BeginInvoke queues the lambda on the UI thread and returns at once, so the
                // lambda reads _groupArgs when it runs rather than now.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                                         {
                                                                             var userGroup = JsonToObject.GetUserUserGroup(giq.Resp);
                                                                             GroupFactory.SetGroupData(userGroup);
                                                                             // A null userGroup or null LstGroup gives a null
                                                                             // int?, and null > 0 is false, so both count as no
                                                                             // group, like Count 0.
                                                                             bool ret = userGroup?.LstGroup?.Count > 0;
                                                                             // Only when the reply holds no group is the member
                                                                             // removed and the request cleared. On true,
                                                                             // _groupArgs stays set.
                                                                             if (!ret)
                                                                             {
                                                                                 // The member is removed only when a group proxy came
                                                                                 // with the request.
                                                                                 if (_groupArgs.groupProxy != null)
                                                                                 {
                                                                                     GroupFactory.
                                                                                         RemoveMember(
                                                                                             _groupArgs.groupName,
                                                                                             _groupArgs.fromid);
                                                                                 }
                                                                                 _groupArgs = null;
                                                                             }
                                                                         }));
            }
            else if (giq.Code == "605") //您已经被管理员请出本群了。
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The group's list item is looked up first, because its RoomData.NaturalName
                    // supplies the name shown in the notice.
                    var info = _groupArgs.groupProxy.GetGroupListItem(_groupArgs.groupName);
                 
                    // When the group is not in the list, nothing is removed and _groupArgs stays
                    // set.
                    if (info == null) return;
                    GroupFactory.RemoveGroup(_groupArgs.groupName);
                    CueOnline wins = new CueOnline("管理员请您离开群：" + info.RoomData.NaturalName);
                    wins.Show();
                    _groupArgs = null;
                }));

            }

        }

     




    }
}
