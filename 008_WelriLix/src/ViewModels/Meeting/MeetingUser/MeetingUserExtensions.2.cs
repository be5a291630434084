/*
 * Static extension helpers for meeting participants. They build participant item models and encode
 * meeting commands (speak requests, speak control, adding users, start and end) as live-meeting
 * chat messages. They also read and write the speaker list kept in a meeting subject JSON and
 * build a campus, grade, class and student selection tree. Every message builder hands a VideoVo
 * and display text to GetMeetingMessage for encoding. GetSubject writes both SpeakIds and Speaks,
 * and GetSpeakIds reads Speaks first and falls back to SpeakIds. GetAllUserTree pulls grades,
 * admin classes, organizations and paged students from CommonV8Service before grouping them into
 * nodes.
 */
using CommonJson;
using GalaSoft.MvvmLight.Ioc;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Receive;
using WelriLix.mvc.Common;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.DrarerenModel;
using WelriLix.proxys;
using WelriLix.Services;
using WelriLix.ViewModels.UserSelectNew;
using WelriLix.ViewModels.UserSelectNew.NodeItem;
using WelriLix.ViewModels.Meeting.ReadMeeting;

namespace WelriLix.ViewModels.Meeting.MeetingUser
{
    static class MeetingUserExtensions
    {
        #region UI相关的方法

        /// <summary>
        /// 创建会议人员item 的数据模型
        /// </summary>
        /// <param name="userModel"></param>
        /// <param name="userId"></param>
        /// <param name="userName"></param>
        /// <param name="gender"></param>
        /// <param name="headUrl"></param>
        /// <returns></returns>
        public static MeetingUserItemModel CreateMeetingUserItemModel(this MeetingUserControlModel userModel, string userId, string userName, string gender = null, string headUrl = null, bool isPresenter = false)
        {
            // The new participant starts offline and not speaking; the presenter flag is the only
            // state taken from the caller.
            var model = new MeetingUserItemModel(userId, userName, gender, headUrl, userModel);
            // The bool result of SetUseEnterStatus is ignored here; the call only forces IsOnline
            // to false.
            model.SetUseEnterStatus(false);
            model.IsSpeaking = false;
            model.IsPresenter = isPresenter;
            // Runs after IsPresenter is assigned, so the control model gets the final presenter
            // flag for this participant.
            userModel.SetUserSpeak(model, model.IsPresenter); // 会议中没有主持人，改为发言人
            return model;
        }

        /// <summary>
        /// 设置进入状态
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isOnline"></param>
        /// <returns>状态有改变</returns>
        public static bool SetUseEnterStatus(this MeetingUserItemModel model, bool isOnline)
        {

            void SetIcon()
            {
            }

            // Returns false without touching the model when the status is unchanged, so callers
            // can use the result to skip refresh work.
            if (model.IsOnline == isOnline)
            {
                return false;
            }
            model.IsOnline = isOnline;
            SetIcon();
            return true;
        }
        #endregion

        #region 发言 取消发言

        /// <summary>
        /// 解析发言人
        /// </summary>
        /// <param name="subject"></param>
        /// <returns></returns>
        public static IEnumerable<MeetingAddUserInfo> GetSpeakIds(string subject)
        {
            // This is an iterator, so deserialization and any user lookups run only when the
            // result is enumerated, and again on each enumeration; a null or empty subject yields
            // nothing.
            if (!string.IsNullOrEmpty(subject))
            {
                var subjeceParam = subject.JsonDeserializeObject<MeetingSubjectParam>();//解析实体类
                // Speaks is preferred because it already carries names; SpeakIds is used only when
                // Speaks is null or empty.
                if (subjeceParam?.Speaks?.Any() == true)
                {
                    foreach (var item in subjeceParam.Speaks)
                    {
                        yield return item;
                    }
                }
                else
                {
                    if (subjeceParam?.SpeakIds != null)
                    {
                        foreach (var item in subjeceParam.SpeakIds)//获取会议中发言人名称--根据id
                        {
                            // Each id is resolved through UserProxy; an id with no matching user
                            // still yields an entry, with the name "未知".
                            var user = UserProxy.Instance.GetUserBy(item);
                            yield return new MeetingAddUserInfo { UserId = item, UserName = user?.UserName ?? "未知" };
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 获取发言人字符串（为了html使用）
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string GetSubject(IEnumerable<MeetingUserItemModel> items)
        {
            // A null items gives two empty lists, so the JSON always holds both arrays; both lists
            // come from the same items in the same order, so entries line up by index.
            var param = new MeetingSubjectParam
            {
                SpeakIds = items?.Select(m => m.GetId())?.ToList() ?? new List<string>(),
                Speaks = items?.Select(m => CreateMeetingAddUserInfo(m))?.ToList() ?? new List<MeetingAddUserInfo>()
            };

            var rs = CommonJson.JsonExtensions.JsonSerializeObject(param);
            return rs;
        }

        /// <summary>
        /// 消息：请求发言 
        /// </summary>
        /// <returns></returns>
        public static string GetHandSpeakMessage(string meetingId)
        {
            // The display text uses the current user's name; the action type is what tells the
            // receiver which command this is.
            var meetingContent = $"{UserProxy.Instance.GetUserName()}申请发言";
            var video = new VideoVo { ActionType = LiveActionType.HandAsk, MettingId = meetingId };
            return GetMeetingMessage(video, meetingContent);
        }

        /// <summary>
        /// 消息：消息取消发言请求
        /// </summary>
        /// <param name="meetingId"></param>
        /// <returns></returns>
        public static string GetCancelHandSpeakMessage(string meetingId)
        {
            var meetingContent = $"{UserProxy.Instance.GetUserName()}取消申请发言";
            var video = new VideoVo { ActionType = LiveActionType.HandAskCancel, MettingId = meetingId };
            return GetMeetingMessage(video, meetingContent);
        }

        /// <summary>
        /// 消息：自己取消会议发言
        /// </summary>
        /// <param name="meetingId"></param>
        /// <returns></returns>
        public static string GetStopSpeakMessage(string meetingId)
        {
            // Uses the same display text as GetCancelHandSpeakMessage; only the SpeakClose action
            // type tells the two apart.
            var meetingContent = $"{UserProxy.Instance.GetUserName()}取消申请发言";
            var video = new VideoVo { ActionType = LiveActionType.SpeakClose, MettingId = meetingId };
            return GetMeetingMessage(video, meetingContent);
        }

        /// <summary>
        /// 消息：取消发言
        /// </summary>
        /// <returns></returns>
        public static string GetForceStopSpeakMessage(string meetingId)
        {
            // The presenter name is the current user's, so this text reads correctly only when the
            // current user is the presenter.
            var meetingContent = $"主持人{UserProxy.Instance.GetUserName()}强制对您结束了发言";
            var video = new VideoVo { ActionType = LiveActionType.ForceCloseSpeak, MettingId = meetingId };
            return GetMeetingMessage(video, meetingContent);
        }

        /// <summary>
        /// 消息：同意发言
        /// </summary>
        /// <returns></returns>
        public static string GetAgreeSpeakMessage(string meetingId)
        {
            var meetingContent = $"主持人{UserProxy.Instance.GetUserName()}同意了您的发言申请";
            var video = new VideoVo { ActionType = LiveActionType.AgreeSpeak, MettingId = meetingId };
            return GetMeetingMessage(video, meetingContent);
        }

        /// <summary>
        /// 消息：邀请发言
        /// </summary>
        /// <returns></returns>
        public static string GetInviteSpeakMessage(string meetingId)
        {
            var meetingContent = $"主持人{UserProxy.Instance.GetUserName()}已邀请您上主席台,你可以发言了";
            var video = new VideoVo { ActionType = LiveActionType.InviteSpeak, MettingId = meetingId };
            return GetMeetingMessage(video, meetingContent);
        }
        #endregion

        #region 添加用户

        /// <summary>
        /// 消息：添加用户
        /// </summary>
        /// <returns></returns>
        public static string GetAddUserMessage(string meetingId, IEnumerable<User> users)
        {
            var meetingContent = $"主持人{UserProxy.Instance.GetUserName()}添加了人员";
            // users is enumerated twice, once for the ids and once for the info list, so
            // AddUserIds and AddUsers line up by index.
            var video = new VideoVo
            {
                ActionType = LiveActionType.AddUser,
                MettingId = meetingId,
                AddUserIds = users.Select(m => m.GetId()).ToList(),
                AddUsers = users.Select(m => CreateAddMeetingUserInfo(m)).ToList()
            };
            return GetMeetingMessage(video, meetingContent);
        }
        #endregion

        #region 发送开始会议广播--提示

        /// <summary>
        /// 发送开始会议xmpp广播消息
        /// </summary>
        /// <param name="meetingInfo"></param>
        public static void SendStartMeetingMessage(MeetingInfo meetingInfo, IEnumerable<string> userList)
        {
            // 构造广播消息
            var video = new VideoVo
            {
                ActionType = LiveActionType.Start,
                MettingId = meetingInfo.MeetingId,
                MeetingStartTime = meetingInfo.MeetingStartTime,
                MeetingEndTime = meetingInfo.MeetingEndTime,
                Presenter = UserProxy.Instance.CurrentUserNo,
                PresenterName = UserProxy.Instance.GetUserName(),
                RoomNo = meetingInfo.RoomNo,
                Subject = meetingInfo.Subject
            };
            // The same text is embedded as the message content, and HandleMeetingMessage later
            // shows it to receivers.
            var meetingContent = GetStartMeetingContent(UserProxy.Instance.GetUserName(), meetingInfo.Subject);

            // 构造会议消息
            var meetingBody = GetMeetingMessage(video, meetingContent);

            // 构造xmpp消息
            var message = new WelriLix.Common.Request.BroadCastMessage();
            // The broadcast subject is fixed text, while the encoded meeting command travels in
            // the body.
            message.subject = "您有一条会议通知!";
            message.body = meetingBody;
            message.jBroadCast = new WelriLix.Common.Request.JsonBroadCast();
            // Copies the recipient ids into a list; orgList is set to an empty list rather than
            // left null.
            message.jBroadCast.userList = userList.ToList();
            message.jBroadCast.orgList = new List<string>();
            // 发送广播消息
            XMPPServerProxy.Instance.SendMessage(message, false);
        }

        /// <summary>
        /// 得到会议开始广播消息
        /// </summary>
        /// <param name="presenterName"></param>
        /// <param name="subject"></param>
        /// <returns></returns>
        public static string GetStartMeetingContent(string presenterName, string subject)
        {
            // Plain concatenation, so a null presenterName or subject simply contributes nothing
            // to the text.
            return "由" + presenterName + "主持的“" + subject + "”会议已开始！请立即进入会议！";
        }

        /// <summary>
        /// 处理会议消息（会议开始）
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="bodyMsg"></param>
        public static void HandleMeetingMessage(string subject, string bodyMsg)
        {
            // Bodies that fail to decode or carry no Video payload are ignored.
            ClientMessageData msgObj = ChatProcess2.GetMessageData(bodyMsg);
            if (msgObj?.Video == null)
            {
                return;
            }

            // Only the Start action is handled here; any other action type falls through with no
            // effect.
            if (msgObj.Video.ActionType == LiveActionType.Start)
            {
                // The float info is shown with status NoStart before ReceiveStartMeeting is called
                // with the same meeting id.
                MeetingExtension.ShowMeetingFloatInfo(msgObj.Video.MettingId, subject, msgObj.Content, MeetingStatus.NoStart, false);
                MeetingExtension.ReceiveStartMeeting(msgObj.Video.MettingId);
            }
        }
        #endregion

        #region 发送结束会议广播--提示

        /// <summary>
        /// 消息：结束会议
        /// </summary>
        /// <returns></returns>
        public static string GetEndMeetingMessage(string meetingId)
        {
            // Uses the Stop action with only the meeting id set; no times or subject are carried.
            var meetingContent = $"主持人{UserProxy.Instance.GetUserName()}结束了会议";
            var video = new VideoVo
            {
                ActionType = LiveActionType.Stop,
                MettingId = meetingId,
            };
            return GetMeetingMessage(video, meetingContent);
        }
        #endregion

        #region 消息处理
        /// <summary>
        /// Every meeting notice goes out as a live-meeting command message (ChatType.LiveMeeting),
        /// the type the receivers read as a meeting action. The VideoVo carries the action and
        /// the content string is the text shown to the receiver.
        /// </summary>
        private static string GetMeetingMessage(VideoVo video, string content)
        {
            // The VideoVo and content are packed into chat data first, then encoded with the
            // LiveMeeting chat type into the final string.
            var chatmsgdata = CopyDataHelper.GetVideoDecode(video, content);
            var chatmsg = ChatProcess2.EncodeMessage(ChatType.LiveMeeting, chatmsgdata);
            return chatmsg;
        }
        #endregion

        #region 类型转换

        /// <summary>
        /// 转成添加人员发送消息
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static MeetingAddUserInfo CreateMeetingAddUserInfo(this MeetingUserItemModel item)
        {
            // Takes gender, id and name from the item model; HeadUrl is not set here, unlike
            // CreateAddMeetingUserInfo.
            var rs = new MeetingAddUserInfo
            {
                Gender = item.GetGender(),
                UserId = item.GetId(),
                UserName = item.GetName()
            };
            return rs;
        }

        /// <summary>
        /// 转成添加人员发送消息
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static MeetingAddUserInfo CreateAddMeetingUserInfo(this User user)
        {
            // Copies Gender and HeadUrl straight from the User, and takes the id and name through
            // its accessors.
            var rs = new MeetingAddUserInfo
            {
                UserId = user.GetId(),
                UserName = user.GetName(),
                Gender = user.Gender,
                HeadUrl = user.HeadUrl
            };
            return rs;
        }
        #endregion

        #region 人员树

        /// <summary>
        /// Iterator: all service calls happen on enumeration, and missing grades, admin classes or
        /// organizations end it with an empty tree.
        /// </summary>
        public static IEnumerable<NodeItemBase> GetAllUserTree()
        {
            var simpleIoc = SimpleIoc.Default.GetInstance<CommonV8Service>();
            var gradeInfo = simpleIoc.GetAllGradeInfo();
            if (gradeInfo == null || !gradeInfo.Any())
            {
                yield break;
            }
            //年级
            var gradeIds = gradeInfo.Select(m => m.GetId()).ToList();

            var adminClassInfo = simpleIoc.GetAllAdmingClassInfo(gradeIds);
            if (adminClassInfo == null || !adminClassInfo.Any()) { yield break; }
            // Maps each admin class to the grade that listed it; Dictionary.Add throws if the same
            // key (by AdminClassInfo equality) appears under two grades.
            var dicAdmingToGrade = new Dictionary<AdminClassInfo, GradeInfo>();
            foreach (var item in adminClassInfo)
            {
                if (item.AdminClassInfo?.Any() != true) continue;
                foreach (var admin in item.AdminClassInfo)
                {
                    dicAdmingToGrade.Add(admin, item);
                }
            }
            var allStudents = new List<StudentInfo>();
            //所有组织机构
            var orgInfos = simpleIoc.GetAllOrganInfos();
            if (orgInfos == null || !orgInfos.Any())
            {
                yield break;
            }
            var allLeafInfo = new List<StudentOrganInfo>();
            // Flattens every organization's OrgInfo list into one pool, which GetCampusInfo walks
            // to find parent organizations.
            foreach (var item in orgInfos)
            {
                allLeafInfo.AddRange(item.OrgInfo);
            }

            // Zero-based paging of 1000 students per page. For example, 2500 students are read as
            // pages 0, 1 and 2 of 1000, 1000 and 500, stopping when page 2 reports LastPage. A
            // non-1 status, a null result or an empty page also stops the loop, keeping whatever
            // was already collected.
            int pageSize = 1000, pageIndex = 0;
            while (true)
            {
                var page = simpleIoc.GetAllStudentPageInfo(pageSize, pageIndex, gradeIds);
                if (page.Status != 1 || page.Result == null)
                {
                    break;
                }
                var stus = page.Result.Content;
                if (!stus.Any())
                {
                    break;
                }
                allStudents.AddRange(stus);
                if (page.Result.LastPage)
                {
                    break;
                }
                pageIndex++;
            }

            //按班级分组，未分班的排在最后
            var adminClasses = allStudents
                .OrderBy(stu => stu.ArchivesInfo?.AdminClassName)
                .GroupBy(
                stu => stu.ArchivesInfo?.AdminClassId,
                g => (g))
                .OrderBy(pref => string.IsNullOrEmpty(pref.Key) ? 1 : 0);

            var isNoclass = new List<StudentInfo>();
            var studentsNode = new List<StudentTempInfo>();

            foreach (var admingKey in adminClasses)
            {
                // Students with no class id are set aside for the separate unclassed node at the
                // end.
                if (string.IsNullOrEmpty(admingKey.Key))
                {
                    isNoclass.AddRange(admingKey);
                    continue;
                }
                // Linear search over the map by class id; a class unknown to the grade data is
                // dropped with its students.
                var admingClass = dicAdmingToGrade.FirstOrDefault(m => m.Key.GetId() == admingKey.Key);
                if (admingClass.Key == null)
                {
                    continue;
                }
                // A class whose organization chain reaches no campus is also dropped with its
                // students.
                var campusInfo = GetCampusInfo(allLeafInfo, admingClass.Key.OrgNo);
                if (campusInfo == null)
                {
                    continue;
                }
                studentsNode.Add(new StudentTempInfo
                {
                    AdminClassInfo = admingClass.Key,
                    GradeInfo = admingClass.Value,
                    CampusInfo = campusInfo,
                    StudentInfos = admingKey.ToList()
                });
            }

            // Groups classes by campus object and orders campuses by their numeric Sequence,
            // through GetSeqNo.
            var temps = studentsNode
                .GroupBy(tempInfo => tempInfo.CampusInfo, g => (g))
                .OrderBy(g => GetSeqNo(g.Key.Sequence));

            foreach (var item in temps)
            {
                yield return new NodeItem_Campus
                {
                    Name = item.Key.Name,
                    IsExpanded = true,
                }.AddChildren(CreateGradeNodes(item));
            }
            //添加沒有分班的数据
            if (isNoclass.Any())
            {
                yield return CreateNotClass(isNoclass);
            }
        }

        /// <summary>
        /// Empty or non-numeric sequences become 0 ("2" gives 2, "abc" gives 0), so those campuses
        /// sort together ahead of positive sequences.
        /// </summary>
        static double GetSeqNo(string seq)
        {
            if (string.IsNullOrEmpty(seq))
            {
                return 0;
            }
            double.TryParse(seq, out var iSeq);
            return iSeq;
        }

        /// <summary>
        /// Unclassed students hang under a pseudo-campus node named "未分班学生", with grade nodes
        /// beneath it.
        /// </summary>
        static NodeItemBase CreateNotClass(this IEnumerable<StudentInfo> infos)
        {
            return new NodeItem_Campus
            {
                Name = "未分班学生",
                IsExpanded = true
            }.AddChildren(infos.CreateNotClassGradeNodes());
        }

        static IEnumerable<NodeItemBase> CreateNotClassGradeNodes(this IEnumerable<StudentInfo> studentInfos)
        {
            // Groups by the archive's grade string; students with a null grade sort first under
            // the default string comparer and get a grade node with a null name.
            foreach (var item in studentInfos.OrderBy(stu => GetGrade(stu)).GroupBy(stu => GetGrade(stu), (stu) => (stu)))
            {
                yield return CreateGradeNode(item.Key)
                    .AddChildren(item.CreateStudentNodes());
            }
        }

        /// <summary>
        /// 创建年级节点
        /// </summary>
        /// <param name="studentInfos"></param>
        /// <returns></returns>
        static IEnumerable<NodeItemBase> CreateGradeNodes(this IEnumerable<StudentTempInfo> studentInfos)
        {
            // Groups by GradeId and orders the grade nodes by the name of each group's first
            // grade.
            foreach (var item in studentInfos.GroupBy(stu => stu.GradeInfo.GradeId, (stu) => (stu)).OrderBy(g => g.First().GradeInfo.GetName()))
            {
                yield return CreateGradeNode(item.First().GradeInfo.GetName())
                    .AddChildren(item.CreateAdminClassNodes());
            }
        }

        /// <summary>
        /// Walks up ParentOrgNo from orgNo until it reaches an organization whose OrgType is "校区".
        /// For example, class org to department to campus returns the campus. It returns null once
        /// an OrgNo is not in the pool, and it ends only when one of these two cases is reached.
        /// </summary>
        static StudentOrganInfo GetCampusInfo(this IEnumerable<StudentOrganInfo> infos, string orgNo)
        {
            while (true)
            {
                var res = infos.FirstOrDefault(m => m.OrgNo == orgNo);
                if (res == null)
                {
                    return null;
                }
                if (res.OrgType == "校区")
                {
                    return res;
                }
                else
                {
                    orgNo = res.ParentOrgNo;
                    continue;
                }
            }
        }

        /// <summary>
        /// 创建行政班节点
        /// </summary>
        /// <returns></returns>
        static IEnumerable<NodeItemBase> CreateAdminClassNodes(this IEnumerable<StudentTempInfo> infos)
        {
            // One class node per StudentTempInfo, in the order received, with that class's
            // students beneath it.
            foreach (var item in infos)
            {
                yield return item.AdminClassInfo.CreateAdminClassNode()
                    .AddChildren(item.StudentInfos.CreateStudentNodes());
            }
        }

        static NodeItemBase CreateAdminClassNode(this AdminClassInfo info)
        {
            // The class node is built from the class id and name only.
            return new NodeItem_AdminClass(info.GetId(), info.GetName());
        }

        static IEnumerable<NodeItemBase> CreateStudentNodes(this IEnumerable<StudentInfo> infos)
        {
            foreach (var item in infos)
            {
                // Each student becomes a leaf node wrapping its StudentInfo.
                yield return new NodeItem_Student(item);
            }
        }

        /// <summary>
        /// 创建年级节点
        /// </summary>
        /// <param name="gradeName"></param>
        /// <returns></returns>
        static NodeItemBase CreateGradeNode(string gradeName)
        {
            // Grade nodes carry only a display name; the caller attaches the children.
            return new NodeItem_Grade
            {
                Name = gradeName
            };
        }

        #region 扩展函数

        static string GetGrade(this StudentInfo studentInfo)
        {
            // Null-safe: a missing student or archive gives a null grade, which groups with the
            // other null grades.
            return studentInfo?.ArchivesInfo?.Grade;
        }

        #endregion 扩展函数
        #endregion
    }
}
