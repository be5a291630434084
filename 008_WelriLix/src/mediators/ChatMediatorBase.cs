/*
 * Drives one conversation's chat window and is shared by single, group and discussion chats. The
 * constructor keeps the target and a ChatMessage helper. InitUI wires the controls, subscribes to
 * Messenger for new messages, send receipts and file resends, sets up file sending, shows cached
 * messages and fills the quick-reply menu. Messages this user sends are tracked in
 * _sendingDecoders from the moment they are displayed until their receipt arrives. Derived classes
 * choose the chat type and the file rules through virtual methods. Dispose undoes the Messenger
 * subscriptions, the file-send hook and the history mediator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MessageParam;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.ViewModels;
using AgsMessageType = agsXMPP.protocol.client.MessageType;

namespace WelriLix.mediators
{
    /// <summary>
    /// 聊天窗口（单聊、群、讨论组）的调停者基类：初始化窗口的输入、显示、字体、表情、图片、截图和快捷键，
    /// 发送消息，显示缓存中的消息（打开时的未读和历史、之后收到的），发送状态，历史消息
    /// </summary>
    public abstract class ChatMediatorBase : PopUpMangerMediator
    {
        /// <summary>
        /// 会话对象：用户编号或群名
        /// </summary>
        protected string _targetID;

        /// <summary>
        /// This class never assigns the flag. It picks groupchat or chat when sending and Group or
        /// P2P for image uploads. It is also passed to ChatMessage.Init, the file-send list and, by
        /// reference, the history mediator.
        /// </summary>
        protected bool _isGroupChat;

        /// <summary>
        /// This is null when the window does not implement the interface. Every UI step here
        /// dereferences it, so the window must implement IChatWindowCommonElement.
        /// </summary>
        protected IChatWindowCommonElement chatWindow;

        protected XMPPServerProxy _xmppserverpx;

        protected UserProxy _userProxy;

        /// <summary>
        /// Created in the constructor but wired to the controls only in InitUI. It hands sends,
        /// offline checks and system prompts back to this mediator.
        /// </summary>
        private readonly ChatMessage _chatMessage;

        /// <summary>
        /// 发出的消息的显示（消息ID → 显示），用于更新发送状态
        /// </summary>
        private readonly Dictionary<string, RichTextboxDecoder> _sendingDecoders = new Dictionary<string, RichTextboxDecoder>();

        /// <summary>
        /// The proxies are the shared singleton instances. No control is touched here; that waits
        /// for InitUI.
        /// </summary>
        protected ChatMediatorBase(string key, Window ui, string targetId)
            : base(key, ui)
        {
            _targetID = targetId;
            chatWindow = ui as IChatWindowCommonElement;
            _xmppserverpx = XMPPServerProxy.Instance;
            _userProxy = UserProxy.Instance;
            _chatMessage = new ChatMessage(this, targetId);
        }

        /// <summary>
        /// 本窗口接收文件的标识
        /// </summary>
        public string FileReceiveKey
        {
            get { return _chatMessage.FileReceiveKey; }
        }

        /// <summary>
        /// 历史消息
        /// </summary>
        protected ChatHistoryMessageMediator HistoryMediator { get; private set; }

        /// <summary>
        /// 发送时的消息类型（单聊、群聊...）
        /// </summary>
        protected virtual ChatType GetCurChatType()
        {
            // SendMessage passes this value by reference to ChatProcess2.EncodeMessage, which can
            // change it before sending.
            return ChatType.Single;
        }

        /// <summary>
        /// 是否可以在线传文件
        /// </summary>
        protected virtual bool CheckIsFileTransfer()
        {
            // Unless a derived class overrides this, SendFiles passes false to
            // FileSendViewModel.SendFile.
            return false;
        }

        /// <summary>
        /// 文件发送列表
        /// </summary>
        private FileSendViewModel _fileSendViewModel;

        /// <summary>
        /// 文件发送列表和发送文件按钮
        /// </summary>
        protected virtual void RegistFileTransfer()
        {
            _fileSendViewModel = new FileSendViewModel(this, _targetID, _isGroupChat);
            chatWindow.FileSendListView.ItemsSource = _fileSendViewModel.FileSendItems;
            // Dispose unhooks this handler only when _fileSendViewModel exists, which happens only
            // after this method has run.
            chatWindow.BtnSendFile.Click += BtnSendFileOnClick;
            // 聊天记录里发送失败的文件点了重新发送（ChatProcess2.FileReSend）
            Messenger.Default.Register<FileReSendMessageParam>(this, MessengerTokenEnum.FileReSendMsg, ReSendFile);
        }

        protected override void RegistSubMediator()
        {
            base.RegistSubMediator();
            // Created after the base sub-mediators. The target and the group flag are passed by
            // reference. The mediator is registered with the facade so it receives its own
            // notifications until Dispose removes it.
            HistoryMediator = new ChatHistoryMessageMediator(this, chatWindow, ref _targetID, ref _isGroupChat);
            _facde.RegistMediator(HistoryMediator);
        }

        protected override void InitUI()
        {
            base.InitUI();
            // The controls are wired before ShowCacheMessage renders into ViewMessgeBox.
            _chatMessage.Init(_viewUI as Window, chatWindow, _isGroupChat);
            // Both handlers are registered before the cache is read, so any message arriving after
            // this point reaches ReceiveMessage. Dispose removes both with Unregister(this).
            Messenger.Default.Register<IChatMessageModel>(this, MessengerTokenEnum.ReceiveMessage, ReceiveMessage);
            Messenger.Default.Register<MessageReceiptEventArgs>(this, MessengerTokenEnum.UPDATE_MESSAGE_STATUS, UpdateMessageStatus);
            RegistFileTransfer();
            ShowCacheMessage();
            // The mode is set once here. FillQuickReply also runs again from RefreshUI on every
            // quick-reply add, update or delete.
            chatWindow.SbQuickReply.Mode = SplitButtonMode.Dropdown;
            FillQuickReply();
        }

        /// <summary>
        /// 快捷回复的增、改、删（MessageReplyProxy）
        /// </summary>
        private static readonly string[] QuickReplyChanges = { MessageReplyProxy.QUICKREPLY_ADD, MessageReplyProxy.QUICKREPLY_UPDATE, MessageReplyProxy.QUICKREPLY_DELETE };

        /// <summary>
        /// 快捷回复菜单：点击一条即发送，最后一项打开设置的快捷回复页
        /// </summary>
        private void FillQuickReply()
        {
            var items = chatWindow.SbQuickReply.Items;
            // The menu is cleared first, so a refill rebuilds the list instead of appending
            // duplicates.
            items.Clear();
            // GetProxy returns null when QUICKREPLY was never registered, and the cast result is
            // used directly. The proxy must therefore be registered before any chat window opens.
            foreach (messageReplyModel reply in ((MessageReplyProxy)_facde.GetProxy(MessageReplyProxy.QUICKREPLY)).GetAllModel())
            {
                var item = new MenuItem { Header = reply.Message };
                // A foreach variable is fresh on each iteration, so each item sends its own reply
                // text.
                item.Click += (sender, e) => _chatMessage.SendMethod(reply.Message);
                items.Add(item);
            }
            var set = new MenuItem { Header = "设置快捷回复..." };
            set.Click += (sender, e) => SendNotification(MessageReplyProxy.QUICKREPLY_MAIN_NAVIGATION);
            items.Add(set);
        }

        public override void Dispose()
        {
            // Removes every Messenger registration that uses this mediator as recipient:
            // ReceiveMessage, UPDATE_MESSAGE_STATUS and FileReSendMsg.
            Messenger.Default.Unregister(this);
            if (_fileSendViewModel != null)
            {
                chatWindow.BtnSendFile.Click -= BtnSendFileOnClick;
                _fileSendViewModel.Cleanup();
            }
            if (HistoryMediator != null && _facde != null)
            {
                // The history mediator is removed from the facade before it is disposed, so no
                // notification reaches it afterwards. Clearing the property makes a second Dispose
                // skip this block.
                _facde.RemoveMediator(HistoryMediator.Key);
                HistoryMediator.Dispose();
                HistoryMediator = null;
            }
            // Base disposal runs last, after this class's own hooks are released.
            base.Dispose();
        }

        #region 显示消息

        /// <summary>
        /// 打开窗口时显示缓存中的历史消息和未读消息
        /// </summary>
        private void ShowCacheMessage()
        {
            // When there is no cache entry for the target, nothing is shown and no background read
            // starts.
            MessageCacheInfo cache = MessageCatcheProxy.Instance.GetMessageCache(_targetID);
            if (cache == null)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                // The result holds two lists that are shown in order: all of list 0, then all of
                // list 1.
                var messages = cache.ReadHistoryMessage();
                // Tells Messenger subscribers that this target's cache has been read.
                Messenger.Default.Send(_targetID, MessengerTokenEnum.MessageCacheUpdate);
                return messages[0].Concat(messages[1]).ToList();
            }).ContinueWith(task =>
            {
                // A failed read is logged and nothing is shown. task.Result is read only after
                // this check, because on a faulted task it would throw.
                if (task.Exception != null)
                {
                    LogHelper.WriteLog(GetType(), "读取缓存消息失败：" + task.Exception);
                    return;
                }
                // The continuation runs off the UI thread, so the display is queued onto the
                // window's dispatcher.
                _viewUI.Dispatcher.BeginInvoke(new Action(() => ShowMessages(task.Result)));
            });
        }

        /// <summary>
        /// 缓存中有了本会话的消息（收到的或发出的）：读出并显示
        /// </summary>
        private void ReceiveMessage(IChatMessageModel model)
        {
            // Notice models count as having no target, so they pass only when _targetID is null.
            // Every other model must match this window's target exactly.
            string targetId = model is noticeMessageModel ? null : model.TargetId;
            if (targetId != _targetID)
            {
                return;
            }
            _viewUI.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The model that arrived is not displayed directly. Instead, the cache is read
                // again for this target and whatever it returns is shown.
                ShowMessages(MessageCatcheProxy.Instance.ReadMessage(_targetID));
            }));
        }

        private void ShowMessages(List<IChatMessageModel> models)
        {
            // For an empty list nothing is decoded and the view does not scroll.
            if (!models.Any())
            {
                return;
            }
            foreach (IChatMessageModel model in models)
            {
                // A null decoder means nothing was rendered for this model. It is skipped, and it
                // is neither tracked nor checked for a shake.
                RichTextboxDecoder decoder = ChatProcess2.Decode(model, chatWindow.ViewMessgeBox, FileReceiveKey);
                if (decoder == null)
                {
                    continue;
                }
                // Only this user's messages that carry an ID are tracked, keyed by MsgId, so
                // UpdateMessageStatus can mark them later. A repeated ID replaces the earlier
                // display.
                if (model.MessageType == ChatMesType.SendMeg && !string.IsNullOrEmpty(model.MsgId))
                {
                    _sendingDecoders[model.MsgId] = decoder;
                }
                else if (ChatProcess2.IsShake(model.Message))
                {
                    // A shake is checked only for messages that are not tracked as this user's
                    // sends.
                    ShakeWindow();
                }
            }
            // The view scrolls once after the whole batch, not once per message.
            chatWindow.ViewMessgeBox.ScrollToEnd();
        }

        /// <summary>
        /// 发出消息的服务器回执或发送失败
        /// </summary>
        private void UpdateMessageStatus(MessageReceiptEventArgs e)
        {
            RichTextboxDecoder decoder;
            // Every chat window receives the receipt message. Receipts without an ID, or for a
            // message this window did not display, are ignored.
            if (e.MsgId == null || !_sendingDecoders.TryGetValue(e.MsgId, out decoder))
            {
                return;
            }
            _viewUI.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Any status other than Success is shown as a timeout.
                if (e.SendStatus == MessageSendStatus.Success)
                {
                    decoder.SetSendCompleted(true);
                }
                else
                {
                    decoder.SetSendTimeOut();
                }
                // The entry is removed after the update, so a later receipt with the same ID is
                // ignored.
                _sendingDecoders.Remove(e.MsgId);
            }));
        }

        /// <summary>
        /// 收到窗口抖动时抖动窗口
        /// </summary>
        private void ShakeWindow()
        {
            Window window = _viewUI as Window;
            // Minimized or maximized windows are not moved.
            if (window == null || window.WindowState != WindowState.Normal)
            {
                return;
            }
            double left = window.Left;
            int step = 0;
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(30) };
            timer.Tick += (sender, e) =>
            {
                step++;
                // Trace: step 1 moves to left-6, step 2 to left+6, and so on until step 11 at
                // left-6. Step 12 restores the saved left and stops the timer, about 360 ms after
                // the start.
                window.Left = step >= 12 ? left : left + (step % 2 == 0 ? 6 : -6);
                if (step >= 12)
                {
                    timer.Stop();
                }
            };
            timer.Start();
        }

        /// <summary>
        /// 显示系统提示
        /// </summary>
        public void WriteMessage(string sysmsg, ResponseStatus status)
        {
            // Queued on the dispatcher, so the method can be called from any thread.
            _viewUI.Dispatcher.BeginInvoke(new Action(() =>
            {
                ChatProcess2.DecodeSystemMessage(sysmsg, chatWindow.ViewMessgeBox, status);
                chatWindow.ViewMessgeBox.ScrollToEnd();
            }));
        }

        #endregion

        #region 发送消息

        /// <summary>
        /// 发送消息：先上传其中的图片，图片上传失败时消息记为发送失败
        /// </summary>
        public void SendMessage(params MessageParserData[] datas)
        {
            ChatType chatType = GetCurChatType();
            // The corrected list feeds both the encoded text and the image list, so the two stay
            // consistent.
            List<MessageParserData> sendDatas = CopyDataHelper.CorrectSendData(datas).ToList();
            string message = ChatProcess2.EncodeMessage(ref chatType, sendDatas);
            // With no image parts this list is empty, and UploadImages then returns true without
            // uploading.
            List<Imagevo> images = sendDatas.Where(d => d.MessageParserType == MessageParserType.Image).Select(d => d.Imagevo).ToList();
            AgsMessageType msgType = _isGroupChat ? AgsMessageType.groupchat : AgsMessageType.chat;
            // The send runs on a background task, and UploadImages is handed to the proxy as a
            // callback together with the encoded text.
            Task.Factory.StartNew(() =>
            {
                _xmppserverpx.SendMessage(message, _targetID, msgType, false, () => UploadImages(images));
            });
        }

        /// <summary>
        /// Uploads with the login user's name and password and with the file server address and
        /// port from local settings, then returns the upload's bool result.
        /// </summary>
        private bool UploadImages(List<Imagevo> images)
        {
            if (!images.Any())
            {
                return true;
            }
            var setting = LocalSettingProxy.GetInstance();
            var user = _xmppserverpx.GetLoginUser();
            // int.Parse throws FormatException when the port setting is not a whole number.
            // _isGroupChat picks Group or P2P.
            var task = PostImage.UploadFile(images, _targetID, _isGroupChat ? FileUserType.Group : FileUserType.P2P,
                WelriLix.PlainObject.Enum.FileType.Image, user.UserName, user.PassWord,
                setting.FileTranslateAddress, int.Parse(setting.FileTranslatePort));
            task.Start();
            // Result blocks the calling thread until the upload ends and rethrows any failure
            // wrapped in an AggregateException.
            return task.Result;
        }

        /// <summary>
        /// 离线时不能发送
        /// </summary>
        protected bool GetUserIsOffLine()
        {
            // ChatMessage uses this for its offline check: the user counts as offline whenever the
            // XMPP proxy reports no connection.
            return !_xmppserverpx.IsConnected();
        }


        /// <summary>
        /// 发送消息；isFail：重新发送时消息已显示，不再发送
        /// </summary>
        public void SendMessage(bool isFail, params MessageParserData[] datas)
        {
            if (isFail)
            {
                return;
            }
            SendMessage(datas);
        }

        #endregion

        #region 文件

        /// <summary>
        /// 发送文件前的检查
        /// </summary>
        protected virtual bool CheckIsSendFile(string[] files)
        {
            // The base rule only needs at least one path. A null or empty array stops SendFiles
            // before anything reaches the file-send list.
            return files != null && files.Length > 0;
        }

        /// <summary>
        /// 选择文件发送：可以在线传文件时大文件在线发送，其余离线发送
        /// </summary>
        private void BtnSendFileOnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Title = "请选择要发送的文件", Multiselect = true };
            // ShowDialog returns bool?, so only an explicit true sends. Cancel or null does
            // nothing.
            if (dialog.ShowDialog() == true)
            {
                SendFiles(dialog.FileNames);
            }
        }

        /// <summary>
        /// 重新发送本会话的文件（消息来自后台线程）：按路径重新上传，或再发记录里的文件消息
        /// </summary>
        private void ReSendFile(FileReSendMessageParam param)
        {
            // Every chat window receives the resend message, and only the window for the matching
            // target acts on it.
            if (param.TargetId != _targetID)
            {
                return;
            }
            if (!param.IsNeedSendFile)
            {
                // Invoke makes the background sender wait until the recorded file message has been
                // sent again. isFail is false, so SendMessage really sends.
                _viewUI.Dispatcher.Invoke(new Action(() => SendMessage(false, CopyDataHelper.GetFileDecode(param.Filevo))));
                return;
            }
            // A file that needs uploading again goes through the same checks and list as a file
            // picked in the dialog.
            _viewUI.Dispatcher.Invoke(new Action(() => SendFiles(new[] { param.FilePath })));
        }

        private void SendFiles(string[] files)
        {
            if (!CheckIsSendFile(files))
            {
                return;
            }
            // The panel is shown only when the list accepted the files. RefreshUI hides it again
            // on CHANGE_CHAT_WINDOW_SISE.
            if (_fileSendViewModel.SendFile(new List<string>(files), CheckIsFileTransfer()))
            {
                chatWindow.SendFileDockPanel.Visibility = Visibility.Visible;
            }
        }

        public override List<string> LstNotification()
        {
            // Extends the base list. When the mediator is registered, AppFacde subscribes it to
            // each name, with duplicates removed.
            List<string> lst = base.LstNotification();
            lst.Add(LocalCmdType.CHANGE_CHAT_WINDOW_SISE);
            lst.Add(LocalCmdType.CHANGE_FONTSTYLE);
            lst.Add(LocalCmdType.CHANGE_SENDSHORTCUTKEY);
            lst.Add(LocalCmdType.CHANGE_SENDSHORTCUTKEY_SET);
            lst.AddRange(QuickReplyChanges);
            return lst;
        }

        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);
            // Any of the three quick-reply names rebuilds the menu.
            if (QuickReplyChanges.Contains(action.GetNotificationType()))
            {
                FillQuickReply();
            }
            // 别的会话窗口改了字体：本窗口的字体栏跟着改（发出改动的窗口按Key忽略）
            var font = action.GetBody() as FontStyleChangedEventArgs;
            // Needs both the right name and a FontStyleChangedEventArgs body. A body of any other
            // type is ignored.
            if (action.GetNotificationType() == LocalCmdType.CHANGE_FONTSTYLE && font != null)
            {
                chatWindow.FontColumn.LoadFontStyleSettings(font.FontStyleInfo, font.FontChangedType, font.Key);
            }
            // 别的会话窗口或设置改了发送热键：本窗口跟着改
            if (action.GetNotificationType() == LocalCmdType.CHANGE_SENDSHORTCUTKEY || action.GetNotificationType() == LocalCmdType.CHANGE_SENDSHORTCUTKEY_SET)
            {
                // Only the send menu icons are refreshed here.
                _chatMessage.RefreshSendMenuIcon();
            }
            // 文件都发送完了：收起发送列表
            var args = action.GetBody() as ChangeChatWindowSizeArgs;
            // All four conditions must hold, so a notice for another conversation or another page
            // state leaves this window unchanged.
            if (action.GetNotificationType() == LocalCmdType.CHANGE_CHAT_WINDOW_SISE && args != null && args.targetId == _targetID && args.pageState == PageState.隐藏文件发送列表)
            {
                chatWindow.SendFileDockPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 在线文件握手：发送方的请求（Type 1）或接收方的应答（Type 2），不进聊天记录
        /// </summary>
        public static void SendOnLineFileHandShage(OnLineFileVo fileVo, string toUserNo)
        {
            // Static because the handshake is not tied to an open window. It uses the singleton
            // proxy and passes no upload callback.
            string message = ChatProcess2.EncodeMessage(ChatType.OnlineFile, CopyDataHelper.GetOnLineFileHandShakeDecode(fileVo));
            XMPPServerProxy.Instance.SendMessage(message, toUserNo, AgsMessageType.chat, true, null);
        }

        /// <summary>
        /// 文件接收完成后给发送方的回执
        /// </summary>
        public static void SendFileReceiptMessage(Filevo filevo, string fromNo, string toUserNo)
        {
            string message = ChatProcess2.EncodeMessage(ChatType.FileStatus, CopyDataHelper.GetFileReceiptDecode(filevo));
            // The receipt is addressed to fromNo and, like the handshake, is encoded with its own
            // chat type and sent without a callback.
            XMPPServerProxy.Instance.SendMessage(message, fromNo, AgsMessageType.chat, true, null);
        }

        /// <summary>
        /// 自己发出的在线文件（或未发出的离线文件）记入本会话：缓存（窗口显示）和本地聊天记录
        /// </summary>
        public void SaveOnlineFile(OnLineFileVo fileVo, DateTime time)
        {
            // Built as a message this user sent, from the current user to the target. MsgId is a
            // new GUID in N format (32 hex digits, no hyphens), and Mtime uses a 24-hour clock
            // with seconds.
            IChatMessageModel model = new chatMessageModel()
            {
                FromUserNo = _userProxy.CurrentUserNo,
                ToUserNo = _targetID,
                MessageType = ChatMesType.SendMeg,
                Message = ChatProcess2.EncodeMessage(ChatType.OnlineFile, CopyDataHelper.GetOnLineFileHandShakeDecode(fileVo)),
                MsgId = Guid.NewGuid().ToString("N"),
                Mtime = time.ToString("yyyy-MM-dd HH:mm:ss")
            };
            // The model is written to the cache first, then to the local history store.
            MessageCatcheProxy.Instance.InCacheReadMessage(model);
            ChatHistoryHelper.Instance.InsertLocalMessage(model);
        }

        #endregion

        /// <summary>
        /// 窗口的输入、显示和工具栏（ChatMessageBase），发送和提示交回调停者
        /// </summary>
        private class ChatMessage : ChatMessageBase
        {
            /// <summary>
            /// Back reference through which the overrides below reach the mediator.
            /// </summary>
            private readonly ChatMediatorBase _mediator;

            public ChatMessage(ChatMediatorBase mediator, string targetId)
                : base(targetId)
            {
                _mediator = mediator;
            }

            public void Init(Window window, IChatWindowCommonElement element, bool isGroupChat)
            {
                // Sets ChatMessageBase's own flag, copied from the mediator's value when Init
                // runs.
                _isGroupChat = isGroupChat;
                InitWindow(window);
                InitMyMessageBox(element.MyMessageBox);
                InitViewMessageBox(element.ViewMessgeBox);
                // The font column is given the input box before InitFont receives the column.
                element.FontColumn.MyMessageBox = element.MyMessageBox;
                InitFont(element.Img_Font, element.FontColumn);
                InitFace(element.Img_Biaoqing);
                InitSendImage(element.Img_SendPic);
                InitScreenShot(element.ScreenShot);
                // A screenshot can start from the split button or from its menu item.
                InitScreenShot(element.Img_ScreenShot);
                InitScreenShotHide(element.Img_HideWin);
                RegisterScreenShotMessage();
                InitSendEnterMenuItem(element.SpEnterSendMenuItem);
                InitSendCtrlEnterMenuItem(element.SpCtrlEnterSendMenuItem);
                RegistSendShortKey();
                // Runs after both send menu items and the send shortcut are set up.
                RefreshSendMenuIcon();
                RegistCloseShortKey();
                InitSendMessageButton(element.SpSendMessage, element.SbQuickReply);
                // The close button closes the window directly.
                element.CloseButton.Click += (sender, e) => window.Close();
                BindingCutRtbCommand(element.MyMessageBox);
                BindingPastRtbCommand(element.MyMessageBox);
                // Copy is bound to both the input box and the display box.
                BindingCopyRtbCommand(element.MyMessageBox, element.ViewMessgeBox);
            }

            /// <summary>
            /// Each override passes the call to the mediator. Sends from the input box, system
            /// prompts and the offline check therefore use the mediator's logic.
            /// </summary>
            public override void WriteMessage(string sysmsg, ResponseStatus status)
            {
                _mediator.WriteMessage(sysmsg, status);
            }

            protected override bool GetUserIsOffLine()
            {
                return _mediator.GetUserIsOffLine();
            }

            public override void SendMessage(params MessageParserData[] datas)
            {
                _mediator.SendMessage(datas);
            }
        }
    }
}
