/*
 * Drives the broadcast-sending window and combines a body model with a receiver-selection model.
 * Send runs its checks in order: online state, at least one user or org, a non-blank subject,
 * non-blank content, and no attachment flagged as an error. Each failed check shows a dialog and
 * stops the send. Once all checks pass, it starts the attachment upload task in the background. On
 * success, it sends an XMPP broadcast whose body is JSON of ClientMessageData, records an analysis
 * entry and closes the window. On failure, it hides the loading indicator and asks the user to
 * resend.
 */
using WelriLix.ViewModels.Common;
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using System.Linq;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.proxys;
using WelriLix.Common.Receive;
using WelriLix.DataAccess.XMPP;
using WelriLix.Common.Request;
using Newtonsoft.Json;

namespace WelriLix.ViewModels.Notice
{
    public class NoticeSendViewModel : CommonModelBase
    {
        /// <summary>
        /// 广播执行单位
        /// </summary>
        public NoticeSendBodyControlModel BodyControlModel
        {
            get
            {
                return _bodyControlModel;
            }
            set
            {
                Set(() => BodyControlModel, ref _bodyControlModel, value);
            }
        }
        /// <summary>
        /// 接收者选择控件VM
        /// </summary>
        public NoticeReceviePersionControlModel ReceivePersionControlModel
        {
            get
            {
                return _receivePersionControlModel;
            }
            set
            {
                Set(() => ReceivePersionControlModel, ref _receivePersionControlModel, value);
            }
        }

        /// <summary>
        /// 发送广播Command
        /// </summary>
        public System.Windows.Input.ICommand SendCommand { get; set; }

        protected override void Initialize()
        {
            base.Initialize();

            _bodyControlModel = new NoticeSendBodyControlModel();
            _receivePersionControlModel = new NoticeReceviePersionControlModel();
        }


        protected override void RegisterEvent()
        {
            base.RegisterEvent();

            SendCommand = new RelayCommand(Send);
        }

        private void Send()
        {
            // Being offline blocks the send before recipients or content are examined.
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == WelriLix.PlainObject.Enum.UserState.Offline)
            {
                ShowDialog("您当前状态为离线，不能发送广播。", "提示");
                return;
            }

            List<string> userLst = new List<string>();
            List<string> organLst = new List<string>();
            // GetSelectPerson fills the two empty lists passed to it, with user ids in the first
            // and org ids in the second.
            _receivePersionControlModel.GetSelectPerson(userLst, organLst);

            // Selecting either users or orgs is enough, and only both lists being empty is
            // rejected.
            if (!userLst.Any() && !organLst.Any())
            {
                ShowDialog("请选择广播用户", "提示");
                return;
            }

            string subject = _bodyControlModel.NoticeSubject;
            // Subject and content are both required, even though the two checks show the same
            // message.
            if (string.IsNullOrWhiteSpace(subject))
            {
                ShowDialog("请输入广播标题或内容", "提示");
                return;
            }

            string bodyText = _bodyControlModel.NoticeContent;
            if (string.IsNullOrWhiteSpace(bodyText))
            {
                ShowDialog("请输入广播标题或内容", "提示");
                return;
            }

            if (_bodyControlModel.IsExistError())
            {
                ShowDialog("请先移除超过限制大小的文件", "提示");
                return;
            }

            // The loading indicator stays on while the upload runs, and the failure branch below
            // turns it off again.
            IsShowLoading = true;
            LoadingText = "发送中";

            // The continuation is attached before Start. Uploading and waiting happen off the UI
            // thread.
            var task = _bodyControlModel.UploadNoticeFile();
            task.ContinueWith((target) => 
            {
                // The continuation runs on a pool thread: the dialogs and Close go to the UI
                // thread themselves.
                var result = target.Result;
                if (!result.Key) //如果上传文件异常
                {
                    IsShowLoading = false;
                    ShowDialog("上传文件失败，请重新发送", "提示");
                    return;
                }

                // The subject, body and recipient lists were captured before the task started, so
                // edits made during the upload do not change what is sent.
                SendNoticeMessage(organLst, userLst, bodyText, subject, result.Value);
                ShowDialog("广播发送成功", "提示");
                Close();
            });
            task.Start();
        }

        private void SendNoticeMessage(List<string> orgList, 
            List<string> userList, string content, string subject, List<Filevo> files)
        {
            ClientMessageData clientMessageData = new ClientMessageData();
            clientMessageData.SendName = MyXmppObject.RegisterUser.UserNickName;
            // MsgType is the numeric value of ChatType.BroadCast, written as a string.
            clientMessageData.MsgType = ((int)ChatType.BroadCast).ToString();
            clientMessageData.Content = content;
            clientMessageData.SendNo = UserProxy.Instance.CurrentUserNo;
            // UploadNoticeFile returns null when there are no attachments, so an empty list is
            // substituted and Files is never null in the JSON.
            clientMessageData.Files = files == null ? new List<Filevo>() : files;

            BroadCastMessage broadCastMessage = new BroadCastMessage();
            broadCastMessage.subject = subject;
            // The whole ClientMessageData object travels as a JSON string in the broadcast body,
            // while the subject and recipients sit in their own fields.
            broadCastMessage.body = JsonConvert.SerializeObject(clientMessageData);
            broadCastMessage.jBroadCast = new JsonBroadCast();
            broadCastMessage.jBroadCast.userList = userList == null ? new List<string>() : userList;
            broadCastMessage.jBroadCast.orgList = orgList == null ? new List<string>() : orgList;

            XMPPServerProxy.Instance.SendMessage(broadCastMessage, true);

            //发送统计
            List<WelriLix.Common.Common.AnalysisMessageType> sendTypes = new List<WelriLix.Common.Common.AnalysisMessageType>();
            // The analysis record always includes String and adds File only when attachments were
            // sent.
            sendTypes.Add(WelriLix.Common.Common.AnalysisMessageType.String);
            if (clientMessageData.Files.Any())
            {
                sendTypes.Add(WelriLix.Common.Common.AnalysisMessageType.File);
            }
            XMPPServerProxy.Instance.SendAnalysisMessage("", WelriLix.Common.Common.AnalysisChatType.Broadcast, sendTypes.ToArray());
        }

        /// <summary>
        /// 设置需要广播的人
        /// </summary>
        /// <param name="argment"></param>
        public void SetNoticeUser(object argment)
        {
            // Any argument that is not a List<string> is ignored and leaves the current selection
            // unchanged.
            List<string> selectedLst = argment as List<string>;
            if (selectedLst == null)
                return;

            _receivePersionControlModel.SetNoticeUser(selectedLst);
        }


        private NoticeReceviePersionControlModel _receivePersionControlModel;

        private NoticeSendBodyControlModel _bodyControlModel;
    }
}
