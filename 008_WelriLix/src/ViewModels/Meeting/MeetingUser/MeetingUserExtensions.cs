/*
 * Builds and reads meeting chat messages and models the participants shown in a meeting's user
 * list. The static extension methods turn a user id into a participant item through UserProxy.
 * They also convert speaker id lists to and from a JSON subject string. Each message builder pairs
 * a VideoVo action with display text and encodes both through GetMeetingMessage, and
 * SendStartMeetingMessage broadcasts that result over XMPPServerProxy. HandleMeetingMessage
 * decodes incoming bodies and acts only on meeting-start actions. MeetingUserItemGroupModel keeps
 * a section title with online and total counts, while MeetingUserItemModel holds per-user state,
 * passes its commands back to the owning MeetingUserControlModel and orders itself through a tree
 * of boolean comparisons.
 */
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.Common.Request;
using WelriLix.facd;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.mvc.proxys;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.proxys;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.MeetingUser
{
    static class MeetingUserExtensions
    {
        /// <summary>
        /// Returns null when UserProxy knows no user for the id, so callers must check the result.
        /// Otherwise the new item starts offline, not speaking and with the given presenter flag,
        /// and is then passed with that flag to userModel.SetUserSpeak.
        /// </summary>
        public static MeetingUserItemModel CreateMeetingUserItemModel(this MeetingUserControlModel userModel, string userId, bool isPresenter = false)
        {
            var user = UserProxy.Instance.GetUserFromThirdId(userId);
            if (user == null)
                return null;

            var m = new MeetingUserItemModel(user, userModel);
            // _isOnline starts false, so on a new item this call returns false and changes
            // nothing; it keeps the offline start state explicit.
            m.SetUseEnterStatus(false);
            m.IsSpeaking = false;
            m.IsPresenter = isPresenter;
            userModel.SetUserSpeak(m, m.IsPresenter);
            return m;
        }

        /// <summary>
        /// Returns true only when the online flag really changes, and false for a repeated value.
        /// The IsOnline setter refreshes the icon on a change.
        /// </summary>
        public static bool SetUseEnterStatus(this MeetingUserItemModel model, bool isOnline)
        {
            if (model.IsOnline == isOnline)
                return false;

            model.IsOnline = isOnline;

            SetIcon();

            return true;

            void SetIcon()
            {
            }
        }

        /// <summary>
        /// Iterator: the subject is parsed only when the result is enumerated, not when the method
        /// is called. A null or empty subject, or JSON that has no speakIds, yields an empty
        /// sequence instead of null.
        /// </summary>
        public static IEnumerable<string> GetSpeakIds(string subject)
        {
            if (string.IsNullOrEmpty(subject))
                yield break;

            var json = CommonHelper.Json.Json.ToObject<MeetingSubjectParam>(subject);
            if (json?.SpeakIds == null)
                yield break;

            foreach (var item in json.SpeakIds)
                yield return item;
        }

        /// <summary>
        /// Counterpart of GetSpeakIds. A null ids argument becomes an empty list, so the serialized
        /// object always has a speakIds list and a reader gets no ids rather than a null list.
        /// </summary>
        public static string GetSubject(IEnumerable<string> ids)
        {
            var p = new MeetingSubjectParam
            {
                SpeakIds = ids?.ToList() ?? new List<string>(),
            };
            return CommonHelper.Json.Json.ToJson(p);
        }

        /// <summary>
        /// Each Get*Message builder follows the same pattern: a VideoVo holding only the action
        /// type and meeting id, plus display text that names the current user from UserProxy,
        /// encoded by GetMeetingMessage.
        /// </summary>
        public static string GetHandSpeakMessage(string meetingId)
        {
            return GetMeetingMessage(new VideoVo
            {
                ActionType = LiveActionType.MsgApplyForSpeak,
                MettingId = meetingId,
            }, $"{UserProxy.Instance.GetUserName()}申请发言");
        }

        public static string GetCancelHandSpeakMessage(string meetingId)
        {
            return GetMeetingMessage(new VideoVo
            {
                ActionType = LiveActionType.CancelApplyForSpeak,
                MettingId = meetingId,
            }, $"{UserProxy.Instance.GetUserName()}取消申请发言");
        }

        /// <summary>
        /// Carries the SelfEndSpeak action type. The receiver distinguishes this message from
        /// GetCancelHandSpeakMessage by that action type.
        /// </summary>
        public static string GetStopSpeakMessage(string meetingId)
        {
            return GetMeetingMessage(new VideoVo
            {
                ActionType = LiveActionType.SelfEndSpeak,
                MettingId = meetingId,
            }, $"{UserProxy.Instance.GetUserName()}取消申请发言");
        }

        /// <summary>
        /// In the force-stop, agree and invite texts, the current user's name follows the word for
        /// presenter, so these builders describe actions taken from the host's side.
        /// </summary>
        public static string GetForceStopSpeakMessage(string meetingId)
        {
            return GetMeetingMessage(new VideoVo
            {
                ActionType = LiveActionType.MsgForceEndSpeak,
                MettingId = meetingId,
            }, $"主持人{UserProxy.Instance.GetUserName()}强制对您结束了发言");
        }

        public static string GetAgreeSpeakMessage(string meetingId)
        {
            return GetMeetingMessage(new VideoVo
            {
                ActionType = LiveActionType.MsgAgreeSpeak,
                MettingId = meetingId,
            }, $"主持人{UserProxy.Instance.GetUserName()}同意了您的发言申请");
        }

        public static string GetInviteSpeakMessage(string meetingId)
        {
            return GetMeetingMessage(new VideoVo
            {
                ActionType = LiveActionType.MsgInviteSpeak,
                MettingId = meetingId,
            }, $"主持人{UserProxy.Instance.GetUserName()}已邀请您上主席台,你可以发言了");
        }

        /// <summary>
        /// userIds must not be null, because LINQ ToList throws on a null source. The ids are
        /// copied into AddUserIds at call time.
        /// </summary>
        public static string GetAddUserMessage(string meetingId,IEnumerable<string> userIds)
        {
            return GetMeetingMessage(new VideoVo
            {
                ActionType = LiveActionType.MsgInviteJoinMeeting,
                MettingId = meetingId,
                AddUserIds = userIds.ToList(),
            }, $"主持人{UserProxy.Instance.GetUserName()}添加了人员");
        }

        /// <summary>
        /// Fills a MeetingStart VideoVo with the meeting id, times, room and subject, and sets the
        /// current user as presenter by number and name. It wraps that VideoVo with the start text
        /// and broadcasts it to the users in userList with an empty org list. userList must not be
        /// null.
        /// </summary>
        public static void SendStartMeetingMessage(MeetingInfo meetingInfo, IEnumerable<string> userList)
        {
            var video = new VideoVo();
            video.ActionType = LiveActionType.MeetingStart;
            video.MettingId = meetingInfo.MeetingId;
            video.MeetingStartTime = meetingInfo.MeetingStartTime;
            video.MeetingEndTime = meetingInfo.MeetingEndTime;
            video.Presenter = UserProxy.Instance.CurrentUserNo;
            video.PresenterName = UserProxy.Instance.GetUserName();
            video.RoomNo = meetingInfo.RoomNo;
            video.Subject = meetingInfo.Subject;
            var msg = GetStartMeetingContent(UserProxy.Instance.GetUserName(), meetingInfo.Subject);
            var body = GetMeetingMessage(video,msg);

            var broad = new BroadCastMessage();
            // This fixed notice becomes the broadcast subject, while the encoded meeting message
            // travels as the body.
            broad.subject = "您有一条会议通知!";
            broad.body = body;
            broad.jBroadCast = new JsonBroadCast();
            broad.jBroadCast.userList = userList.ToList();
            broad.jBroadCast.orgList = new List<string>();
            XMPPServerProxy.Instance.SendMessage(broad, false);
        }

        /// <summary>
        /// Plain concatenation: presenterName "A" and subject "S" give 由A主持的“S”会议已开始！请立即进入会议！.
        /// </summary>
        public static string GetStartMeetingContent(string presenterName, string subject)
        {
            return "由" + presenterName + "主持的“" + subject + "”会议已开始！请立即进入会议！";
        }

        /// <summary>
        /// Bodies that do not decode to a message with a Video part are ignored, and so is every
        /// action type except MeetingStart. For a start action, the floating notice shows the outer
        /// subject with the decoded Content, and then ReceiveStartMeeting is called with the
        /// meeting id.
        /// </summary>
        public static void HandleMeetingMessage(string subject,string bodyMsg)
        {
            var msg = ChatProcess2.GetMessageData(bodyMsg);
            if (msg?.Video == null)
                return;

            if (msg.Video.ActionType == LiveActionType.MeetingStart)
            {
                MeetingExtension.ShowMeetingFloatInfo(msg.Video.MettingId, subject, msg.Content, MeetingStatus.MeetingStart, false);
                MeetingExtension.ReceiveStartMeeting(msg.Video.MettingId);
            }
        }

        public static string GetEndMeetingMessage(string meetingId)
        {
            return GetMeetingMessage(new VideoVo
            {
                ActionType = LiveActionType.MeetingEnd,
                MettingId = meetingId,
            }, $"主持人{UserProxy.Instance.GetUserName()}结束了会议");
        }

        /// <summary>
        /// Shared by every builder in this class. CopyDataHelper combines the VideoVo and the text,
        /// and ChatProcess2 encodes the pair as a MeetingType chat message string.
        /// </summary>
        private static string GetMeetingMessage(VideoVo video, string content)
        {
            var parser = CopyDataHelper.GetVideoDecode(video,content);

            return ChatProcess2.EncodeMessage(ChatType.MeetingType, parser);
        }
    }

    /// <summary>
    /// Header model for one section of the participant list. The speaker section keeps a fixed
    /// title, and the audience section shows its online and total counts.
    /// </summary>
    public class MeetingUserItemGroupModel : CommonModelBase
    {
        public MeetingUserItemGroupModel(bool isSpeak)
        {
            IsSpeak = isSpeak;
            // The audience title has no counts at first; they appear once TotalCount or
            // OnlineCount is assigned.
            Title = isSpeak ? "主席台发言席" : "观众席";
        }

        public bool IsSpeak { get; set; }

        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                Set(() => TotalCount, ref _totalCount, value);
                // UpdateCount runs on every assignment, even one that leaves the value unchanged,
                // so the title is always rebuilt from the current pair of counts.
                UpdateCount();
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { Set(() => Title, ref _title, value); }
        }

        private int _onlineCount;

        public int OnlineCount
        {
            get { return _onlineCount; }
            set {
                Set(() => OnlineCount, ref _onlineCount, value);
                UpdateCount();
            }
        }

        public void UpdateCount()
        {
            if (IsSpeak)
            {
                Title = "主席台发言席";
                return;
            }

            // Example: OnlineCount 3 and TotalCount 10 give 观众席(3/10).
            Title = $"观众席({OnlineCount}/{TotalCount})";
        }
    }

    /// <summary>
    /// One row in the participant list. The parameterless constructor makes a placeholder marked
    /// IsEmpty. IComparable lets the list be sorted by the decision tree in the sort region.
    /// </summary>
    public class MeetingUserItemModel : CommonModelBase, PlainObject.Common.IGetId, PlainObject.Common.IGetName,
        IComparable
    {
        private User _user;
        private bool _isOnline;
        private bool _isPresenter;
        private bool _isSpeak;
        private bool _isSpeaking;
        private System.Windows.Media.Imaging.BitmapFrame _icon;
        private bool _isHandSpeak;
        private MeetingUserControlModel _userModel;
        /// <summary>
        /// Set only by HandSpeak and read only as the last tie-breaker among audience members who
        /// have raised their hands.
        /// </summary>
        private DateTime _handSpeakTime;
        private MeetingUserItemGroupModel _groupModel;

        /// <summary>
        /// True only for items from the parameterless constructor. Such items have no user, so
        /// GetId and GetName return null and Icon returns null.
        /// </summary>
        public bool IsEmpty { get; set; }

        public MeetingUserItemGroupModel GroupModel
        {
            get { return _groupModel; }
            set { Set(() => GroupModel, ref _groupModel, value); }
        }

        private bool _isVoice = true;
        public bool IsVoice
        {
            get { return _isVoice; }
            set { Set(() => IsVoice, ref _isVoice, value); }
        }


        public bool IsHandSpeak
        {
            get { return _isHandSpeak; }
            set { Set(() => IsHandSpeak, ref _isHandSpeak, value); }
        }

        /// <summary>
        /// Recomputed through UserIconProxy on every read and never cached. UpdateIcon raises the
        /// change notification so that bindings fetch it again.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapFrame Icon
        {
            get { return GetIcon(); }
        }

        public bool IsSpeaking
        {
            get { return _isSpeaking; }
            set { Set(() => IsSpeaking, ref _isSpeaking, value); }
        }

        public bool IsSpeak
        {
            get { return _isSpeak; }
            set { Set(() => IsSpeak, ref _isSpeak, value); }
        }

        public bool IsPresenter
        {
            get { return _isPresenter; }
            set { Set(() => IsPresenter, ref _isPresenter, value); }
        }

        public string UserName
        {
            get { return GetName(); }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                // Set returns true only when the value changed, so the icon is refreshed only on a
                // real online or offline transition.
                if (Set(() => IsOnline, ref _isOnline, value))
                {
                    UpdateIcon();
                }
            }
        }

        public System.Windows.Input.ICommand ForceStopSpeakCommand { get; set; }

        public System.Windows.Input.ICommand AgreeSpeakCommand { get; set; }

        public System.Windows.Input.ICommand InviteSpeakCommand { get; set; }

        public System.Windows.Input.ICommand ShowInfoCommand { get; set; }

        public System.Windows.Input.ICommand ChangeVoiceStatusCommand { get; set; }



        public MeetingUserItemModel(User user, MeetingUserControlModel userModel)
        {
            _user = user;
            _userModel = userModel;
        }

        public MeetingUserItemModel()
        {
            IsEmpty = true;
        }


        /// <summary>
        /// The commands are created here, not in the constructor, so they stay null until
        /// RegisterEvent runs. Each one forwards this item to the owning _userModel.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();

            ForceStopSpeakCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => { _userModel.ForceStopSpeak(this); });
            AgreeSpeakCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => { _userModel.AgreeSpeak(this); });
            InviteSpeakCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => { _userModel.InviteSpeak(this); });
            ShowInfoCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ShowInfo);
            // The command parameter must be a bool. IsVoice is updated locally before the owner is
            // told about the change.
            ChangeVoiceStatusCommand = new GalaSoft.MvvmLight.Command.RelayCommand<bool>(ChangeVoiceStatus);
        }

        private void ChangeVoiceStatus(bool isVoice)
        {
            IsVoice = isVoice;
            _userModel.ChangeVoideStatus(this, isVoice);
        }

        private void ShowInfo()
        {
            // Publishes "_showUserInfo" through the application facade with this user's id as the
            // payload.
            AppFacde.GetInstance().SendNotification("_showUserInfo",GetId());
        }

        public string GetId()
        {
            return _user?.GetId();
        }

        public string GetName()
        {
            return _user?.GetName();
        }

        public void UpdateIcon()
        {
            RaisePropertyChanged(nameof(Icon));
        }

        private System.Windows.Media.Imaging.BitmapFrame GetIcon()
        {
            // Items without a user id get no icon. Otherwise the small frame is chosen by
            // presence: Available when online, Offline when not.
            if (string.IsNullOrEmpty(GetId()))
                return null;

            var icon = UserIconProxy.Instance.GetUserFrame(GetId(), IsOnline ? UserState.State_Available : UserState.State_Offline, ImageSize.SMALL,false);
            return icon;
        }

        /// <summary>
        /// Leaves _handSpeakTime as it is, but ordering reads that time only while IsHandSpeak is
        /// true.
        /// </summary>
        public void CancelHandSpeak()
        {
            IsHandSpeak = false;
        }

        public void HandSpeak()
        {
            IsHandSpeak = true;
            // Raising the hand again overwrites the time, which moves the user to the front of the
            // online hand-raisers.
            _handSpeakTime = DateTime.Now;
        }

        #region sort

        public int CompareTo(object obj)
        {
            var self = this;
            // A null argument or an object of another type returns -1, so this item sorts ahead of
            // it.
            if (!(obj is MeetingUserItemModel other))
                return -1;

            return GetCompareValue(self, other);
        }

        /// <summary>
        /// A node in the comparison tree. Compare either gives a final Result or reports whether
        /// the predicate held for both items or for neither. The matching branch is taken next, and
        /// a null branch means the two items compare equal.
        /// </summary>
        private class CompareParam
        {
            public Func<MeetingUserItemModel, MeetingUserItemModel, CompareResult> Compare { get; set; }
            public CompareParam AllTrueParam { get; set; }
            public CompareParam AllFalseParam { get; set; }
        }

        private class CompareResult
        {
            public int? Result { get; set; }
            public bool IsAllTrue { get; set; }
        }

        /// <summary>
        /// Walks the tree from the root. A missing node gives a null result, so the method returns
        /// 0 and the items count as equal. The first node that gives a Result ends the walk.
        /// </summary>
        private int GetCompareValue(MeetingUserItemModel a, MeetingUserItemModel b)
        {
            CompareParam param = GetParam();
            while (true)
            {
                var compareResult = param?.Compare.Invoke(a, b);
                if (compareResult == null)
                    return 0;

                if (compareResult.Result != null)
                    return compareResult.Result.Value;

                param = compareResult.IsAllTrue ? param.AllTrueParam : param.AllFalseParam;
            }
        }

        /// <summary>
        /// Speakers come before the audience. Between two speakers: the current user first, then
        /// the presenter, then an online user. Between two audience members: the current user
        /// first, then an online user, then a raised hand, then the later raise. Example: both
        /// online with hands raised, a at 10:00:05 and b at 10:00:00, so b's time compared with a's
        /// gives 1, which sorts b after a. Any branch left null, such as two presenters, ends in 0.
        /// </summary>
        private CompareParam GetParam()
        {
            return new CompareParam
            {
                Compare = GetNormalBoolCompareReslut(m => m.IsSpeak),
                AllTrueParam = new CompareParam
                {
                    Compare = GetNormalBoolCompareReslut(m => UserProxy.IsCurUser(m.GetId())),
                    AllFalseParam = new CompareParam
                    {
                        Compare = GetNormalBoolCompareReslut(m => m.IsPresenter),
                        AllFalseParam = new CompareParam
                        {
                            Compare = GetNormalBoolCompareReslut(m => m.IsOnline),
                            AllTrueParam = null,
                            AllFalseParam = null,
                        }
                    }
                },
                AllFalseParam = new CompareParam
                {
                    Compare = GetNormalBoolCompareReslut(m => UserProxy.IsCurUser(m.GetId())),
                    AllFalseParam = new CompareParam
                    {
                        Compare = GetNormalBoolCompareReslut(m => m.IsOnline),
                        AllTrueParam = new CompareParam
                        {
                            Compare = GetNormalBoolCompareReslut(m => m.IsHandSpeak),
                            AllTrueParam = new CompareParam
                            {
                                Compare = (a,b)=>new CompareResult{Result = b._handSpeakTime.CompareTo(a._handSpeakTime) }
                            },
                            AllFalseParam = null,
                        },
                        AllFalseParam = null,
                    }
                },
            };
        }

        /// <summary>
        /// Turns a predicate into one tree step. If it holds only for a, the result is -1 and a
        /// sorts first. If it holds only for b, the result is 1. If it holds for both or for
        /// neither, no Result is set and IsAllTrue picks the next branch.
        /// </summary>
        private Func<MeetingUserItemModel, MeetingUserItemModel, CompareResult> GetNormalBoolCompareReslut(Func<MeetingUserItemModel, bool> compare)
        {
            return (a, b) =>
             {
                 var a1 = compare(a);
                 var b1 = compare(b);
                 if (a1 && b1)
                 {
                     return new CompareResult { IsAllTrue = true };
                 }
                 else if (a1 && !b1)
                 {
                     return new CompareResult { Result = -1 };
                 }
                 else if (!a1 && b1)
                 {
                     return new CompareResult { Result = 1 };
                 }
                 else
                 {
                     return new CompareResult { IsAllTrue = false };
                 }
             };
        }
        #endregion
    }

    /// <summary>
    /// Shape of the subject JSON used by GetSpeakIds and GetSubject. The list is marked for the
    /// property name speakIds.
    /// </summary>
    public class MeetingSubjectParam
    {
        [JsonProperty("speakIds")]
        public IList<string> SpeakIds { get; set; }
    }
}
