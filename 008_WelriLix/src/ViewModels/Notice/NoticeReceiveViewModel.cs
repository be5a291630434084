/*
 * Fills the read-only view of one received notice from a chat message model. LoadNoticeMessage
 * keeps the model and picks one of two loaders: messages with id -1 are parsed as third-party
 * notices, all others as this system's own notices. The own-notice loader resolves sender,
 * recipients and attachments and enables replying. The third-party loader takes sender and
 * recipient text straight from the message and disables replying. Both decode the body into the
 * FlowDocument created in Initialize, and the commands act on what a loader left: ReplyCommand on
 * the sender number, OpenThirdNoticeCommand on the kept message model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.Common.Receive.msginfo;
using WelriLix.facd;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.Services;
using WelriLix.ViewModels.Common;
using File = WelriLix.PlainObject.MvcModel.Message.Filevo;

namespace WelriLix.ViewModels.Notice
{
    /// <summary>
    /// 接受通知封装viewmodel
    /// </summary>
    public class NoticeReceiveViewModel : CommonModelBase
    {
        #region property

        /// <summary>
        /// Kept by LoadNoticeMessage so that OpenThirdNotice can parse its Message again.
        /// </summary>
        private IChatMessageModel _chatModel;

        /// <summary>
        /// Set only by LoadSelfNoticeMessage and read by Relay when replying.
        /// </summary>
        private string _sendNo;

        private string _subject;

        private string _sendName;

        private string _sendTime;

        private string _receiveNames;

        private string _bodyContent;

        private int _fileCount;

        private bool _isThirdNotice;

        private ObservableCollection<NoticeDownloadItemModel> _fileItems;

        private FlowDocument _document;

        private bool _canReplay;

        /// <summary>
        /// 是否可以回复该通知
        /// </summary>
        public bool CanReplay
        {
            get { return _canReplay; }
            set { Set(() => CanReplay, ref _canReplay, value); }
        }

        /// <summary>
        /// 文档
        /// </summary>
        public FlowDocument Document
        {
            get { return _document; }
            set { Set(() => Document, ref _document, value); }
        }

        /// <summary>
        /// 是否是第三方通知
        /// </summary>
        public bool IsThirdNotice
        {
            get { return _isThirdNotice; }
            set { Set(() => IsThirdNotice, ref _isThirdNotice, value); }
        }


        /// <summary>
        /// 文件数量
        /// </summary>
        public int FileCount
        {
            get
            {
                return _fileCount;
            }
            set
            {
                Set(() => FileCount, ref _fileCount, value);
            }
        }


        /// <summary>
        /// 附件列表
        /// </summary>
        public ObservableCollection<NoticeDownloadItemModel> FileItems
        {
            get
            {
                return _fileItems;
            }
            set
            {
                Set(() => FileItems, ref _fileItems, value);
            }
        }

        /// <summary>
        /// 公文正文
        /// </summary>
        public string BodyContent
        {
            get { return _bodyContent; }
            set { Set(() => BodyContent, ref _bodyContent, value); }
        }


        /// <summary>
        /// 收取人
        /// </summary>
        public string ReceiveNames
        {
            get { return _receiveNames; }
            set { Set(() => ReceiveNames, ref _receiveNames, value); }
        }

        /// <summary>
        /// 发送时间
        /// </summary>
        public string SendTime
        {
            get { return _sendTime; }
            set { Set(() => SendTime, ref _sendTime, value); }
        }

        /// <summary>
        /// 发送人
        /// </summary>
        public string SendName
        {
            get { return _sendName; }
            set { Set(() => SendName, ref _sendName, value); }
        }

        /// <summary>
        /// 主题
        /// </summary>
        public string Subject
        {
            get { return _subject; }
            set { Set(() => Subject, ref _subject, value); }
        }

        /// <summary>
        /// 回复
        /// </summary>
        public ICommand ReplyCommand
        {
            get;
            set;
        }
        /// <summary>
        /// 打开第三方通知
        /// </summary>
        public ICommand OpenThirdNoticeCommand
        {
            get;
            set;
        }
        #endregion

        #region 事件
        protected override void Initialize()
        {
            base.Initialize();
            // Fields are set directly, so no change notifications are raised here; the
            // FlowDocument created here is the one both loaders write into.
            this._fileItems = new ObservableCollection<NoticeDownloadItemModel>();
            this._fileCount = 0;
            this._document = new FlowDocument();
        }
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            this.ReplyCommand = new RelayCommand(Relay);
            this.OpenThirdNoticeCommand = new RelayCommand(OpenThirdNotice);
        }

        #endregion

        #region Public Method
        /// <summary>
        /// 加载通知信息
        /// </summary>
        /// <param name="model"></param>
        public void LoadNoticeMessage(IChatMessageModel model)
        {
            this._chatModel = model;
            // The id -1 marks a third-party notice; a message with id 42, for example, goes to
            // LoadSelfNoticeMessage.
            if (model.id == -1)
            {
                LoadThirdNoticeMessage(model);
                return;
            }
            LoadSelfNoticeMessage(model);
        }
        /// <summary>
        /// 加载本系统通知
        /// </summary>
        /// <param name="model"></param>
        public void LoadSelfNoticeMessage(IChatMessageModel model)
        {
            this.IsThirdNotice = false;
            this.CanReplay = true;
            // Recipients are encoded in the ToUserNo field and parsed into organization and user
            // id lists; a missing list counts as empty.
            var noticeMessageData = JsonToObject.GetNOticeMessage(model.ToUserNo);
            var orgList = noticeMessageData.orgList ?? new List<string>();
            var userList = noticeMessageData.userList ?? new List<string>();

            var msgData = ChatProcess2.GetMessageData(model.Message);
            var sendNo = msgData.SendNo;
            // When the message data carries no sender number, the model's FromUserNo is used
            // instead, and Relay checks that value.
            if (string.IsNullOrEmpty(sendNo))
            {
                sendNo = model.FromUserNo;
            }
            this._sendNo = sendNo;
            this.SendName = msgData.SendName;
            this.Subject = model.Subject;

            // The text is split by RegexTextValue and rendered into the existing document object
            // rather than a new one, so Document keeps the same reference.
            var messageParserData = ChatProcess2.RegexTextValue(msgData.Content);
            ChatProcess2.DecodeBoradcast(this._document, messageParserData, PlainObject.Enum.SourceTerminalType.desktop);
            // DateTime.Parse throws if Mtime is not a parseable date; the display uses
            // DateFormat2.
            var sendTime = DateTime.Parse(model.Mtime);
            this.SendTime = sendTime.ToString(DateTimeUtil.DateFormat2);
            var receiveNames = new List<string>();
            // Organization names come before user names, and ids matching no node or user are
            // skipped. For example, orgs [o1, oX] and users [u1] with oX unknown give
            // "Dept1,UserA".
            if (orgList.Any())
            {
                var organInfo = OrganizationDataProxy.NodeLst;
                foreach (var organ in orgList)
                {
                    var node = organInfo.FirstOrDefault(m => m.id == organ);
                    if (node != null)
                    {
                        receiveNames.Add(node.nodeName);
                    }
                }
            }
            if (userList.Any())
            {
                foreach (var userNo in userList)
                {
                    var user = UserProxy.Instance.GetUserBy(userNo);
                    if (user != null)
                    {
                        receiveNames.Add(user.UserName);
                    }
                }
            }
            this.ReceiveNames = string.Join(",", receiveNames);
            if (msgData.Files != null)
            {
                // Items are appended to the existing list without clearing it, and FileCount is
                // taken from the list afterwards.
                foreach (File fileModel in msgData.Files)
                {
                    var fm = NoticeDownloadItemModel.CreateModel(fileModel);
                    this._fileItems.Add(fm);
                }
            }
            FileCount = this._fileItems.Count;
        }
        /// <summary>
        /// 加载第三方系统通知
        /// </summary>
        /// <param name="model"></param>
        public void LoadThirdNoticeMessage(IChatMessageModel model)
        {
            // Third-party notices cannot be replied to. IsThirdNotice is true only when the
            // message has a Url, which OpenThirdNotice needs.
            this.CanReplay = false;
            var msgData = ChatProcess2.GetMessageData<ThirdMessageData>(model.Message);
            this.IsThirdNotice = !string.IsNullOrEmpty(msgData.Url);
            this.SendName = msgData.SendName;
            this.Subject = model.Subject;
            // Third-party content is parsed with RegexAmarkValue instead of RegexTextValue;
            // attachments and FileCount are not touched by this loader.
            var regexValue = ChatProcess2.RegexAmarkValue(msgData.Content);
            ChatProcess2.DecodeBoradcast(this._document, regexValue, PlainObject.Enum.SourceTerminalType.desktop);
            this.SendTime = DateTime.Parse(model.Mtime).ToString(DateTimeUtil.DateFormat2);
            this.ReceiveNames = msgData.Recevier;
        }
        #endregion

        /// <summary>
        /// 打开第三方通知
        /// </summary>
        private void OpenThirdNotice()
        {
            // The message is parsed again from the kept model; without a Url nothing is opened.
            var msgData = ChatProcess2.GetMessageData<ThirdMessageData>(_chatModel.Message);
            if (string.IsNullOrEmpty(msgData.Url))
            {
                return;
            }
            // UrlToSource "0" opens the page with the current user's LoginName, and any other
            // value with ThirdUserNo.
            var thirdNo = msgData.UrlToSource.Equals("0")
                ? UserProxy.Instance.CurrentUser.LoginName
                : UserProxy.Instance.ThirdUserNo;
            V8Service.Instance.OpenPage(msgData.Url, thirdNo, msgData.SourceTerminal);
        }




        #region Command

        /// <summary>
        /// 回复
        /// </summary>
        private void Relay()
        {
            // Replying to oneself is refused, and so is replying to a sender the user list does
            // not know; otherwise an OpenChatWindow notification is sent with the sender number.
            if (_sendNo == UserProxy.Instance.CurrentUserNo)
            {
                ShowDialog("不能对自己回复", "提示");
                return;
            }
            var user = UserProxy.Instance.GetUserBy(_sendNo);
            if (user == null)
            {
                ShowDialog("用户不存在", "提示");
                return;
            }
            AppFacde.GetInstance().SendNotification("OpenChatWindow", _sendNo);
        }
        #endregion

        public override void Close()
        {
            base.Close();
        }
    }
}
