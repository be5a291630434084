/*
 * Acts as an XMPP client on top of MessageBase and the inherited xmpp connection: it builds
 * outgoing chat, group, broadcast and receipt messages, and custom IQ requests whose bodies are
 * JSON strings. Each request method serializes its arguments into a params string and wraps it in
 * an IQ through GetSendGroupIq or GetSendIq, which set the get/set type, the user's JID as sender
 * and serverNo@server as recipient. It then hands the IQ to SendIqMessage with an IqReqReturnType
 * tag and optional request state, and returns the IQ id. Replies arrive through the
 * IqReceiveMessage override, which switches on that tag, parses the Resp JSON into typed objects
 * and raises XmppIqReturn carrying the same id. SetAddress has to run before Login and any send,
 * because every JID and the connect target come from its fields; the other overrides run the base
 * handler and then forward to a public event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using agsXMPP;
using agsXMPP.protocol;
using agsXMPP.protocol.client;
using Newtonsoft.Json;
using agsXMPP.protocol.iq.userinfo;
using agsXMPP.protocol.iq.group;
using WelriLix.PlainObject.Enum;
using agsXMPP.protocol.Base;
using agsXMPP.protocol.iq.organization;
using WelriLix.PlainObject.XMPP.Json.Group;
using Newtonsoft.Json.Linq;
using storage = WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.MvcModel;
using WelriLix.Common;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.XMPP.Json.User;
using WelriLix.agsXMPPNet;
namespace WelriLix.agsXMPPNet
{
	public class XmppClient : MessageBase
	{
		/// <summary>
		/// Local part of the sender JID for every message and IQ; set by both Login overloads and
		/// by LoginNew.
		/// </summary>
		private string userName;
		/// <summary>
		/// Domain used for every JID built here, including the conference. and ynbroadcast.
		/// subdomains; also copied to xmpp.Server at login.
		/// </summary>
		private string server;
		private string resource;
		/// <summary>
		/// Local part of the IQ recipient. SetAddress keeps only the text before the first '@', so
		/// "svc@host" is stored as "svc".
		/// </summary>
		private string serverNo;
		/// <summary>
		/// Never sent on its own: Login wraps it in a JSON object under verificationType.
		/// </summary>
		private string password;
		private int port;
		/// <summary>
		/// May hold an IP literal or a host name; Login resolves a host name to an address before
		/// connecting.
		/// </summary>
		private string ipaddress;
		private string _thirdServer;
		/// <summary>
		/// Sent as code in the login, user info, status and relation bodies, and as school_id in
		/// the organisation request.
		/// </summary>
		private string _companyCode;
		private bool _isCloud;
		/// <summary>
		/// Group targets go to conference.&lt;server&gt; as groupchat. Single targets go to
		/// &lt;server&gt; as chat when isRoam is true and as headline otherwise. The msgSaveWay tag
		/// carries 1 or 0 for isRoam on every path. isSaveLocal travels in the send state as
		/// IsInCache, and the message itself is returned so the caller can read its id.
		/// </summary>
		public agsXMPP.protocol.client.Message SendLiveMessage(string targetId, string msgBody, bool isGroup, bool isRoam, bool isSaveLocal)
		{
			agsXMPP.Jid from = new agsXMPP.Jid(this.userName, this.server, this.resource);
			agsXMPP.Jid to = null;
			agsXMPP.protocol.client.MessageType type;
			if (isGroup)
			{
				string receiveDomain = (("conference") + (".")) + (this.server);
				to = new agsXMPP.Jid(targetId, receiveDomain, null);
				type = agsXMPP.protocol.client.MessageType.groupchat;
			}
			else
			{
				to = new agsXMPP.Jid(targetId, this.server, null);
				if (isRoam)
				{
					type = agsXMPP.protocol.client.MessageType.chat;
				}
				else
				{
					type = agsXMPP.protocol.client.MessageType.headline;
				}
			}
			agsXMPP.protocol.client.Message m = new agsXMPP.protocol.client.Message(to, from, type, msgBody);
			m.SetTag("msgSaveWay", isRoam ? "1" : "0", "com:jalneza:msgSaveWay");
			WelriLix.PlainObject.MvcModel.Message.LiveMessageSendParam param = new PlainObject.MvcModel.Message.LiveMessageSendParam();
			param.Param = m;
			param.IsInCache = isSaveLocal;
			SendMessage(m, param);
			return m;
		}
		/// <summary>
		/// Sends a Get group IQ with "{}" as params. Its reply is parsed by
		/// JsonToObject.GetUserUserGroup in IqReceiveMessage, and the returned id matches
		/// XmppIqReturnEventArgs.IqId.
		/// </summary>
		public string GetGroupInfo()
		{
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq((int)WelriLix.PlainObject.Enum.GroupAction.Get, "{}", true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetGroupInfo, null);
			System.Console.WriteLine("#29# get Group Iq#" + get.ToString());
			return get.Id;
		}
		/// <summary>
		/// Same request shape as GetGroupInfo but with the GetDiscuss action; the reply shares the
		/// GetGroupInfo parsing branch.
		/// </summary>
		public string GetDisscussGroupInfo()
		{
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(((int)WelriLix.PlainObject.Enum.GroupAction.GetDiscuss), "{}", true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetDiscussInfo, null);
			System.Console.WriteLine("##685#get 讨论组 iq##" + get.ToString());
			return get.Id;
		}
		/// <summary>
		/// Passes the raw action number 14 to GetSendGroupIq. The reply is tagged GetProjectInfo
		/// and goes through the same parser as group and discussion lists.
		/// </summary>
		public string GetProjectGroupInfo()
		{
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(14, "{}", true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetProjectInfo, null);
			return get.Id;
		}
		/// <summary>
		/// The body is a JsonExitGroup that holds only the group name, and the name is also kept as
		/// request state. The reply branch forwards the server payload without parsing it.
		/// </summary>
		public string GetGroupDiscussInfo(string groupName)
		{
			string param = JsonConvert.SerializeObject(new WelriLix.PlainObject.XMPP.Json.Group.JsonExitGroup { groupName = groupName });
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.GetGroupDiscuss;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, param, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetGroupOrDiscuss, groupName);
			return get.Id;
		}
		/// <summary>
		/// Sends a set IQ with the whole model serialized as the body and keeps the model as
		/// request state. The reply branch passes the reply state through as the result.
		/// </summary>
		public string CreateGroup(WelriLix.PlainObject.XMPP.Json.Group.JsonCreateGroup model, WelriLix.PlainObject.Enum.GroupDbType type)
		{
			string param = JsonConvert.SerializeObject(model);
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.CreateGroup;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, param, false);
			// GroupDbType.Group maps to CreateGroup, and every other value maps to
			// CreateDissGroup. Both are handled by the same reply branch.
			WelriLix.PlainObject.Enum.IqReqReturnType typeIq = type == WelriLix.PlainObject.Enum.GroupDbType.Group ? WelriLix.PlainObject.Enum.IqReqReturnType.CreateGroup : WelriLix.PlainObject.Enum.IqReqReturnType.CreateDissGroup;
			SendIqMessage(get, typeIq, model);
			return get.Id;
		}
		/// <summary>
		/// The body comes from Converter.ToJsonGroupAddUser. Success needs only that the reply
		/// state is a Group; no code value is checked.
		/// </summary>
		public string GoupAddUser(string groupName, List<string> lstUser)
		{
			string param = JsonConvert.SerializeObject(Converter.ToJsonGroupAddUser(groupName, lstUser));
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.AddUser;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, param, false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GroupAddUser, null);
			return get.Id;
		}
		/// <summary>
		/// The group name is kept as request state, so the reply can still report which group was
		/// left when the server body does not parse.
		/// </summary>
		public string ExitGroup(string groupName)
		{
			string param = JsonConvert.SerializeObject(Converter.ToJsonExitGroup(groupName));
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.Exit;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, param, false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.ExitGroup, groupName);
			return get.Id;
		}
		/// <summary>
		/// Reuses the exit-group body, which holds only groupName. The reply branch returns just
		/// the LstFile list from JsonGetGroupFileList.
		/// </summary>
		public string GetGroupShareFileList(string groupName)
		{
			string param = JsonConvert.SerializeObject(Converter.ToJsonExitGroup(groupName));
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.GetGroupFileList;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, param, false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetGroupShareFileList, groupName);
			return get.Id;
		}
		/// <summary>
		/// The body is a single fileId property. Success requires reply code "200", and no result
		/// object is set.
		/// </summary>
		public string DeleteGroupShareFile(string fileId)
		{
			JObject obj = new JObject();
			obj.Add("fileId", fileId);
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.DeleteGroupFile;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, obj.ToString(), false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.DeleteGroupShareFile, null);
			return get.Id;
		}
		/// <summary>
		/// Serializes the whole GroupFileModel as the body and keeps it as state. The reply shares
		/// the exact "200" check with DeleteGroupShareFile.
		/// </summary>
		public string AddGroupShareFileInfo(WelriLix.PlainObject.MvcModel.GroupFileModel model)
		{
			string param = JsonConvert.SerializeObject(model);
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.AddGroupFile;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, param, false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.AddGroupShareFile, model);
			return get.Id;
		}
		/// <summary>
		/// Sends subject and groupName through the generic Update action. A trimmed "200" reply
		/// code yields true as the result.
		/// </summary>
		public string UpdateGroupSubject(string groupName, string subject)
		{
			JObject obj = new JObject();
			obj.Add("subject", subject);
			obj.Add("groupName", groupName);
			return this.UpdateGroupInfo(obj.ToString(), WelriLix.PlainObject.Enum.IqReqReturnType.UpdateGroupSubject);
		}
		/// <summary>
		/// Shared path for group updates: every update uses the Update action, and the caller's
		/// reply type decides which branch of IqReceiveMessage judges the answer.
		/// </summary>
		private string UpdateGroupInfo(string json, WelriLix.PlainObject.Enum.IqReqReturnType type)
		{
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.Update;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, json, false);
			SendIqMessage(get, type, null);
			return get.Id;
		}
		/// <summary>
		/// Uses the same body builder as GoupAddUser but with the DeleteUser action. Success needs
		/// an exact "200" code, and no result object is set.
		/// </summary>
		public string GroupKickOutUser(string groupName, List<string> lstUser)
		{
			string param = JsonConvert.SerializeObject(Converter.ToJsonGroupAddUser(groupName, lstUser));
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.DeleteUser;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, param, false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GroupKickOutUser, null);
			return get.Id;
		}
		/// <summary>
		/// The body holds only groupName. The reply branch returns the Group's Code string instead
		/// of a bool, so callers must check the code themselves.
		/// </summary>
		public string GroupDismiss(string groupName)
		{
			JObject obj = new JObject();
			obj.Add("groupName", groupName);
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.Dismiss;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, obj.ToString(), false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GroupDismiss, null);
			return get.Id;
		}
		/// <summary>
		/// The body comes from Converter.ToJsonSetAdmin, and isAdmin is passed as request state.
		/// The reply branch sets true on a trimmed "200" code whatever isAdmin was.
		/// </summary>
		public string SetAdmin(bool isAdmin, string groupName, string userNo, string userName, string ownerName)
		{
			WelriLix.PlainObject.XMPP.Json.Group.JsonSetAdmin obj = Converter.ToJsonSetAdmin(groupName, isAdmin, userNo, userName, ownerName);
			int action = (int)WelriLix.PlainObject.Enum.GroupAction.SetAdmin;
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, JsonConvert.SerializeObject(obj), false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.SetAdmin, isAdmin);
			return get.Id;
		}
		/// <summary>
		/// OverGroupAdmin and OverGroupCreater differ only in the GroupAction value they pass to
		/// OverGroupModerator.
		/// </summary>
		public string OverGroupAdmin(string groupName, string userNo, string userName, string overUserNo, string overUserName)
		{
			return this.OverGroupModerator((int)WelriLix.PlainObject.Enum.GroupAction.OverAdmin, groupName, userNo, userName, overUserNo, overUserName);
		}
		public string OverGroupCreater(string groupName, string userNo, string userName, string overUserNo, string overUserName)
		{
			return this.OverGroupModerator((int)WelriLix.PlainObject.Enum.GroupAction.OverCreater, groupName, userNo, userName, overUserNo, overUserName);
		}
		/// <summary>
		/// Both hand-over actions are tagged SetAdmin, so their replies share that branch's trimmed
		/// "200" check and true result. The request state is the JSON object that was sent.
		/// </summary>
		private string OverGroupModerator(int action, string groupName, string userNo, string userName, string overUserNo, string overUserName)
		{
			WelriLix.PlainObject.XMPP.Json.Group.JsonOverModerator obj = Converter.ToJsonOverModerator(groupName, userNo, userName, overUserNo, overUserName);
			agsXMPP.protocol.client.IQ get = this.GetSendGroupIq(action, JsonConvert.SerializeObject(obj), false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.SetAdmin, obj);
			return get.Id;
		}
		/// <summary>
		/// The base handles the reply first; if nobody subscribes to XmppIqReturn, nothing more
		/// happens. For a successful receive the status starts as Fail, and each branch switches it
		/// to Success only when its payload passes the checks. A type with no branch, or a bad
		/// payload, is therefore reported as Fail, while a non-success receive keeps its own
		/// status.
		/// </summary>
		public override void IqReceiveMessage(IqReqEventArgs e)
		{
			base.IqReceiveMessage(e);
			if (this.XmppIqReturn == null)
				return;
			var arg = new XmppIqReturnEventArgs();
			arg.IqId = e.IqId;
			arg.IqType = e.Type;
			arg.SrcUserState = e.SrcUserState;
			if (e.ReceiveStatus == WelriLix.PlainObject.Enum.IqReceiveStatus.Success)
			{
				// This default means every early break below reports failure while keeping the id
				// and source state.
				arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Fail;
				switch (e.Type)
				{
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetInitData:
						LogHelper.SaveLogInfo(GetType(), "#54 IQ ok,获取初始化信息成功#", LogHelper.LogLevel.Info);
						agsXMPP.protocol.iq.UserInitialData.UserInitialData ret = e.UserState as agsXMPP.protocol.iq.UserInitialData.UserInitialData;
						// Resp is trimmed before it is deserialized into UserInitDataModel. An
						// empty Resp leaves the status at Fail.
						if (ret != null && !string.IsNullOrEmpty(ret.Resp))
						{
							LogHelper.SaveLogInfo(GetType(), "初始化信息接收：#114#" + ret.Resp, LogHelper.LogLevel.Info);
							UserInitDataModel ud = JsonConvert.DeserializeObject<UserInitDataModel>(ret.Resp.Trim());
							arg.UserState = ud;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetOrganData:
						agsXMPP.protocol.iq.organization.Organization o = e.UserState as agsXMPP.protocol.iq.organization.Organization;
						// Success needs both a non-empty Resp and a non-null result from
						// JsonToObject.GetOrganizaionData.
						if (o != null && !string.IsNullOrEmpty(o.Resp))
						{
							LogHelper.SaveLogInfo(GetType(), "#84# 从服务器获取组织机构信息成功#", LogHelper.LogLevel.Info);
							JsonOrganizaion jd = JsonToObject.GetOrganizaionData(o.Resp);
							if (jd != null)
							{
								arg.UserState = jd;
								arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
							}
						}
						break;
					// The three list requests share one parser. The result is whatever
					// JsonToObject.GetUserUserGroup returns, and null counts as failure.
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetGroupInfo:
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetDiscussInfo:
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetProjectInfo:
						{
							LogHelper.SaveLogInfo(GetType(), "#106 IQ ok,获取Group成功#" + e.Type + ",iqid=" + e.IqId, LogHelper.LogLevel.Info);
							var ret2 = e.UserState as agsXMPP.protocol.iq.group.Group;
							if (ret2 != null && !string.IsNullOrEmpty(ret2.Resp))
							{
								var grp = JsonToObject.GetUserUserGroup(ret2.Resp);
								if (grp != null)
								{
									arg.UserState = grp;
									arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
								}
							}
							break;
						}
					// Nothing is parsed here: the raw reply state is passed on and always counts
					// as success.
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetGroupOrDiscuss:
						{
							Console.WriteLine("#128##GetGroupOrDiscuss iq #" + e.IqId);
							arg.UserState = e.UserState;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
							break;
						}
					// Both kinds of creation reply succeed unconditionally and pass the reply
					// state through.
					case WelriLix.PlainObject.Enum.IqReqReturnType.CreateGroup:
					case WelriLix.PlainObject.Enum.IqReqReturnType.CreateDissGroup:
						arg.UserState = e.UserState;
						arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;

						break;
					case WelriLix.PlainObject.Enum.IqReqReturnType.GroupAddUser:
						if (e.UserState is agsXMPP.protocol.iq.group.Group)
						{
							arg.UserState = e.UserState;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					// Code is compared exactly, without trimming, so " 200" fails here, while the
					// subject, admin and user-update branches trim first. A null Code also fails.
					case WelriLix.PlainObject.Enum.IqReqReturnType.GroupKickOutUser:
						{
							agsXMPP.protocol.iq.group.Group grp = e.UserState as agsXMPP.protocol.iq.group.Group;
							if (grp == null) break;
							string code = grp.Code;
							if (code == null || code != "200") break;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					// Any Group reply succeeds, and its Code becomes the result, including non-200
					// values and null.
					case WelriLix.PlainObject.Enum.IqReqReturnType.GroupDismiss:
						{
							agsXMPP.protocol.iq.group.Group grp = e.UserState as agsXMPP.protocol.iq.group.Group;
							if (grp == null) break;
							arg.UserState = grp.Code;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					case WelriLix.PlainObject.Enum.IqReqReturnType.ExitGroup:
						{
							agsXMPP.protocol.iq.group.Group grp = e.UserState as agsXMPP.protocol.iq.group.Group;
							if (grp == null) break;
							// Resp is deserialized as JsonExitGroup. When that yields null, the
							// request's source state, the group name sent, is used instead.
							JsonExitGroup exit = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonExitGroup>(grp.Resp);
							if (exit != null)
							{
								arg.UserState = exit.groupName;
							}
							else
							{
								arg.UserState = e.SrcUserState;
							}
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetGroupShareFileList:
						{
							agsXMPP.protocol.iq.group.Group grp = e.UserState as agsXMPP.protocol.iq.group.Group;
							if (grp == null) break;
							// A null parse result fails; otherwise only the LstFile list is
							// returned.
							JsonGetGroupFileList obj = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGetGroupFileList>(grp.Resp);
							if (obj == null) break;
							arg.UserState = obj.LstFile;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					case WelriLix.PlainObject.Enum.IqReqReturnType.DeleteGroupShareFile:
					case WelriLix.PlainObject.Enum.IqReqReturnType.AddGroupShareFile:
						{
							agsXMPP.protocol.iq.group.Group grp = e.UserState as agsXMPP.protocol.iq.group.Group;
							if (grp == null) break;
							// Exact string comparison: only "200" counts as success, and no result
							// object is set.
							if (grp.Code == "200")
							{
								arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
							}
						}
						break;
					case WelriLix.PlainObject.Enum.IqReqReturnType.UpdateGroupSubject:
						{
							agsXMPP.protocol.iq.group.Group grp = e.UserState as agsXMPP.protocol.iq.group.Group;
							// Code is trimmed before the "200" check, so a Group whose Code is
							// null would throw here rather than fail.
							if (grp == null || grp.Code.Trim() != "200") break;
							arg.UserState = true;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetUserStatus:
						{
							AgsXmpp.protocol.iq.userinfo.UserStatus ret1 = e.UserState as AgsXmpp.protocol.iq.userinfo.UserStatus;
							// Resp is parsed into JsonUserStatus, which becomes the result; an
							// empty Resp or a null parse reports Fail.
							if (ret1 != null && !System.String.IsNullOrEmpty(ret1.Resp))
							{
								var ust = JsonConvert.DeserializeObject<WelriLix.PlainObject.XMPP.Json.User.UserStatus.JsonUserStatus>(ret1.Resp);
								if (ust != null)
								{
									arg.UserState = ust;
									arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
								}
							}
						}
						break;
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetUserInfo:
						{
							Userinfo info = e.UserState as Userinfo;
							// Resp must be a JSON array of users, and the deserialized list
							// becomes the result.
							if (info != null && !string.IsNullOrEmpty(info.Resp))
							{
								List<WelriLix.Common.Receive.User> lstUser = JsonConvert.DeserializeObject<List<WelriLix.Common.Receive.User>>(info.Resp);
								if (lstUser == null) break;
								arg.UserState = lstUser;
								arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
							}
							break;
						}
					case WelriLix.PlainObject.Enum.IqReqReturnType.UpdateUserPassword:
					// Both updates succeed on a trimmed "200" code and return the request's source
					// state rather than any body from the reply.
					case WelriLix.PlainObject.Enum.IqReqReturnType.UpdateUserSignature:
						{
							UpdateUserinfo info = e.UserState as UpdateUserinfo;
							if (info == null || info.Code.Trim() != "200") break;
							arg.UserState = e.SrcUserState;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetOffLineMessage:
						{
							agsXMPP.protocol.iq.offlineMessage.OfflineMessageData ret1 = e.UserState as agsXMPP.protocol.iq.offlineMessage.OfflineMessageData;
							// Parsing is delegated to JsonToObject.GetOfflineMessage, and a null
							// result reports Fail.
							if (ret1 != null && !string.IsNullOrEmpty(ret1.Resp))
							{
								WelriLix.Common.Receive.JsonOfflineMessage obj = JsonToObject.GetOfflineMessage(ret1.Resp);
								if (obj != null)
								{
									arg.UserState = obj;
									arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
								}
							}
						}
						break;
					// On a trimmed "200" code, Resp is parsed as a list of Rel2. A null list
					// fails.
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetUserRelation:
						{
							WelriLix.agsXMPPNet.iq.UserOrgRelation rel = e.UserState as WelriLix.agsXMPPNet.iq.UserOrgRelation;
							if (rel.Code.Trim() != "200") break;
							var list = JsonConvert.DeserializeObject<List<Rel2>>(rel.Resp);
							if (list == null) break;
							arg.UserState = list;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					// Serves SetAdmin and both hand-over requests, which all share this reply
					// type.
					case WelriLix.PlainObject.Enum.IqReqReturnType.SetAdmin:
						{
							agsXMPP.protocol.iq.group.Group grp = e.UserState as agsXMPP.protocol.iq.group.Group;
							if (grp == null || grp.Code.Trim() != "200") break;
							arg.UserState = true;
							arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						}
						break;
					// History replies need a non-null Resp and an exact "200" code. Resp must be a
					// JSON array, because JArray.Parse throws on anything else.
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetChatHistory:
						var history = e.UserState as WelriLix.agsXMPPNet.iq.chatHistory.ChatHistory;
						if (history == null || history.Resp == null || history.Code != "200") break;
						var list1 = Newtonsoft.Json.Linq.JArray.Parse(history.Resp).ToObject<List<WelriLix.PlainObject.XMPP.Json.ChatHistory.JsonChatHistoryInfo>>();
						arg.UserState = list1;
						arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						break;
					// Same checks as GetChatHistory, but the array is read as
					// JsonChatHistoryListInfo items.
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetChatHistoryList:
						var history2 = e.UserState as WelriLix.agsXMPPNet.iq.chatHistory.ChatHistory;
						if (history2 == null || history2.Resp == null || history2.Code != "200") break;
						var list2 = Newtonsoft.Json.Linq.JArray.Parse(history2.Resp).ToObject<List<WelriLix.PlainObject.XMPP.Json.ChatHistory.JsonChatHistoryListInfo>>();
						arg.UserState = list2;
						arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						break;
					// Replies to GetNoticeMessageForIds reuse the JsonChatHistoryInfo item shape.
					case WelriLix.PlainObject.Enum.IqReqReturnType.GetMessageForId:
						var history3= e.UserState as WelriLix.agsXMPPNet.iq.chatHistory.ChatHistory;
						if (history3 == null || history3.Resp == null || history3.Code != "200") break;
						var list3 = Newtonsoft.Json.Linq.JArray.Parse(history3.Resp).ToObject<List<WelriLix.PlainObject.XMPP.Json.ChatHistory.JsonChatHistoryInfo>>();
						arg.UserState = list3;
						arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						break;
					// A revoke returns no body; success rests on the code check alone.
					case WelriLix.PlainObject.Enum.IqReqReturnType.RevokeMessage:
						var history4 = e.UserState as WelriLix.agsXMPPNet.iq.chatHistory.ChatHistory;
						if (history4 == null || history4.Resp == null || history4.Code != "200") break;
						arg.Status = WelriLix.PlainObject.Enum.IqReceiveStatus.Success;
						break;
				}
			}
			else
			{
				// Non-success statuses pass through unchanged, and UserState is left unset.
				arg.Status = e.ReceiveStatus;
			}
			// Raised once for each reply that reaches this point, including types that have no
			// branch.
			this.XmppIqReturn(this, arg);
		}
		/// <summary>
		/// Params hold a serialized InitialDataParams&lt;int&gt; built with 1. The reply is parsed
		/// in the GetInitData branch of IqReceiveMessage.
		/// </summary>
		public string GetUserInitialData()
		{
			agsXMPP.protocol.iq.UserInitialData.UserInitialDataIq iq = new agsXMPP.protocol.iq.UserInitialData.UserInitialDataIq();
			InitialDataParams<int> val = new InitialDataParams<int>(1);
			iq.Req.Params = JsonConvert.SerializeObject(val);
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetInitData, null);
			Console.WriteLine(System.DateTime.Now.ToString() + "##568#Initial IQ#" + get.ToString());
			return get.Id;
		}
		/// <summary>
		/// Sends serverTime as given under servertime, and the company code under school_id, as a
		/// get IQ.
		/// </summary>
		public string GetOrganInfo(string serverTime)
		{
			JObject obj = new JObject();
			obj.Add("servertime", serverTime);
			obj.Add("school_id", this._companyCode);
			OrganizationIq iq = new OrganizationIq();
			iq.Req.Params = obj.ToString();
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetOrganData, null);
			Console.WriteLine("##685#send org iq##" + get.ToString());
			return get.Id;
		}
		/// <summary>
		/// count is sent as a string under messageNum, so 50 becomes "50" in the body.
		/// </summary>
		public string GetOffLineMessage(int count)
		{
			JObject obj = new JObject();
			obj.Add("messageNum", count.ToString());
			agsXMPP.protocol.iq.offlineMessage.OfflineMessageIq iq = new agsXMPP.protocol.iq.offlineMessage.OfflineMessageIq();
			iq.Req.Params = obj.ToString();
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetOffLineMessage, null);
			return get.Id;
		}
		/// <summary>
		/// chat and groupchat map to their ChatHistoryType values, and every other MessageType maps
		/// to HeadLine. The body then carries the chat type as a number, the chat id, the count and
		/// sendTime, with a null sendTime sent as an empty string, under action "2".
		/// </summary>
		public string GetChatHistory(agsXMPP.protocol.client.MessageType type, string id, int count, string sendTime)
		{
			WelriLix.PlainObject.Enum.ChatHistoryType ctype;
			switch (type)
			{
				case agsXMPP.protocol.client.MessageType.chat:
					ctype = WelriLix.PlainObject.Enum.ChatHistoryType.Chat;
					break;
				case agsXMPP.protocol.client.MessageType.groupchat:
					ctype = WelriLix.PlainObject.Enum.ChatHistoryType.GroupChat;
					break;
				default:
					ctype = WelriLix.PlainObject.Enum.ChatHistoryType.HeadLine;
					break;
			}
			JObject obj = new JObject();
			obj.Add("chatType", (int)ctype);
			obj.Add("chatId", id);
			obj.Add("msgCount", count);
			obj.Add("sendTime", sendTime ?? string.Empty);
			WelriLix.agsXMPPNet.iq.chatHistory.ChatHistoryIq iq = new WelriLix.agsXMPPNet.iq.chatHistory.ChatHistoryIq();
			iq.Req.Action = "2";
			iq.Req.Params = obj.ToString();
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetChatHistory, null);
			return get.Id;
		}
		/// <summary>
		/// Action "1" with empty params, sent as a get IQ; the reply is read as a
		/// JsonChatHistoryListInfo array.
		/// </summary>
		public string GetChatHistoryList()
		{
			WelriLix.agsXMPPNet.iq.chatHistory.ChatHistoryIq iq = new WelriLix.agsXMPPNet.iq.chatHistory.ChatHistoryIq();
			iq.Req.Action = "1";
			iq.Req.Params = string.Empty;
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetChatHistoryList, null);
			return get.Id;
		}
		/// <summary>
		/// Action "3". ids is sent as one string under unreadMsgIds, so the caller decides how the
		/// list is formatted.
		/// </summary>
		public string GetNoticeMessageForIds(string ids)
		{
			JObject obj = new JObject();
			obj.Add("unreadMsgIds", ids);
			WelriLix.agsXMPPNet.iq.chatHistory.ChatHistoryIq iq = new WelriLix.agsXMPPNet.iq.chatHistory.ChatHistoryIq();
			iq.Req.Action = "3";
			iq.Req.Params = obj.ToString();
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetMessageForId, null);
			return get.Id;
		}
		/// <summary>
		/// Action "5" is sent as a set IQ. chatType here is msgType.GetHashCode(), which for an
		/// int-based enum equals its underlying value. It therefore follows agsXMPP's MessageType
		/// numbering, not the ChatHistoryType numbering that GetChatHistory uses.
		/// </summary>
		public string RevokeMessage(string targetId, string msgId, agsXMPP.protocol.client.MessageType msgType, string time)
		{
			JObject obj = new JObject();
			obj.Add("chatId", targetId);
			obj.Add("msgId", msgId);
			obj.Add("chatType", msgType.GetHashCode().ToString());
			obj.Add("sendTime", time);
			WelriLix.agsXMPPNet.iq.chatHistory.ChatHistoryIq iq = new WelriLix.agsXMPPNet.iq.chatHistory.ChatHistoryIq();
			iq.Req.Action = "5";
			iq.Req.Params = obj.ToString();
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, false);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.RevokeMessage, null);
			return get.Id;
		}
		/// <summary>
		/// Every custom IQ goes from the user's full JID to serverNo@server with no resource, and
		/// isGet chooses get or set. The same IQ instance is changed in place and returned.
		/// </summary>
		private agsXMPP.protocol.client.IQ GetSendIq(agsXMPP.protocol.client.IQ iq, bool isGet)
		{
			iq.Type = isGet ? agsXMPP.protocol.client.IqType.get : agsXMPP.protocol.client.IqType.set;
			iq.From = new agsXMPP.Jid(userName, server, resource);
			iq.To = new agsXMPP.Jid(serverNo, server, null);
			return iq;
		}
		/// <summary>
		/// Wraps the action number, as a string, and the JSON params in a GroupIq, then addresses
		/// it like any other IQ.
		/// </summary>
		private agsXMPP.protocol.client.IQ GetSendGroupIq(int action, string param, bool isGet)
		{
			agsXMPP.protocol.iq.group.GroupIq iq = new agsXMPP.protocol.iq.group.GroupIq();
			iq.Req.Action = action.ToString();
			iq.Req.Params = param;
			return this.GetSendIq(iq, isGet);
		}
		public delegate void NoticeReceivedHandel(IqNoticeReceiveEventArgs e);
		public event NoticeReceivedHandel NoticeReceived;
		/// <summary>
		/// The base handles the notice first, then the notice is forwarded to NoticeReceived
		/// subscribers.
		/// </summary>
		public override void NoticeReceive(IqNoticeReceiveEventArgs arg)
		{
			base.NoticeReceive(arg);
			if (this.NoticeReceived != null)
			{
				NoticeReceived(arg);
			}
		}
		public delegate void PresenceReceivedHandel(agsXMPP.protocol.client.Presence pre);
		public event PresenceReceivedHandel PresenceReceived;
		protected override void PresenceReceive(agsXMPP.protocol.client.Presence pre)
		{
			// A null presence is dropped before the base or any subscriber sees it.
			if (pre == null) return;
			base.PresenceReceive(pre);
			if (this.PresenceReceived != null)
			{
				PresenceReceived(pre);
			}
		}
		public delegate void MessageReceiptedHandel(MessageReceiptEventArgs e);
		public event MessageReceiptedHandel MessageReceipted;
		/// <summary>
		/// The base processes the receipt before MessageReceipted subscribers are told.
		/// </summary>
		public override void MessageReceipt(MessageReceiptEventArgs arg)
		{
			base.MessageReceipt(arg);
			if (this.MessageReceipted != null)
			{
				MessageReceipted(arg);
			}
		}
		/// <summary>
		/// Receipts always go to admin@server as headline, whoever sent the original. The type
		/// attribute is Chat for chat, GroupChat for groupchat and Unknown for anything else. The
		/// receipt id is passed as the send state.
		/// </summary>
		public void SendReceiptsMessage(string id, agsXMPP.protocol.client.MessageType msgType)
		{
			Jid self = new Jid(userName, server, resource);
			Message m = new Message(new Jid("admin", server, null), self);
			m.Type = agsXMPP.protocol.client.MessageType.headline;
			agsXMPP.protocol.extensions.msgreceipts.Received rec = new agsXMPP.protocol.extensions.msgreceipts.Received();
			rec.SetAttribute("id", id);
			WelriLix.PlainObject.Enum.ReceiveReceiptType t = WelriLix.PlainObject.Enum.ReceiveReceiptType.Unknown;
			switch (msgType)
			{
				case agsXMPP.protocol.client.MessageType.chat:
					t = WelriLix.PlainObject.Enum.ReceiveReceiptType.Chat;
					break;
				case agsXMPP.protocol.client.MessageType.groupchat:
					t = WelriLix.PlainObject.Enum.ReceiveReceiptType.GroupChat;
					break;
			}
			rec.SetAttribute("type", (int)t);
			m.AddChild(rec);
			SendMessage(m, id);
		}
		/// <summary>
		/// Builds the outgoing message together with a matching storage model, a group model for
		/// groupchat and a chat model for any other type. The model takes the message id. The
		/// message is sent only when func is null or returns true, and the model is returned either
		/// way, so when func returns false the caller gets a model that was never sent.
		/// </summary>
		public IChatMessageModel SendMessage(string msg, string target, agsXMPP.protocol.client.MessageType msgType, bool isFileReceipt, Func<IChatMessageModel, bool> func)
		{
			Jid self = new Jid(userName, server, resource);
			Message m;
			IChatMessageModel dbM = null;
			if (msgType == agsXMPP.protocol.client.MessageType.groupchat)
			{
				string receiveDomain = (("conference") + (".")) + (this.server);
				m = new Message(new Jid(target, receiveDomain, null), self, agsXMPP.protocol.client.MessageType.groupchat, msg);
				dbM = new storage.groupMessageModel();
                dbM.FromUserNo = userName;
                dbM.ToUserNo = target;
                dbM.MessageType = PlainObject.ChatMesType.SendMeg;
                dbM.Message = msg;
			}
			else
			{
				m = new Message(new Jid(target, this.server, null), self, msgType, msg);
				dbM = new storage.chatMessageModel();
                dbM.FromUserNo = userName;
                dbM.ToUserNo = target;
                dbM.MessageType = PlainObject.ChatMesType.SendMeg;
                dbM.Message = msg;
			}
			dbM.MsgId=m.Id;
            // An empty filereceived marker tag is added only when isFileReceipt is true.
            if (isFileReceipt)
            {
                m.SetTag("filereceived", "", "com:jalneza:receipt");
            }
			// func sees the finished model before sending, so it can veto the send, for example
			// after a failed local save.
			if ((func == null) || func(dbM))
			{
				SendMessage(m, dbM);
			}
			return dbM;
		}
		/// <summary>
		/// Sends one chat message to specify@ynbroadcast.&lt;server&gt;. Its recipient element
		/// holds the user and organisation lists as JSON, and the stored notice model records that
		/// same JSON as ToUserNo. Returns the message id.
		/// </summary>
		public string SendBrocastMessage(WelriLix.PlainObject.MvcModel.BroadMessageMvcModel model, bool isRoam)
		{
			string param = ObjectToJson.ToJson(new WelriLix.Common.Request.JsonBroadCast { userList = model.LstUser, orgList = model.LstOrgan });
			Jid self = new Jid(userName, server, resource);
			string recevieDomain = string.Format("{0}.{1}", "ynbroadcast", this.server);
			Jid to = new Jid("specify", recevieDomain, null);
			Message m = new Message();
			m.From = self;
			m.To = to;
			m.Type = agsXMPP.protocol.client.MessageType.chat;
			m.Subject = model.Subject;
			m.Recipient = param.Trim();
			m.Body = model.Body;
			m.SelectSingleElement("recipient").SetAttribute("xmlns", "com:jalneza:broadcast");
			WelriLix.PlainObject.Sqlite.noticeMessageModel dbM = new noticeMessageModel();
			dbM.FromUserNo = userName;
			dbM.Subject = model.Subject;
			dbM.Message = model.Body;
			dbM.MessageType = PlainObject.ChatMesType.SendMeg;
			dbM.ToUserNo = m.Recipient;
			// msgSaveWay uses the same 1/0 encoding of isRoam as SendLiveMessage.
			m.SetTag("msgSaveWay", isRoam ? "1" : "0", "com:jalneza:msgSaveWay");
			this.SendMessage(m, dbM);
			return m.Id;
		}
		public delegate void MessageReceivedHandel(agsXMPP.protocol.client.Message msg);
		public event MessageReceivedHandel MessageReceived;
		public override void MessageReceive(agsXMPP.protocol.client.Message msg)
		{
			// The base sees each incoming message before MessageReceived subscribers.
			base.MessageReceive(msg);
			if (this.MessageReceived != null)
			{
				MessageReceived(msg);
			}
		}
		/// <summary>
		/// isuserno is sent as isUserNo, next to the ids and the company code. A null lstUserNo
		/// throws in AddRange, so callers must pass an array, even an empty one.
		/// </summary>
		public string GetUserInfo(string[] lstUserNo, bool isuserno)
		{
			WelriLix.PlainObject.XMPP.Json.User.JsonGetUserInfo obj = new WelriLix.PlainObject.XMPP.Json.User.JsonGetUserInfo();
			obj.userNoList.AddRange(lstUserNo);
			obj.isUserNo = isuserno;
			obj.code = _companyCode;
			string param = JsonConvert.SerializeObject(obj);
			UserinfoIq iq = new UserinfoIq();
			iq.Req.Params = param;
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetUserInfo, null);
			return get.Id;
		}
		/// <summary>
		/// With no ids, the body holds only the company code, built by string concatenation.
		/// Otherwise it is a JsonGetUserInfo with the ids and the code; isUserNo is not set here.
		/// </summary>
		public string GetUserStatus(params string[] lstUserNo)
		{
			string param = string.Empty;
			if (lstUserNo == null || lstUserNo.Length == 0)
			{
				param = "{\"code\":\"" + _companyCode + "\"}";
			}
			else
			{
				WelriLix.PlainObject.XMPP.Json.User.JsonGetUserInfo obj = new WelriLix.PlainObject.XMPP.Json.User.JsonGetUserInfo();
				obj.userNoList.AddRange(lstUserNo);
				obj.code = _companyCode;
				param = JsonConvert.SerializeObject(obj);
			}
			AgsXmpp.protocol.iq.userinfo.UserStatusIq iq = new AgsXmpp.protocol.iq.userinfo.UserStatusIq();
			iq.Req.Params = param;
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetUserStatus, null);
			return get.Id;
		}
		/// <summary>
		/// The password is sent in a set IQ and also kept as request state, which the reply branch
		/// returns on success.
		/// </summary>
		public string UpdateUserPassword(string password)
		{
			JObject obj = new JObject();
			obj.Add("password", password);
			return this.UpdateUserInfo(obj.ToString(), WelriLix.PlainObject.Enum.IqReqReturnType.UpdateUserPassword, password);
		}
		/// <summary>
		/// The signature follows the same path as the password, and its reply is judged by the same
		/// branch.
		/// </summary>
		public string UpdateUserSigature(string sigature)
		{
			JObject obj = new JObject();
			obj.Add("signature", sigature);
			return this.UpdateUserInfo(obj.ToString(), WelriLix.PlainObject.Enum.IqReqReturnType.UpdateUserSignature, sigature);
		}
		/// <summary>
		/// A null or empty list sends "{}" with no company code; otherwise the ids and the code are
		/// sent.
		/// </summary>
		public string GetUserRelation(string[] lstUserNo)
		{
			string param = string.Empty;
			if (lstUserNo == null || lstUserNo.Length == 0)
			{
				param = "{}";
			}
			else
			{
				WelriLix.PlainObject.XMPP.Json.User.JsonGetUserInfo obj = new WelriLix.PlainObject.XMPP.Json.User.JsonGetUserInfo();
				obj.userNoList.AddRange(lstUserNo);
				obj.code = _companyCode;
				param = JsonConvert.SerializeObject(obj);
			}
			WelriLix.agsXMPPNet.iq.UserOrgRelationIq iq = new WelriLix.agsXMPPNet.iq.UserOrgRelationIq();
			iq.Req.Params = param;
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, true);
			SendIqMessage(get, WelriLix.PlainObject.Enum.IqReqReturnType.GetUserRelation, null);
			return get.Id;
		}
		/// <summary>
		/// Shared set-IQ path for profile updates; userState is what the reply branch later returns
		/// on success.
		/// </summary>
		private string UpdateUserInfo(string json, WelriLix.PlainObject.Enum.IqReqReturnType type, object userState)
		{
			UpdateUserinfoIq iq = new UpdateUserinfoIq();
			iq.Req.Params = json;
			agsXMPP.protocol.client.IQ get = this.GetSendIq(iq, false);
			SendIqMessage(get, type, userState);
			return get.Id;
		}
		public delegate void XmppIqReturnHandel(object sender, XmppIqReturnEventArgs e);
		/// <summary>
		/// Raised by IqReceiveMessage for each reply. Its IqId matches the id returned by the
		/// request method that sent the IQ.
		/// </summary>
		public event XmppIqReturnHandel XmppIqReturn;
		public delegate void UserLoginHandel(object sender, WelriLix.agsXMPPNet.EventArg.UserLoginEventArgs e);
		public event UserLoginHandel UserLoginResult;
		public delegate void ReceiveConnectChangedHandel(agsXMPP.XmppConnectionState state);
		public event ReceiveConnectChangedHandel ReceiveConnectChanged;
		/// <summary>
		/// Has to be called before Login and any send, since every JID and the connect target come
		/// from these fields. serverNo keeps only the text before the first '@', and a value with
		/// no '@' is kept whole. The user name and password are not set here.
		/// </summary>
		public void SetAddress(string serverDns, string serverNo, string resource, string ipaddress, int port, string companyCode)
		{
			this.server = serverDns;
			this.resource = resource;
			this.serverNo = serverNo.Split('@')[0];
			this.ipaddress = ipaddress;
			this.port = port;
			this._companyCode = companyCode;
		}
		/// <summary>
		/// Counts as connected only when authenticated, so a stream that is open but not yet
		/// authenticated returns false.
		/// </summary>
		public bool IsConnected()
		{
			if (this.xmpp == null)
				return false;
			if (this.xmpp.Authenticated)
				return true;
			return false;
		}
		/// <summary>
		/// Goes through Close, so a connection that has not yet authenticated is left open.
		/// </summary>
		public void LoginOut()
		{
			Close();
		}
		public void LoginNew(string userName, string password)
		{
			this.userName = userName;
			this.password = password;
			Login();
		}
		/// <summary>
		/// The password given to the server is a JSON object with cversion 100, the company code
		/// and the stored password under verificationType. The connect address is ipaddress when it
		/// parses as an IP, otherwise the first DNS result. If resolution throws, the raw ipaddress
		/// is passed on. Port, user name, resource and server are all set before Open.
		/// </summary>
		public void Login()
		{
			this.xmpp.Port = this.port;
			xmpp.Username = userName;
			JObject obj = new JObject();
			obj.Add("cversion", 100);
			obj.Add("code", this._companyCode);
			obj.Add("verificationType", password);
			xmpp.Password = obj.ToString();
			string ip = string.Empty;
			try
			{
				IPAddress ipa = null;
				if (!IPAddress.TryParse(this.ipaddress, out ipa))
				{
					// AddressList[0] is the first resolved address, which may be IPv4 or IPv6.
					ipa = Dns.GetHostEntry(this.ipaddress).AddressList[0];
				}
				ip = ipa.ToString();
			}
			catch
			{
				ip = this.ipaddress;
			}
			this.xmpp.ConnectServer = ip;
			xmpp.Resource = resource;
			this.xmpp.Server = server;
			xmpp.Open();
		}
		/// <summary>
		/// Closes only an authenticated connection; in any other state this does nothing.
		/// </summary>
		public void Close()
		{
			if (this.xmpp != null)
			{
				if (this.IsConnected())
				{
					this.xmpp.Close();
				}
			}
		}
		/// <summary>
		/// Stores isFirst in _isFirstLogin before logging in, which is the only difference from
		/// LoginNew.
		/// </summary>
		public void Login(string userName, string password, bool isFirst)
		{
			_isFirstLogin = isFirst;
			this.userName = userName;
			this.password = password;
			Login();
		}
		/// <summary>
		/// The base runs first, then subscribers receive the status and its accompanying param.
		/// </summary>
		protected override void OnUserLoginResult(WelriLix.PlainObject.Enum.UserLoginStatus status, object param)
		{
			base.OnUserLoginResult(status, param);
			if (this.UserLoginResult != null)
			{
				var arg = new UserLoginEventArgs { Status = status, param = param };
				UserLoginResult(this, arg);
			}
		}
		/// <summary>
		/// The base reacts to the state change before ReceiveConnectChanged subscribers are told.
		/// </summary>
		protected override void XmppOnOnXmppConnectionStateChanged(object sender, XmppConnectionState state)
		{
			base.XmppOnOnXmppConnectionStateChanged(sender, state);
			if (this.ReceiveConnectChanged != null)
			{
				ReceiveConnectChanged(state);
			}
		}
		/// <summary>
		/// Offline closes the connection and sends no presence. Busy, Leaveing and Online send their
		/// show value; any other state sends ShowType.NONE. Each sends its own status text.
		/// </summary>
		public void ChangeStatus(WelriLix.PlainObject.Enum.UserState status)
		{
			// statusMsg is looked up for every state, though the Offline branch returns without
			// using it.
			string statusMsg = WelriLix.Common.UserStatus.GetUserStatus(status);
			ShowType type = ShowType.NONE;
			switch (status)
			{
				case WelriLix.PlainObject.Enum.UserState.Busy:
					type = ShowType.dnd;
					this.xmpp.Status = statusMsg;
					break;
				case WelriLix.PlainObject.Enum.UserState.Leaveing:
					type = ShowType.away;
					this.xmpp.Status = statusMsg;
					break;
				case WelriLix.PlainObject.Enum.UserState.Online:
					type = ShowType.chat;
					this.xmpp.Status = statusMsg;
					break;
				case WelriLix.PlainObject.Enum.UserState.Offline:
					Close();
					return;
				case WelriLix.PlainObject.Enum.UserState.None:
				default:
					type = ShowType.NONE;
					this.xmpp.Status = statusMsg;
					break;
			}
			// Show and the Status set above go out together in SendMyPresence.
			this.xmpp.Show = type;
			this.xmpp.SendMyPresence();
		}
	}
}
