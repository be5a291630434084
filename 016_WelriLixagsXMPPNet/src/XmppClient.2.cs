/*
 * Wraps an agsXMPP connection into a client for a chat server that takes custom IQ requests with
 * JSON parameters. Request methods build an IQ, either through GetSendGroupIq for group actions or
 * GetSendIq for the rest. Each one passes the IQ to the inherited SendIqMessage with an
 * IqReqReturnType tag and returns the packet Id. IqReceiveMessage switches on the same
 * IqReqReturnType values, parses the JSON reply and raises XmppIqReturn with a Success or Failed
 * status. Incoming notices, presences, receipts, messages, login results and connection changes
 * are overridden from the base class and forwarded to subscribers. SetAddress has to run before
 * Login, which resolves the server address from a fixed host:port string or, in cloud mode,
 * through two HTTP calls that also supply the company code put into the login password JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using agsXMPP;
using WelriLix.PlainObject;
using WelriLix.PlainObject.MvcModel;
using agsXMPP.protocol.client;
using System.Net;
using WelriLix.agsXMPPNet.iq;
using WelriLix.Common.Receive;
using Newtonsoft.Json;
using WelriLix.PlainObject.XMPP.Json.Group;
using agsXMPP.protocol.iq.group;
using WelriLix.PlainObject.XMPP.Json.User.UserStatus;
using WelriLix.Common;
using AgsXmpp.protocol.iq.userinfo;
using agsXMPP.protocol.iq.userinfo;
using WelriLix.PlainObject.XMPP.Json.User;
using agsXMPP.protocol.iq.offlineMessage;
using WelriLix.PlainObject.Enum;
using WelriLix.Common.Request;
using Newtonsoft.Json.Linq;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.PlainObject.Sqlite;
using System.Threading.Tasks;
using agsXMPP.protocol.iq.organization;
using agsXMPP.protocol.iq.UserInitialData;
using WelriLix.Common.Http;

namespace WelriLix.agsXMPPNet
{
    /// <summary>
    /// xmpp服务，封装了xmpp的服务端协议
    /// </summary>
    public class XmppClient : MessageBase
    {
        #region 事件

        /// <summary>
        /// 通告信息接收处理
        /// </summary>
        /// <param name="e"></param>
        public delegate void NoticeReceivedHandel(IqNoticeReceiveEventArgs e);
        /// <summary>
        /// 通告信息接收处理事件
        /// </summary>
        private event NoticeReceivedHandel OnNoticeReceived;
        /// <summary>
        /// 出席信息接收处理
        /// </summary>
        public delegate void PresenceReceivedHandel(Presence pre);

        /// <summary>
        /// Unlike the other notifications, this is a public delegate field rather than an event.
        /// Assigning it with = replaces any handler set earlier, and outside code can invoke it
        /// directly. PresenceReceive calls it after the base class has handled a non-null presence.
        /// </summary>
        public PresenceReceivedHandel PresenceReceived;
        /// <summary>
        /// 消息回执处理
        /// </summary>
        /// <param name="e"></param>
        public delegate void MessageReceiptedHandel(MessageReceiptEventArgs e);
        /// <summary>
        /// 消息回执处理事件
        /// </summary>
        private event MessageReceiptedHandel OnMessageReceipted;
        /// <summary>
        /// 单点聊天接收
        /// </summary>
        /// <param name="msg"></param>
        public delegate void MessageReceivedHandel(Message msg);
        /// <summary>
        /// Backing field for the MessageReceived event accessors. MessageReceive invokes it after
        /// the base class has processed the message.
        /// </summary>
        private event MessageReceivedHandel OnMessageReceived;

        

        /// <summary>
        /// 服务器交互消息返回事件
        /// </summary>
        private event XmppIqReturnHandel OnXmppIqReturn;
        /// <summary>
        /// 登录返回
        /// </summary>
        private event UserLoginHandel OnUserLoginCompleted;
        /// <summary>
        /// 连接状态发生变化通知
        /// </summary>
        private event ReceiveConnectChangedHandel OnReceiveConnectChanged;

        /// <summary>
        /// Signature for the notification raised by GetServerCode once a company code and login
        /// address have been obtained over HTTP. The CompanyCodeInfo it carries already has LoginIp
        /// and LoginPort filled in by GetLoginAddress.
        /// </summary>
        public delegate void GetCompanyCodeCompletedHandel(CompanyCodeInfo codeInfo);
        /// <summary>
        /// Backing field for the GetCompanyCodeCompleted accessors. It stays null until someone
        /// subscribes, and GetServerCode checks for that before raising it.
        /// </summary>
        private event GetCompanyCodeCompletedHandel OnGetCompanyCodeCompleted;
        #endregion

        #region 属性

        /// <summary>
        /// 用户名
        /// </summary>
        private string userName;

        /// <summary>
        /// 服务器地址
        /// </summary>
        private string server;
        /// <summary>
        /// 登录资源
        /// </summary>
        private string resource;
        //登录服务器地址
        private string serverNo;
        /// <summary>
        /// 密码
        /// </summary>
        private string password;
        /// <summary>
        /// socket端口
        /// </summary>
        private int port;
        /// <summary>
        /// socket IP地址
        /// </summary>
        private string ipaddress;
        /// <summary>
        /// Base address used in two ways, depending on _isCloud. In cloud mode it is the root for
        /// the token and version HTTP requests in GetServerCode. Otherwise Login parses it directly
        /// as the chat server's host or host:port.
        /// </summary>
        private string _thirdServer;
        /// <summary>
        /// Filled only by a successful GetServerCode. It is sent as "code" in the login password
        /// JSON and in GetUserInfo requests, so outside cloud mode it keeps whatever value it had
        /// before, null if never set.
        /// </summary>
        private string _companyCode;
        /// <summary>
        /// Chosen in SetAddress. It decides whether Login gets its address and company code over
        /// HTTP and whether the extra login limit keys are added to the password JSON.
        /// </summary>
        private bool _isCloud;
        /// <summary>
        /// Extra key/value pairs merged into the login password JSON in cloud mode. It is filled
        /// only on a first cloud login, so later cloud logins reuse the dictionary from that first
        /// attempt.
        /// </summary>
        private Dictionary<string, string> _loginLimitDic;
        #endregion
        
        #region 业务IQ
        #region 群聊

        /// <summary>
        /// 获取个人加入的群组
        /// </summary>
        public string GetGroupInfo()
        {
            // Asks for the groups the user has joined. It sends an empty JSON object as parameters
            // with IQ type get. The reply is parsed in IqReceiveMessage by the same branch as
            // GetDiscussGroupInfo.
            IQ iq = this.GetSendGroupIq((int)GroupIqType.GetUserGroup, "{}", true);
            SendIqMessage(iq, IqReqReturnType.GetGroupInfo);
            return iq.Id;
        }
        /// <summary>
        /// 获取群聊及相关组织,相关联系人
        /// </summary>
        public string GetDisscussGroupInfo()
        {
            // Same request shape as GetGroupInfo, differing only in the action number and the
            // return tag. IqReceiveMessage parses both replies into a JsonUserGroup with one
            // shared branch.
            IQ iq = this.GetSendGroupIq((int)GroupIqType.GetDiscussGroup, "{}", true);
            SendIqMessage(iq, IqReqReturnType.GetDiscussGroupInfo);
            return iq.Id; 
        }
        /// <summary>
        /// 获取讨论组详情
        /// </summary>
        public string GetGroupDiscussInfo(string groupName)
        {
            // Builds the JsonExitGroup object by hand just to get a JSON body holding only the
            // group name. The request itself is a get, not a change.
            JsonExitGroup exit = new JsonExitGroup();
            exit.groupName = groupName;
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(exit);
            int action = (int)GroupIqType.GetGroupInfo;
            IQ iq = this.GetSendGroupIq(action, json, true);
            // The group name goes along as request state. The reply branch for this tag passes the
            // raw reply object through to subscribers without parsing it.
            SendIqMessage(iq, IqReqReturnType.GetGroupDiscussInfo, groupName);
            return iq.Id;
        }
        /// <summary>
        /// 单人创建群聊
        /// </summary>
        public string CreateGroup(WelriLix.PlainObject.XMPP.Json.Group.JsonCreateGroup model, GroupDbType type)
        {
            // The caller's model is serialized as-is as the request parameters and also passed as
            // request state. The IQ is a set because it changes server data.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
            int action = (int)GroupIqType.CreateGroup;
            IQ iq = this.GetSendGroupIq(action, json,false);
            // Both tags land in the same IqReceiveMessage branch, which hands the raw reply
            // through. The tag only tells subscribers which kind of group was created. For
            // example, GroupDbType.GROUP gives CreateGroup, and any other value gives
            // CreateDiscussGroup.
            IqReqReturnType iqReturnType = type == GroupDbType.GROUP ? 
                IqReqReturnType.CreateGroup : IqReqReturnType.CreateDiscussGroup;
            SendIqMessage(iq, iqReturnType, model);
            return iq.Id;
        }
        /// <summary>
        /// 自动加群
        /// </summary>
        public string GoupAddUser(string groupName, List<string> lstUser)
        {
            // The Converter shapes the group name and member list into the JSON body.
            // GroupKickOutUser uses the same JsonGroupAddUser shape and differs only in the action
            // number and the return tag.
            JsonGroupAddUser info = Converter.ToJsonGroupAddUser(groupName, lstUser);
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(info);
            int action = (int)GroupIqType.AddUser;
            IQ iq = this.GetSendGroupIq(action, json, false);
            SendIqMessage(iq, IqReqReturnType.GoupAddUser);
            return iq.Id;
        }
        /// <summary>
        /// 自动退群
        /// </summary>
        public string ExitGroup(string groupName)
        {
            // The group name is also passed as request state. If the server's reply can't be read
            // back as a JsonExitGroup, the ExitGroup branch of IqReceiveMessage falls back to this
            // state.
            JsonExitGroup exit = Converter.ToJsonExitGroup(groupName);
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(exit);
            int action = (int)GroupIqType.ExitGroup;
            IQ iq = this.GetSendGroupIq(action, json, false);
            SendIqMessage(iq, IqReqReturnType.ExitGroup, groupName);
            return iq.Id;            
        }
        /// <summary>
        /// 获取群共享文件
        /// </summary>
        public string GetGroupShareFileList(string groupName)
        {
            // Reuses the exit-group JSON shape because the request only needs the group name. A
            // successful reply yields the list of shared files, taken from
            // JsonGetGroupFileList.LstFile.
            JsonExitGroup exit = Converter.ToJsonExitGroup(groupName);
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(exit);
            int action = (int)GroupIqType.GetGroupFile;
            IQ iq = this.GetSendGroupIq(action, json, false);
            SendIqMessage(iq, IqReqReturnType.GetGroupShareFileList, groupName);
            return iq.Id;
        }
        /// <summary>
        /// 删除群共享文件
        /// </summary>
        public string DeleteGroupShareFile(string fileId)
        {
            // The body is just {"fileId": ...}, with no group name. In the reply, success depends
            // only on the returned code being exactly "200".
            JObject model = new JObject();
            model.Add("fileId", fileId);
            int action = (int)GroupIqType.DeleteGroupFile;
            IQ iq = this.GetSendGroupIq(action, model.ToString(), false);
            SendIqMessage(iq, IqReqReturnType.DeleteGroupShareFile);
            return iq.Id;
        }
        /// <summary>
        /// 更改群聊(只有创始人权限)
        /// </summary>
        public string UpdateGroupSubject(string groupName, string subject)
        {
            // Both the new subject and the group name go into a small JSON object. The shared
            // UpdateGroupInfo helper sends it and tags the reply so the UpdateGroupSubject branch
            // reports true on a "200" code.
            JObject model = new JObject();
            model.Add("subject", subject);
            model.Add("groupName", groupName);
            return UpdateGroupInfo(model.ToString(), IqReqReturnType.UpdateGroupSubject);            
        }
        
        /// <summary>
        /// 修改群聊公告或者群聊名称
        /// </summary>
        private string UpdateGroupInfo(string json,IqReqReturnType type)
        {
            // Sends any prepared group-info JSON as a set request with the UpdateGroupInfo action.
            // The reply is routed by whatever tag the caller passes in.
            int action = (int)GroupIqType.UpdateGroupInfo;
            IQ iq = this.GetSendGroupIq(action, json, false);
            SendIqMessage(iq, type);
            return iq.Id;
        }
        /// <summary>
        /// 踢出群聊
        /// </summary>
        public string GroupKickOutUser(string groupName, List<string> lstUser)
        {
            // Kicking out uses the same payload shape as adding users. The reply branch reports
            // only a status, Success on code "200", and sets no UserState.
            JsonGroupAddUser outUser = Converter.ToJsonGroupAddUser(groupName, lstUser);
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(outUser);
            int action = (int)GroupIqType.KickOutGroup;
            IQ iq = this.GetSendGroupIq(action, json, false);
            SendIqMessage(iq, IqReqReturnType.GroupKickOutUser);
            return iq.Id;
        }
        /// <summary>
        /// 解散群聊（只有创始人权限）
        /// </summary>
        public string GroupDismiss(string groupName)
        {
            // Only the group name is sent. The reply branch reports Success whenever a Group
            // object comes back and passes its Code string as UserState, so subscribers must check
            // that code themselves.
            JObject model = new JObject();
            model.Add("groupName", groupName);
            int action = (int)GroupIqType.DismissGroup;
            IQ iq = this.GetSendGroupIq(action, model.ToString(), false);
            SendIqMessage(iq, IqReqReturnType.GroupDismiss);
            return iq.Id;
        }
        /// <summary>
        /// 设置管理员
        /// </summary>
        public string SetAdmin(bool isAdmin, string groupName, string userNo,
            string userName, string ownerName)
        {
            // The Converter packs the admin flag, the target user and the owner into JsonSetAdmin.
            // isAdmin is passed as request state so the request side records whether admin rights
            // were granted or removed.
            JsonSetAdmin model = Converter.ToJsonSetAdmin(groupName, isAdmin,
                userNo, userName, ownerName);
            int action = (int)GroupIqType.SetAdmin;
            IQ iq = this.GetSendGroupIq(action, JsonConvert.SerializeObject(model), false);
            SendIqMessage(iq, IqReqReturnType.SetAdmin, isAdmin);
            return iq.Id;
        }
        /// <summary>
        /// 变更为管理员
        /// </summary> 
        public string OverGroupAdmin(string groupName, string userNo,
            string userName, string overUserNo, string overUserName)
        {
            // Hands over admin duty. It shares OverGroupModerator with OverGroupCreater and
            // differs only in the action number.
            return OverGroupModerator((int)GroupIqType.OverAdmin, groupName,
                userNo, userName, overUserNo,overUserName);
        }
        /// <summary>
        /// 变更为创建者 
        /// </summary> 
        public string OverGroupCreater(string groupName, string userNo,
            string userName, string overUserNo, string overUserName)
        {
            // Hands over creator ownership through the same helper as OverGroupAdmin, with the
            // OverCreater action number.
            return OverGroupModerator((int)GroupIqType.OverCreater, groupName,
                userNo, userName, overUserNo, overUserName);
        }
        /// <summary>
        /// 变更群管理员及群创建者
        /// </summary>
        private string OverGroupModerator(int action,string groupName, string userNo,
            string userName,string overUserNo,string overUserName)
        {
            // Builds the hand-over payload naming both the current holder and the new one, then
            // sends it as a set request with the action number chosen by the caller.
            JsonOverModerator model = Converter.ToJsonOverModerator(groupName, 
                userNo, userName, overUserNo, overUserName);
            IQ iq = this.GetSendGroupIq(action, JsonConvert.SerializeObject(model), false);
            // The SetAdmin tag is used here too, so replies to hand-over requests reach the
            // SetAdmin branch of IqReceiveMessage. There they count as Success on a trimmed "200"
            // code and report true.
            SendIqMessage(iq, IqReqReturnType.SetAdmin, model);
            return iq.Id;
        }
        #endregion
        #endregion

        #region Iq

        /// <summary>
        /// 服务器交互处理
        /// </summary>
        public delegate void XmppIqReturnHandel(object sender, XmppIqReturnEventArgs e);
        
        /// <summary>
        /// Turns every IQ reply into an XmppIqReturn event. It copies the Id, type tag and
        /// request-side state, then fills UserState and Status from the branch matching e.Type.
        /// </summary>
        public override void IqReceiveMessage(IqReqEventArgs e)
        {
            // The base class handles the reply first. Parsing is skipped entirely when nobody
            // subscribes, since the result would have no receiver.
            base.IqReceiveMessage(e);
            if (this.OnXmppIqReturn == null)
            {
                return;
            }
            XmppIqReturnEventArgs args = new XmppIqReturnEventArgs();
            args.IqId = e.IqId;
            args.IqType = e.Type;
            args.SrcUserState = e.SrcUserState;
            switch (e.ReceiveStatus)
            {
                case IqReceiveStatus.Success:
                    {
                        // Starts pessimistic. Each branch below upgrades to Success only after its
                        // checks pass, so a tag with no branch, or a reply that fails a check,
                        // reaches subscribers as Failed even though the transport reported
                        // success.
                        args.Status = IqReceiveStatus.Failed;
                        switch (e.Type)
                        {
                            #region 获取初始化数据
                            case IqReqReturnType.GetUserInitData:
                                {
                                    LogHelper.SaveLogInfo(this.GetType(), "#54 获取初始化信息成功#", 
                                        LogHelper.LogLevel.Debug);
                                    // The reply object comes from the base class as e.UserState. A
                                    // missing object or an empty Resp leaves the status Failed.
                                    agsXMPP.protocol.iq.UserInitialData.UserInitialData uidIq
                                        = e.UserState as agsXMPP.protocol.iq
                                        .UserInitialData.UserInitialData;
                                    if (uidIq == null ||
                                        string.IsNullOrEmpty(uidIq.Resp))
                                        break;
                                    LogHelper.SaveLogInfo(GetType(), 
                                        "初始化信息接收：#114#" + uidIq.Resp,
                                        LogHelper.LogLevel.Debug);
                                    // Resp is trimmed before deserialization. Success is set
                                    // without checking the result for null, so a Resp holding the
                                    // JSON literal null would give Success with a null UserState.
                                    // A parse exception is not caught in this method.
                                    UserInitDataModel userInitData
                                        = JsonConvert
                                        .DeserializeObject<UserInitDataModel>
                                        (uidIq.Resp.Trim());
                                    args.UserState = userInitData;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion

                            #region 获取组织机构信息
                            case IqReqReturnType.GetOrganInfo:
                                {
                                    // Needs an Organization reply with a non-empty Resp. The
                                    // JsonToObject helper then has to return a non-null
                                    // JsonOrganizaion before Success is set.
                                    Organization iq
                                        = e.UserState as Organization;
                                    if (iq == null||string.IsNullOrEmpty(iq.Resp))
                                        break;
                                    LogHelper.SaveLogInfo(GetType(), 
                                        "#84 从服务器获取组织机构信息成功#",
                                        LogHelper.LogLevel.Debug);
                                    JsonOrganizaion jsonOrganizaion =
                                        JsonToObject.GetOrganizaionData(iq.Resp);
                                    if (jsonOrganizaion == null)
                                        break;
                                    args.UserState = jsonOrganizaion;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 获取个人加入的群组
                            // Both group-list tags expect a Group reply whose Resp parses into a
                            // JsonUserGroup. If either check fails, the status stays Failed.
                            case IqReqReturnType.GetGroupInfo:
                            case IqReqReturnType.GetDiscussGroupInfo:
                                {
                                    Group group = e.UserState as Group;
                                    if (group == null || string.IsNullOrEmpty(group.Resp))
                                        break;
                                    JsonUserGroup jsonUserGroup = JsonToObject.GetUserUserGroup(group.Resp);
                                    if (jsonUserGroup == null)
                                        break;
                                    args.UserState = jsonUserGroup;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 获取群聊详情
                            case IqReqReturnType.GetGroupDiscussInfo:
                                {
                                    // Passed through unparsed and always Success, even when
                                    // e.UserState is null, so subscribers get whatever object the
                                    // base class supplied.
                                    args.UserState = e.UserState;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 创建群
                            case IqReqReturnType.CreateGroup:
                            case IqReqReturnType.CreateDiscussGroup:
                            {
                               // As with group details, the raw reply is handed on with Success
                               // and is not checked.
                               args.UserState= e.UserState;
                               args.Status = IqReceiveStatus.Success;
                                break;
                            }                            
                            #endregion
                            #region 加群用户
                            case IqReqReturnType.GoupAddUser:
                                {
                                    // Only requires the reply to be a Group. Its code is not
                                    // inspected, and the Group itself becomes UserState.
                                    Group group = e.UserState as Group;
                                    if (group == null)
                                        break;
                                    args.UserState = e.UserState;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 踢出群用户
                            case IqReqReturnType.GroupKickOutUser:
                                {
                                    Group group = e.UserState as Group;
                                    if (group == null)
                                        break;
                                    // Success only for code "200". Any other code, including
                                    // padded values like " 200", leaves Failed, because this
                                    // comparison does not trim.
                                    switch (group.Code)
                                    {
                                        case "200":
                                            {
                                                args.Status =
                                                    IqReceiveStatus.Success;
                                                break;
                                            }
                                        default:
                                            break;
                                    }
                                    break;
                                }
                            #endregion
                            #region 解散群
                            case IqReqReturnType.GroupDismiss:
                                {
                                    Group group = e.UserState as Group;
                                    if (group == null)
                                        break;
                                    // The code string itself is returned as UserState, and Success
                                    // only means a Group reply arrived.
                                    args.UserState = group.Code;
                                    args.Status =
                                        IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 退群
                            case IqReqReturnType.ExitGroup:
                                {
                                    Group group = e.UserState as Group;
                                    if (group == null)
                                        break;
                                    // Prefers the group name echoed in the server's Resp. If Resp
                                    // deserializes to null, the request-side state is used
                                    // instead; ExitGroup supplies the group name there.
                                    JsonExitGroup exit = JsonConvert
                                        .DeserializeObject<JsonExitGroup>(group.Resp);
                                    if (exit != null)
                                        args.UserState = exit.groupName;
                                    else
                                        args.UserState = e.SrcUserState;
                                    
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 获取群共享文件
                            case IqReqReturnType.GetGroupShareFileList:
                                {
                                    Group group = e.UserState as Group;
                                    if (group == null)
                                        break;
                                    // The reply JSON must deserialize into JsonGetGroupFileList.
                                    // Only its LstFile collection is forwarded, so subscribers
                                    // never see the wrapper object.
                                    JsonGetGroupFileList lstReturn =
                                        JsonConvert
                                        .DeserializeObject<JsonGetGroupFileList>(group.Resp);
                                    if (lstReturn == null)
                                        break;
                                    args.UserState = lstReturn.LstFile;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 删除群共享文件
                            case IqReqReturnType.DeleteGroupShareFile:
                                {
                                    Group group = e.UserState as Group;
                                    if (group == null)
                                        break;
                                    // An exact match on "200" without Trim, unlike
                                    // UpdateGroupSubject and SetAdmin. No UserState is set on
                                    // success.
                                    if (group.Code == "200")
                                    {
                                        args.Status = IqReceiveStatus.Success;
                                    }                                    
                                    break;
                                }
                            #endregion
                            #region 修改群聊公告或者群聊名称
                            case IqReqReturnType.UpdateGroupSubject:
                                {
                                    Group group = e.UserState as Group;
                                    // The code is trimmed before comparison, so " 200 " counts as
                                    // success. Subscribers then get the boolean true rather than
                                    // the reply object.
                                    if (group == null || group.Code.Trim() != "200")
                                        break;
                                    args.UserState = true;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion

                            #region 获取用户状态
                            case IqReqReturnType.GetUserStatus:
                                {
                                    // The reply type comes from the AgsXmpp namespace, which
                                    // differs from agsXMPP only in case. A non-empty Resp must
                                    // deserialize to a JsonUserStatus before Success is set.
                                    AgsXmpp.protocol.iq.userinfo.UserStatus status =
                                        e.UserState as AgsXmpp.protocol.iq.userinfo.UserStatus;
                                    if (status == null || string.IsNullOrEmpty(status.Resp))
                                        break;
                                    JsonUserStatus lstStatus = JsonConvert
                                        .DeserializeObject<JsonUserStatus>(status.Resp);
                                    if (lstStatus == null)
                                        break;
                                    args.UserState = lstStatus;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 获取用户信息
                            case IqReqReturnType.GetUserInfo:
                                {
                                    Userinfo info = e.UserState as Userinfo;
                                    if (info == null || string.IsNullOrEmpty(info.Resp))
                                        break;
                                    // Resp is expected to be a JSON array of users. A null result,
                                    // for example from the literal null, leaves the status Failed.
                                    List<Common.Receive.User> lstUser =
                                        JsonConvert.DeserializeObject<List<Common.Receive.User>>(info.Resp);
                                    if (lstUser == null)
                                        break;
                                    args.UserState = lstUser;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 修改用户签名(1) 密码（2）
                            case IqReqReturnType.UpdateUseSigature:
                            case IqReqReturnType.UpdateUserPassword:
                                {
                                    // Signature and password changes share one branch. On a
                                    // trimmed "200" code, subscribers get back the new value that
                                    // UpdateUserInfo stored as request state, not anything from
                                    // the reply.
                                    UpdateUserinfo update = e.UserState as UpdateUserinfo;
                                    if (update == null || update.Code.Trim() != "200")
                                        break;
                                    args.UserState = e.SrcUserState;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion                            
                            #region 离线消息
                            case IqReqReturnType.GetOfflineMessage:
                                {
                                    // Offline messages are parsed by the JsonToObject helper. A
                                    // null result means Failed, so an empty or unreadable Resp
                                    // never yields Success.
                                    OfflineMessageData offlineMesData = e.UserState as OfflineMessageData;
                                    if (offlineMesData == null || 
                                        string.IsNullOrEmpty(offlineMesData.Resp))
                                        break;
                                    JsonOfflineMessage message = 
                                        JsonToObject.GetOfflineMessage(offlineMesData.Resp);                                   
                                    if (message == null)
                                        break;
                                    args.UserState = message;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                            #endregion
                            #region 获取用户关系
                            case IqReqReturnType.GetUserRelation:
                                {
                                    UserOrgRelation relation = 
                                        e.UserState as UserOrgRelation;
                                    // Unlike most branches, the code is checked before Resp is
                                    // parsed. Resp must then deserialize into a list of Rel2
                                    // entries.
                                    if (relation == null || relation.Code.Trim() != "200")
                                        break;
                                    List<Rel2> lstRelation =
                                        JsonConvert.DeserializeObject<List<Rel2>>(relation.Resp);                                    
                                    if (lstRelation == null)
                                        break;
                                    args.UserState = lstRelation;
                                    args.Status = IqReceiveStatus.Success;
                                    break;
                                }
                                #endregion
                            #region 设置管理员IqReqReturnType.SetAdmin


                            // Serves SetAdmin as well as both hand-over requests, because
                            // OverGroupModerator also uses this tag. Success needs a Group with a
                            // trimmed code of "200" and reports true.
                            case IqReqReturnType.SetAdmin:
                            {
                                Group group = e.UserState as Group;
                                if(group == null || 
                                    group.Code.Trim() != "200")
                                    break;
                                args.UserState = true;
                                args.Status = IqReceiveStatus.Success;
                                break;
                            }
                            #endregion
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    // Any transport-level status other than Success, such as a failure or timeout
                    // value, is copied as-is and no branch runs, so UserState stays unset.
                    args.Status = e.ReceiveStatus;
                    break;
            }
            // Raised once per reply, on whatever thread delivered it. Callers can compare
            // args.IqId with the Id returned by the request method to match replies to requests.
            OnXmppIqReturn.Invoke(this,args);
        }

        #region 组织机构
        /// <summary>
        /// 获取用户初始化信息
        /// </summary>
        public string GetUserInitialData()
        {
            // Asks for the user's initial data with a get request. The reply is parsed into
            // UserInitDataModel by the GetUserInitData branch.
            agsXMPP.protocol.iq.UserInitialData.UserInitialDataIq iq =
                new agsXMPP.protocol.iq.UserInitialData.UserInitialDataIq();
            // The parameter object is a c<int> built from the value 1, and its JSON form becomes
            // the request parameters.
            c<int> intObj = new c<int>(1);
            iq.Req.Params = JsonConvert.SerializeObject(intObj);
            IQ pkg = this.GetSendIq(iq, true);
            SendIqMessage(pkg, IqReqReturnType.GetUserInitData);
            return pkg.Id;
        }
        /// <summary>
        /// 获取组织机构，根据服务器返回时间判断数据始否更新
        /// </summary>
        public string GetOrganInfo(string serverTime)
        {
            // The caller's server time goes in as "servertime". This IQ carries no action number
            // because it is an OrganizationIq rather than a group IQ.
            JObject model = new JObject();
            model.Add("servertime", serverTime);
            OrganizationIq iq = new OrganizationIq();
            iq.Req.Params = model.ToString();
            IQ pkg = this.GetSendIq(iq, true);
            SendIqMessage(pkg, IqReqReturnType.GetOrganInfo);
            return pkg.Id;
        }
        /// <summary>
        /// 获取离线消息
        /// </summary>
        public string GetOffLineMessage(int count)
        {
            // The count is sent as a string. For example, 50 becomes {"messageNum": "50"} rather
            // than a JSON number.
            JObject model = new JObject();
            model.Add("messageNum",count.ToString());
            OfflineMessageIq iq = new OfflineMessageIq ();
            iq.Req.Params = model.ToString();
            IQ pkg = this.GetSendIq(iq, true);
            SendIqMessage(pkg, IqReqReturnType.GetOfflineMessage);
            return pkg.Id;
        }
        #endregion
        /// <summary>
        /// 获取用户发送iq
        /// </summary>
        private IQ GetSendIq(IQ iq, bool isGet)
        {
            // Fills in the addressing every request needs. From is user@server/resource, and To is
            // serverNo@server without a resource. userName is only set by Login(userName,
            // password, isFirst), and server and serverNo only by SetAddress, so both must have
            // run before any request is built.
            iq.Type = isGet ? IqType.get : IqType.set;
            iq.From = new Jid(this.userName, server, resource);
            iq.To = new Jid(serverNo, server, null);
            return iq;
        }
        /// <summary>
        /// 获取发送Iq
        /// </summary>
        private IQ GetSendGroupIq(int action, string param, bool isGet)
        {
            // Every group operation travels as a GroupIq. The numeric GroupIqType goes into
            // Req.Action as a decimal string, and the JSON body goes into Req.Params.
            agsXMPP.protocol.iq.group.GroupIq model = new agsXMPP.protocol.iq.group.GroupIq();
            model.Req.Action = action.ToString();
            model.Req.Params = param;
            return this.GetSendIq(model, isGet);
        }

        #endregion

        #region 通告

        /// <summary>
        /// 通告信息处理
        /// </summary>
        public event NoticeReceivedHandel NoticeReceived
        {
            // Custom accessors replace the default field-like event. The handler is combined with
            // a snapshot of the field, and CompareExchange installs the result only if the field
            // still holds that snapshot. If another add or remove changed it in between, the loop
            // retries with the newer value, so no concurrent subscription is lost.
            add
            {
                NoticeReceivedHandel oldCallBack;
                NoticeReceivedHandel newCallBack = OnNoticeReceived;
                do
                {
                    oldCallBack = newCallBack;
                    NoticeReceivedHandel combined = (NoticeReceivedHandel)Delegate.Combine(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnNoticeReceived, combined, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
            // Mirror of add, with Delegate.Remove. Removing a handler that was never added leaves
            // the list unchanged, and removing the last one sets the field back to null.
            remove
            {
                NoticeReceivedHandel oldCallBack;
                NoticeReceivedHandel newCallBack = OnNoticeReceived;
                do
                {
                    oldCallBack = newCallBack;
                    NoticeReceivedHandel removed = (NoticeReceivedHandel)Delegate.Remove(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnNoticeReceived, removed, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
        }

        /// <summary>
        /// The base class handles the notice first. Subscribers then get the same argument object
        /// unchanged.
        /// </summary>
        public override void NoticeReceive(IqNoticeReceiveEventArgs arg)
        {
            base.NoticeReceive(arg);
            if (OnNoticeReceived != null)
            {
                OnNoticeReceived(arg);
            }
        }
        /// <summary>
        /// Incoming presences are forwarded to the PresenceReceived field rather than to an event.
        /// </summary>
        protected override void PresenceReceive(Presence pre)
        {
            // A null presence is dropped before the base class sees it, so neither the base class
            // nor subscribers receive it.
            if (pre == null)
            {
                return;
            }
            base.PresenceReceive(pre);
            if (PresenceReceived != null)
            {
                PresenceReceived(pre);
            }
            
        }
        #endregion

        #region 消息回执
        /// <summary>
        /// 消息回执处理
        /// </summary>
        public event MessageReceiptedHandel MessageReceipted
        {
            // Same compare-and-swap subscription loop as NoticeReceived, here for the
            // OnMessageReceipted field.
            add
            {
                MessageReceiptedHandel oldCallBack;
                MessageReceiptedHandel newCallBack = OnMessageReceipted;
                do
                {
                    oldCallBack = newCallBack;
                    MessageReceiptedHandel combined = (MessageReceiptedHandel)Delegate.Combine(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnMessageReceipted, combined, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
            remove
            {
                MessageReceiptedHandel oldCallBack;
                MessageReceiptedHandel newCallBack = OnMessageReceipted;
                do
                {
                    oldCallBack = newCallBack;
                    MessageReceiptedHandel removed = (MessageReceiptedHandel)Delegate.Remove(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnMessageReceipted, removed, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
        }
        /// <summary>
        /// The base class processes the receipt before subscribers are told, and the receipt object
        /// is passed on unchanged.
        /// </summary>
        public override void MessageReceipt(MessageReceiptEventArgs arg)
        {
            base.MessageReceipt(arg);
            if (OnMessageReceipted != null)
            {
                OnMessageReceipted(arg);
            }
        }

        #endregion

        #region 消息发送

        /// <summary>
        /// 发送聊天消息，并并返回报文标识Id
        /// </summary>
        public string SendMessage(string msg, string target, bool isGroup)
        {
            // The sender JID always carries this client's resource. The recipient is built
            // differently for group chat and one-to-one chat.
            Jid sender = new Jid(userName, server, resource);
            Jid pTo = null;

            agsXMPP.protocol.client.Message message;
            IChatMessageModel model = null;
            if (isGroup)
            {
                string pDomain = string.Format("{0}.{1}", "conference", server);
                pTo = new Jid(target, pDomain, null);
                message = new agsXMPP.protocol.client.Message(pTo, sender, MessageType.groupchat, msg);
                model = new groupMessageModel();
                model.FromUserNo = userName;
                model.ToUserNo = target;
                model.MessageType = ChatMesType.text;
                model.Message = msg;
            }
            else
            {
                // One-to-one chats go to target@server without a resource, as MessageType.chat.
                pTo = new Jid(target, server, null);
                message = new agsXMPP.protocol.client.Message(pTo, sender, MessageType.chat, msg);
                model = new chatMessageModel();
                model.FromUserNo = userName;
                model.ToUserNo = target;
                model.MessageType = ChatMesType.text;
                model.Message = msg;
            }
            // The inherited overload gets both the wire message and a model describing it,
            // including sender, target and text type. The message Id is returned so callers can
            // relate later receipts to it.
            SendMessage(message, model);
            return message.Id;
        }
        /// <summary>
        /// 发送广播消息
        /// </summary>
        public string SendBrocastMessage(BroadMessageMvcModel model)
        {
            // The recipient list is the JSON form of the chosen users and organisations. It goes
            // into the message's recipient element instead of the To address.
            JsonBroadCast brodCast = new JsonBroadCast();
            brodCast.userList = model.LstUser;
            brodCast.orgList = model.LstOrgan;
            string recipient = WelriLix.Common.ObjectToJson.ToJson(brodCast);
            Jid sendId = new Jid(userName, server, resource);
            // Broadcasts go to specify@synoto.<server>. The real recipients are the users and
            // organisations listed in the JSON recipient element.
            string pDomain = string.Format("synoto.{0}", server);
            Jid targetId = new Jid("specify", pDomain, null);
            Message message = new Message();
            message.From = sendId;
            message.To = targetId;
            message.Type = MessageType.chat;
            message.Subject = model.Subject;
            message.Recipient = recipient.Trim();
            message.Body = model.Body;
            // The recipient element is selected after Recipient is assigned, and its xmlns
            // attribute is set to the fixed broadcast namespace string.
            var element1 = message.SelectSingleElement("recipient");
            element1.SetAttribute("xmlns", "com:jalneza:broadcast");
            noticeMessageModel saveModel = new noticeMessageModel();
            saveModel.FromUserNo = userName;
            saveModel.Subject = model.Subject;
            saveModel.Message = model.Body;
            saveModel.MessageType = ChatMesType.text;
            // The saved record's target is the same JSON recipient string, so stored broadcast
            // history holds the whole user and organisation list rather than one user number.
            saveModel.ToUserNo = message.Recipient;
            SendMessage(message, 	saveModel);
            return message.Id;
        }

        #endregion

        #region 消息接收

        /// <summary>
        /// 消息处理
        /// </summary>
        public event MessageReceivedHandel MessageReceived
        {
            // Same compare-and-swap subscription loop as the other events, guarding
            // OnMessageReceived.
            add
            {
                MessageReceivedHandel oldCallBack;
                MessageReceivedHandel newCallBack = OnMessageReceived;
                do
                {
                    oldCallBack = newCallBack;
                    MessageReceivedHandel combined = (MessageReceivedHandel)Delegate.Combine(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnMessageReceived, combined, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
            remove
            {
                MessageReceivedHandel oldCallBack;
                MessageReceivedHandel newCallBack = OnMessageReceived;
                do
                {
                    oldCallBack = newCallBack;
                    MessageReceivedHandel removed = (MessageReceivedHandel)Delegate.Remove(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnMessageReceived, removed, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
        }

        /// <summary>
        /// The base class handles the message first. Subscribers then get the same Message
        /// instance.
        /// </summary>
        public override void MessageReceive(Message msg)
        {
            base.MessageReceive(msg);
            if (OnMessageReceived != null)
            {
                OnMessageReceived(msg);
            }
            
        }

        #endregion

        #region 用户相关

        /// <summary>
        /// 获取用户信息
        /// </summary>
        public string GetUserInfo(string[] lstUserNo, bool isuserno)
        {
            // The user numbers, the flag saying whether they are user numbers, and the current
            // company code all go into one JsonGetUserInfo. Unlike GetUserStatus and
            // GetUserRelation, an empty array is still sent as a list instead of "{}".
            JsonGetUserInfo info = new JsonGetUserInfo();
            info.userNoList.AddRange(lstUserNo);
            info.isUserNo = isuserno;
            info.code = _companyCode;
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(info);
            UserinfoIq iq = new UserinfoIq();
            iq.Req.Params = json;
            IQ pkg = this.GetSendIq(iq, true);
            SendIqMessage(pkg, IqReqReturnType.GetUserInfo);
            return pkg.Id;
        }

        /// <summary>
        /// 获取用户状态
        /// </summary>
        public string GetUserStatus(params string[] lstUserNo)
        {
            // With no user numbers, the parameters are an empty JSON object, "{}". Otherwise they
            // are a JsonGetUserInfo holding just the list.
            string json = string.Empty;
            if (lstUserNo == null || lstUserNo.Length == 0)
            {
                json = "{}";
            }
            else
            {
                JsonGetUserInfo model = new JsonGetUserInfo();
                model.userNoList.AddRange(lstUserNo);
                json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
            }
            UserStatusIq iq = new UserStatusIq();
            iq.Req.Params = json;
            IQ pkg = this.GetSendIq(iq, true);
            SendIqMessage(pkg, IqReqReturnType.GetUserStatus);
            return pkg.Id;
        }

        /// <summary>
        /// 修改用户密码
        /// </summary>
        public string UpdateUserPassword(string password)
        {
            // The new password goes as {"password": ...}. It is also passed as request state, so a
            // successful reply hands it back to subscribers as UserState.
            JObject model = new JObject();
            model.Add("password",password);
            return UpdateUserInfo(model.ToString(),IqReqReturnType.UpdateUserPassword,password);

        }
        /// <summary>
        /// 修改用户签名
        /// </summary>
        public string UpdateUserSigature(string sigature)
        {
            // Same path as the password change with the key "signature". The reply branch is
            // shared, so subscribers tell the two apart by the tag.
            JObject model = new JObject();
            model.Add("signature", sigature);
            return UpdateUserInfo(model.ToString(), 
                IqReqReturnType.UpdateUseSigature,sigature);
        }
        /// <summary>
        /// 获取用户关系
        /// </summary>
        public string GetUserRelation(string[] lstUserNo)
        {
            // Uses the same empty-array rule as GetUserStatus: no numbers means "{}".
            string json = string.Empty;
            if (lstUserNo == null || lstUserNo.Length == 0)
            {
                json = "{}";
            }
            else
            {
                JsonGetUserInfo model = new JsonGetUserInfo();
                model.userNoList.AddRange(lstUserNo);
                json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
            }
            UserOrgRelationIq iq = new UserOrgRelationIq();
            iq.Req.Params = json;
            IQ pkg = this.GetSendIq(iq, true);
            SendIqMessage(pkg, IqReqReturnType.GetUserRelation);
            return pkg.Id;
        }
        /// <summary>
        /// 修改用户信息
        /// </summary>
        private string UpdateUserInfo(string json, IqReqReturnType type,
            object userState)
        {
            // Profile changes are set requests. The given userState travels with the request, and
            // the reply branch returns it on success.
            UpdateUserinfoIq iq = new UpdateUserinfoIq();
            iq.Req.Params = json;
            IQ pkg = this.GetSendIq(iq, false);
            SendIqMessage(pkg, type, userState);
            return pkg.Id;
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Nothing is set up here. Addresses come from SetAddress and credentials from
        /// Login(userName, password, isFirst).
        /// </summary>
        public XmppClient()
        {
        }
        #endregion

        #region 事件

        /// <summary>
        /// socket连接是否发生了改变
        /// </summary>
        /// <param name="state"></param>
        public delegate void ReceiveConnectChangedHandel(XmppConnectionState state);

        /// <summary>
        /// 登录区代理
        /// </summary>
        public delegate void UserLoginHandel(object sender,UserLoginEventArgs e);
        #region XMPP交互

        /// <summary>
        /// XmppIqReturn is the single event through which every request method in this class
        /// reports its reply. It uses the same compare-and-swap subscription loop.
        /// </summary>
        public event XmppIqReturnHandel XmppIqReturn
        {
            add
            {
                XmppIqReturnHandel oldCallBack;
                XmppIqReturnHandel newCallBack = OnXmppIqReturn;
                do
                {
                    oldCallBack = newCallBack;
                    XmppIqReturnHandel combined = (XmppIqReturnHandel)Delegate.Combine(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnXmppIqReturn, combined, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
            remove
            {
                XmppIqReturnHandel oldCallBack;
                XmppIqReturnHandel newCallBack = OnXmppIqReturn;
                do
                {
                    oldCallBack = newCallBack;
                    XmppIqReturnHandel removed = (XmppIqReturnHandel)Delegate.Remove(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnXmppIqReturn, removed, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
        }
        #endregion

        #region 连接服务器事件

        /// <summary>
        /// 登录结果
        /// </summary>
        public event UserLoginHandel UserLoginResult
        {
            // Subscribers get the status passed to OnUserLoginResult, including
            // LoginFailedGetLoginAddress when cloud address lookup fails.
            add
            {
                UserLoginHandel oldCallBack;
                UserLoginHandel newCallBack = OnUserLoginCompleted;
                do
                {
                    oldCallBack = newCallBack;
                    UserLoginHandel combined = (UserLoginHandel)Delegate.Combine(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnUserLoginCompleted, combined, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
            remove
            {
                UserLoginHandel oldCallBack;
                UserLoginHandel newCallBack = OnUserLoginCompleted;
                do
                {
                    oldCallBack = newCallBack;
                    UserLoginHandel removed = (UserLoginHandel)Delegate.Remove(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnUserLoginCompleted, removed, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
        }

        
        /// <summary>
        /// 服务器已连接或者断线
        /// </summary>
        public event ReceiveConnectChangedHandel ReceiveConnectChanged
        {
            // Forwards connection state changes from XmppOnOnXmppConnectionStateChanged. Uses the
            // same lock-free subscription loop.
            add
            {
                ReceiveConnectChangedHandel oldCallBack;
                ReceiveConnectChangedHandel newCallBack = OnReceiveConnectChanged;
                do
                {
                    oldCallBack = newCallBack;
                    ReceiveConnectChangedHandel combined = (ReceiveConnectChangedHandel)Delegate.Combine(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnReceiveConnectChanged, combined, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
            remove
            {
                ReceiveConnectChangedHandel oldCallBack;
                ReceiveConnectChangedHandel newCallBack = OnReceiveConnectChanged;
                do
                {
                    oldCallBack = newCallBack;
                    ReceiveConnectChangedHandel removed = (ReceiveConnectChangedHandel)Delegate.Remove(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnReceiveConnectChanged, removed, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
        }

        /// <summary>
        /// Raised only after GetServerCode has fetched a non-empty company code and a login
        /// address. Uses the same compare-and-swap subscription.
        /// </summary>
        public event GetCompanyCodeCompletedHandel GetCompanyCodeCompleted
        {
            add
            {
                GetCompanyCodeCompletedHandel oldCallBack;
                GetCompanyCodeCompletedHandel newCallBack = OnGetCompanyCodeCompleted;
                do
                {
                    oldCallBack = newCallBack;
                    GetCompanyCodeCompletedHandel combined = (GetCompanyCodeCompletedHandel)Delegate.Combine(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnGetCompanyCodeCompleted, combined, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
            remove
            {
                GetCompanyCodeCompletedHandel oldCallBack;
                GetCompanyCodeCompletedHandel newCallBack = OnGetCompanyCodeCompleted;
                do
                {
                    oldCallBack = newCallBack;
                    GetCompanyCodeCompletedHandel removed = (GetCompanyCodeCompletedHandel)Delegate.Remove(oldCallBack, value);
                    newCallBack = System.Threading.Interlocked.CompareExchange(ref OnGetCompanyCodeCompleted, removed, oldCallBack);
                }
                while (newCallBack != oldCallBack);
            }
        }
        #endregion

        #endregion

        #region 方法

        #region 判断登录状态
        /// <summary>
        /// 判断是否已经成功登录上xmpp服务器
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            // A null connection counts as not connected. Otherwise only authentication counts, so
            // a socket that is open but not yet authenticated reports false.
            if (this.xmpp == null)
                return false;
            if (this.xmpp.Authenticated)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region 退出
        /// <summary>
        /// 退出
        /// </summary>
        public void LoginOut()
        {
            // Same as Close, so it only closes when IsConnected is true.
            Close();
        }

        #endregion

        #region 登录        

        /// <summary>
        /// 连接服务器
        /// </summary>
        public void Login()
        {
            //设置上线端口
            xmpp.Port = port;
            //登录用户名
            xmpp.Username = userName;
            // The connection's password field carries a JSON object, not the plain password. It
            // holds the real password, a fixed client version of 100, and the company code. For
            // example, it looks like {"passwd":"…","cversion":100,"code":"…"}.
            JObject obj = new JObject();
            obj.Add("passwd",password);
            obj.Add("cversion", 100);
            obj.Add("code",_companyCode);
            // In cloud mode the login limit entries are added as extra keys. JObject.Add throws if
            // one of them repeats an existing key such as "passwd".
            if (_isCloud)
            {
                foreach (var item in _loginLimitDic)
                {
                    obj.Add(item.Key, item.Value);
                }
            }
            // The finished JSON text is what the connection sends as the password during
            // authentication.
            xmpp.Password = obj.ToString();
            IPAddress pip;
            string strip = string.Empty;
            try
            {
                pip = null;
                // A literal IP address is used as-is. Anything else is resolved through DNS, and
                // the first returned address is taken.
                if (! IPAddress.TryParse(ipaddress, out pip))
                {
                    IPHostEntry entry = Dns.GetHostEntry(ipaddress);
                    // If resolution fails or the list is empty, the exception goes to the catch
                    // below.
                    pip = entry.AddressList[0];
                }
                strip = pip.ToString();
            }
            catch
            {
                // On any failure the unresolved host string is handed to the connection, so it can
                // still try to reach the server by name.
                strip = ipaddress;
            }
            //用于登录时连接的服务ip地址
            xmpp.ConnectServer = strip;
            // Resource, domain and connect address must all be set before Open, because Open
            // starts the connection and login with these values.
            xmpp.Resource = resource;
            //登录服务器域名
            xmpp.Server = server;
            //登录服务器
            xmpp.Open();
        }
        /// <summary>
        /// 设置服务器信息
        /// </summary>
        /// <param name="serverDns">服务器地址</param>
        /// <param name="serverNo">服务器账号</param>
        /// <param name="resource">登录代表</param>
        /// <param name="thirdServer">第三方服务地址</param>
        /// <param name="isCloud">是否云端部署</param>
        public void SetAddress(string serverDns, string serverNo, string resource, 
            string thirdServer, bool isCloud)
        {
            // Stores the chat domain, resource, HTTP base address and deployment mode. Login and
            // every request builder read these values later.
            this.server = serverDns;            
            this.resource = resource;
            // Only the part before the first '@' is kept. For example, "x@y" gives "x" and a value
            // with no '@' is kept whole. GetSendIq then adds the server domain back.
            this.serverNo = serverNo.Split('@')[0];
            _thirdServer = thirdServer;
            _isCloud = isCloud;
        }
        /// <summary>
        /// 断开连接
        /// </summary>
        public void Close()
        {
            // Closing only happens when authenticated. Otherwise the call does nothing.
            if (this.xmpp != null)
            {
                if (this.IsConnected())
                {
                    this.xmpp.Close();
                }
            }
        }

        public void Login(string userName, string password, bool isFirst)
        {
            // The work runs on a thread-pool task, so this method returns at once. The result,
            // including early failure, comes back later through UserLoginResult.
            Task.Factory.StartNew(() =>
            {
                // The first-login flag is stored on the base class before any lookup, whether or
                // not the login later succeeds.
                _isFirstLogin = isFirst;
                if (_isCloud)
                {
                    if (isFirst)
                    {
                        // Only a first cloud login fetches the company code and address over HTTP.
                        // Later cloud logins reuse the ipaddress, port, company code and limit
                        // dictionary from that run.
                        if (!GetServerCode())
                        {
                            this.OnUserLoginResult(UserLoginStatus.LoginFailedGetLoginAddress);
                            return;
                        }
                        LoginLimit limit = new LoginLimit();
                        // Limit entries are read once here and kept in _loginLimitDic for the
                        // password JSON built by Login().
                        _loginLimitDic = limit.GetLoginLimitDict();
                    }
                }
                else
                {
                    // Outside cloud mode, the third-server string itself is split into host and
                    // port on every login.
                    InitOpenfireLoginAddress(_thirdServer);
                }
                // Credentials are stored only after the address step succeeds. On cloud failure
                // the early return leaves earlier credentials in place.
                this.userName = userName;
                this.password = password;
                this.Login();
            });
        }

        #region 方法
        /// <summary>
        /// 获取服务器编码
        /// </summary>
        /// <returns></returns>
        private bool GetServerCode()
        {
            // Times the whole lookup. The finally block logs the elapsed seconds on every return
            // path, including exceptions.
            var watch = new System.Diagnostics.Stopwatch();
            watch.Start();
            try
            {
                string tempAddress = _thirdServer;
                if (string.IsNullOrEmpty(tempAddress))
                {
                    return false;
                }
                // Makes sure the base ends with '/' so the relative paths below join cleanly. For
                // example, a base ending in "api" becomes "api/".
                if (tempAddress.Last() != '/')
                {
                    tempAddress += "/";
                }
                string url = string.Format(
               @"{0}oauth/token.htm?grant_type=password&client_id=YOUR_CLIENT_ID&client_secret=YOUR_CLIENT_SECRET",
               tempAddress);
                LogHelper.WriteLog(this.GetType(), "获取token url：\r\n" + tempAddress + "oauth/token.htm");
                // First request: a password-grant token call. An empty reply counts as failure
                // before any JSON parsing.
                string jsonResult = HttpHelper.HttpGet(url);
                LogHelper.WriteLog(this.GetType(), "获取token结果：" + !string.IsNullOrEmpty(jsonResult));
                if (string.IsNullOrEmpty(jsonResult))
                {
                    return false;
                }
                JObject obj = JObject.Parse(jsonResult);
                // If access_token is missing, the indexer returns null and ToString throws. The
                // catch below turns that into a false result.
                string token = obj["access_token"].ToString();
                string codeUrl = string.Format(@"{0}third/version/getCurVersion.htm?" +
                    "access_token={1}", tempAddress, token);
                LogHelper.WriteLog(this.GetType(), "获取code url：\r\n" + tempAddress + "third/version/getCurVersion.htm");
                string codeResult = HttpHelper.HttpGet(codeUrl);
                LogHelper.WriteLog(this.GetType(), "获取code url结果：\r\n" + codeResult);
                if (string.IsNullOrEmpty(codeResult))
                {
                    return false;
                }
                // Second request: the version endpoint, authorised by the token. Its reply must
                // contain a CompanyCodeInfo section to continue.
                JsonCompanyCodeInfo codeInfo = JsonConvert
                    .DeserializeObject<JsonCompanyCodeInfo>(codeResult);
                if (codeInfo == null || codeInfo.CompanyCodeInfo == null)
                {
                    return false;
                }
                CompanyCodeInfo companyCode = codeInfo.CompanyCodeInfo;
                // The login address is parsed before the company code is checked. If the code
                // turns out empty, ipaddress and port have already been changed even though false
                // is returned.
                if (!GetLoginAddress(companyCode))
                {
                    LogHelper.WriteLog(this.GetType(), "获取openfire登录地址失败：" 
                        + companyCode.LoginAddress);
                    return false;
                }
                // An empty company code fails the lookup, because Login() would otherwise send an
                // empty "code" in the password JSON.
                if (string.IsNullOrEmpty(companyCode.CompanyCode))
                {
                    LogHelper.WriteLog(this.GetType(), "获取公司code为空："
                        + companyCode.CompanyCode);
                    return false;

                }
                // The code is stored for login and user-info requests before subscribers are told.
                // Handlers therefore see the same value this client will use.
                _companyCode = companyCode.CompanyCode;
                if (OnGetCompanyCodeCompleted != null)
                {
                    OnGetCompanyCodeCompleted(companyCode);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any network or parsing exception is logged and becomes false. Login then reports
                // LoginFailedGetLoginAddress instead of throwing from the task.
                LogHelper.WriteLog(GetType(), "获取服务器编码失败" + e);
                return false;
            }
            finally
            {
                // Stops the timer whatever the outcome, so the duration log covers successful and
                // failed lookups alike.
                watch.Stop();
                LogHelper.WriteLog(GetType(), "获取服务器编码花费时间："
                    + watch.Elapsed.TotalSeconds);
            }            
        }
        /// <summary>
        /// 获取登录地址
        /// </summary>
        /// <param name="codeInfo"></param>
        /// <returns></returns>
        private bool GetLoginAddress(CompanyCodeInfo codeInfo)
        {            
            // An empty login address fails without touching ipaddress or port.
            string address = codeInfo.LoginAddress;
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            InitOpenfireLoginAddress(address);
            // Writes the parsed host and port back into the info object, so
            // GetCompanyCodeCompleted subscribers see the address this client will actually
            // connect to.
            codeInfo.LoginIp = this.ipaddress;
            codeInfo.LoginPort = this.port;
            return true;
        }
        /// <summary>
        /// 初始化openfire登录ip地址
        /// </summary>
        private void InitOpenfireLoginAddress(string address)
        {
            // Splits a host[:port] string into the fields Login() uses.
            string ip = string.Empty;
            // Port 80 is the default when no port is given. For example, "host" gives host on port
            // 80.
            int port = 80;
            // Splits on every ':'. For "h:5222", ip is "h" and the port is 5222. With extra
            // colons, such as "a:b:c", only the first two parts are used.
            string[] address2 = address.Split(':');
            if (address2.Count() < 2)
            {
                ip = address;
            }
            else
            {
                ip = address2[0];
                // int.TryParse sets port to 0 when the text is not a number. So "h:abc" gives port
                // 0, not the default 80.
                int.TryParse(address2[1], out port);
            }
            this.ipaddress = ip;
            this.port = port;
        }

        #endregion
        #endregion
                
        #region 通用事件接收

        /// <summary>
        /// 获取登录消息
        /// </summary>
        protected override void OnUserLoginResult(
            UserLoginStatus status, object param)
        {
            // The base class records the outcome first. Subscribers then get an args object
            // holding the status and the optional parameter.
            base.OnUserLoginResult(status,param);
            if (OnUserLoginCompleted != null)
            {
                UserLoginEventArgs args = new UserLoginEventArgs();
                args.Status = status;
                args.param = param;
                OnUserLoginCompleted(this,args);
            }
        }

        #endregion

        #region socket连接

        /// <summary>
        /// After the base class reacts to the state change, subscribers get only the new state, not
        /// the sender.
        /// </summary>
        protected override void XmppOnOnXmppConnectionStateChanged(object sender, XmppConnectionState state)
        {
            base.XmppOnOnXmppConnectionStateChanged(sender, state);
            if (OnReceiveConnectChanged != null)
            {
                OnReceiveConnectChanged(state);
            }
        }
        #endregion      

        #endregion

        public void ChangeStatus(UserState status)
        {
            // The status text comes from a shared helper for the chosen state and is sent along
            // with the presence.
            string statusStr = WelriLix.Common.UserStatus.GetUserStatus(status);
            ShowType show = ShowType.NONE;
            switch (status)
            {
                case UserState.Leave:
                    {
                        show = ShowType.away;
                        xmpp.Status = statusStr;
                        break; ;
                    }
                case UserState.Busy:
                    {
                        show = ShowType.dnd;
                        xmpp.Status = statusStr;
                        break;
                    }
                case UserState.Online:
                    {
                        show = ShowType.chat;
                        xmpp.Status = statusStr;
                        break;
                    }
                // Going offline closes the connection and returns before any presence is sent.
                case UserState.OffLine:
                    {
                        Close();
                        return;
                    }
                default:
                    {
                        show = ShowType.NONE;
                        xmpp.Status = statusStr;
                        break;
                    }
            }
            // Show is set from the case above. For example, Busy sends dnd, Leave sends away and
            // Online sends chat, and the presence is then broadcast with the status text.
            xmpp.Show = show;
            xmpp.SendMyPresence();
        }
    }
}
