/*
 * Models one user row in the meeting user list. Id, head URL and control model are fixed at
 * construction, while the online, presenter, speaking, hand-raise and voice flags notify bindings
 * when they change. The avatar is computed lazily and cached under a key of gender plus online
 * state. The commands built in RegisterEvent pass this item to the MeetingUserControlModel given
 * at construction, and ShowInfo sends a notification carrying the user id. The parameterless
 * constructor marks a placeholder whose id is null, so its Icon is always null.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using WelriLix.facd;
using WelriLix.mvc.proxys;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.MeetingUser
{
    /// <summary>
    /// 会议用户项目
    /// </summary>
    public class MeetingUserItemModel : CommonModelBase,IGetId,IGetName
    {
        private readonly string _userId;

        private string _userName;
        private string _gender;
        private bool _isUpdateGender;
        private readonly string _headUrl;

        private bool _isOnline;
        /// <summary>
        /// 是否在线
        /// </summary>
        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                // MvvmLight's Set returns true only when the value changed, so "Icon" is re-raised
                // only on a real online/offline switch.
                if (Set(() => IsOnline, ref _isOnline, value))
                {
                    UpdateIcon();
                }
            }
        }

        private bool _isPresenter;

        /// <summary>
        /// 会议的管理员
        /// </summary>
        public bool IsPresenter
        {
            get { return _isPresenter; }
            set { Set(() => IsPresenter,ref _isPresenter,value); }
        }

        /// <summary>
        /// 是否在发言
        /// </summary>
        private bool _isSpeak;

        /// <summary>
        /// 是否是在麦上
        /// </summary>
        public bool IsSpeak
        {
            get { return _isSpeak; }
            set { Set(() => IsSpeak,ref _isSpeak,value); }
        }

        /// <summary>
        /// Reads _userName directly; bindings learn of a new name only through the notification
        /// raised in UpdateUser.
        /// </summary>
        public string UserName => GetName();

        private bool _isSpeaking;

        /// <summary>
        /// 是否正在发言
        /// </summary>
        public bool IsSpeaking
        {
            get { return _isSpeaking; }
            set { Set(() => IsSpeaking,ref _isSpeaking,value); }
        }

        private BitmapFrame _icon;

        public BitmapFrame Icon
        {
            // Not stored: each read goes through GetIcon, so raising "Icon" in UpdateIcon makes
            // bindings fetch a possibly rebuilt frame.
            get { return GetIcon(); }
        }

        public ICommand ForceStopSpeakCommand { get; set; }
        public ICommand AgreeSpeakCommand { get; set; }
        public ICommand InviteSpeakCommand { get; set; }
        
        public ICommand ShowInfoCommand { get; set; }
        
        /// <summary>
        /// 是否是举手发言
        /// </summary>
        private bool _isHandSpeak;

        /// <summary>
        /// 是否是空的
        /// </summary>
        public bool IsEmpty { get; set; }

        private MeetingUserControlModel _userModel;

        /// <summary>
        /// 举手发言的时间
        /// </summary>
        private DateTime _handSpeakTime;

        /// <summary>
        /// 音频状态
        /// </summary>
        private bool _isVoice = true;

        private MeetingUserItemGroupModel _groupModel;

        /// <summary>
        /// 所属的组
        /// </summary>
        public MeetingUserItemGroupModel GroupModel
        {
            get { return _groupModel; }
            set { Set(() => GroupModel,ref _groupModel,value); }
        }

        public bool IsVoice
        {
            get { return _isVoice; }
            set { Set(() => IsVoice,ref _isVoice,value); }
        }

        public bool IsHandSpeak
        {
            get { return _isHandSpeak; }
            set
            {
                Set(() => IsHandSpeak, ref _isHandSpeak, value);
            }
        }


        public void UpdateIcon()
        {
            this.RaisePropertyChanged("Icon");
        }

        public MeetingUserItemModel(string userId,string userName,string gender,string headUrl,MeetingUserControlModel userModel)
        {
            _userId = userId;
            _userName = userName;
            _gender = gender;
            _headUrl = headUrl;
            _userModel = userModel;
        }

        public MeetingUserItemModel()
        {
            IsEmpty = true;
        }

        private string _iconKey;
        /// <summary>
        /// Returns the cached frame while the gender/online key is unchanged and rebuilds it when
        /// the key moves.
        /// </summary>
        private BitmapFrame GetIcon()
        {
            // 非定义的用户不被显示
            if (string.IsNullOrEmpty(GetId()))
            {
                return null;
            }
            // Example: gender "1" and online gives "1_True"; going offline gives "1_False", which
            // no longer matches and forces a rebuild. The first call always rebuilds because
            // _iconKey starts null.
            var nextKey = $"{_gender}_{_isOnline}";
            if (nextKey == _iconKey)
            {
                // Same key but no frame means an earlier CreateIcon returned null, so creation is
                // tried again.
                if (_icon == null)
                {
                    _icon = CreateIcon(_gender, _isOnline);
                }
            }
            else
            {
                _icon = CreateIcon(_gender, _isOnline);
                _iconKey = nextKey;
            }
            return _icon;
        }

        private BitmapFrame CreateIcon(string gender,bool isOnline)
        {
            return UserIconProxy.Instance.GetUserFrame(GetId(), isOnline ? UserState.Online : UserState.Offline,
                ImageSize.Size80, false, () =>
                {
                    // The lambda captures the gender parameter. When it is null, the gender is
                    // looked up by id and written back into the captured variable, so later runs
                    // of the same lambda reuse the looked-up value.
                    if (gender == null)
                    {
                        gender = UserProxy.Instance.GetUserBy(GetId())?.Gender;
                    }
                    return UserProxy.GetIsGirl(gender);
                });
        }

        
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // Each command hands this item to the control model so it knows which user the action
            // targets.
            ForceStopSpeakCommand = new RelayCommand(() =>
            {
                _userModel.ForceStopSpeak(this);
            });
            AgreeSpeakCommand = new RelayCommand(() =>
            {
                _userModel.AgreeSpeak(this);
            });
            InviteSpeakCommand = new RelayCommand(() =>
            {
                _userModel.InviteSpeak(this);
            });
            ShowInfoCommand = new RelayCommand(ShowInfo);
            // The bool comes from the command parameter supplied by the binding.
            ChangeVoiceStatusCommand=new RelayCommand<bool>((isVoice) =>
            {
                ChangeVoiceStatus(isVoice);
            } );
        }
        public ICommand ChangeVoiceStatusCommand { get; set; }

        private void ChangeVoiceStatus(bool isVoice)
        {
            // The local flag changes first, so the UI reflects the new state before the control
            // model is told.
            IsVoice = isVoice;
            _userModel.ChangeVoideStatus(this, isVoice);
        }

        private void ShowInfo()
        {
            AppFacde.GetInstance().SendNotification("_showUserInfo", GetId());
        }

        public string GetId()
        {
            return _userId;
        }

        public string GetName()
        {
            return _userName;
        }

        public string GetGender()
        {
            return _gender;
        }

        /// <summary>
        /// 更新信息，如果名字存在不更新
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="gender"></param>
        public void UpdateUser(string userName,string gender)
        {
            // Fills in details only for a user created without a name. When a name already exists,
            // the gender is not updated either.
            if (!string.IsNullOrEmpty(UserName))
            {
                return;
            }

            _userName = userName;
            RaisePropertyChanged("UserName");

            // _gender has no notification of its own; the changed gender alters the icon key, so
            // the UpdateIcon read below rebuilds the avatar.
            _gender = gender;
            // 更新头像
            UpdateIcon();
        }

        public void CancelHandSpeak()
        {
            // Leaves _handSpeakTime as it was; only the flag is cleared.
            IsHandSpeak = false;
        }

        public void HandSpeak()
        {
            IsHandSpeak = true;
            // Records the moment the hand was raised, alongside the flag.
            _handSpeakTime=DateTime.Now;
        }
    }
}
