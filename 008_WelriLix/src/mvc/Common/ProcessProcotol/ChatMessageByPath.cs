/*
 * Wires the controls of a WPF chat window to shared behavior: a font bar, screen capture, face and
 * image insertion, send and close shortcuts, clipboard commands, the input box and the right-click
 * menu of the history box. Font and shortcut choices are saved in AppInitProxy.Instance and
 * broadcast through AppFacde notifications. Sending flows from a shortcut, the send button or
 * SendMethod through CheckSendValidate into CopyDataHelper.ParserRichtextData and then to the
 * subclass's SendMessage, after which the input box is cleared. Subclasses supply WriteMessage,
 * GetUserIsOffLine and SendMessage. InitWindow, InitMyMessageBox, InitViewMessageBox,
 * RegistSendShortKey and both send menu initializers must run before the handlers that use those
 * fields fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Controls;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Enum;
using WelriLix.Common;
using agsXMPP.protocol.client;
using WelriLix.facd;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.proxys;
using agsXMPP;
using WelriLix.Common.Http;
using WelriLix.PlainObject;
using WelriLix.Common.Receive;
using CommonJson;

namespace WelriLix.mvc.Common.ProcessProcotol
{
    /// <summary>
    /// Holds the per-window state that the Init and Regist methods set up. Each handler reads those
    /// fields, so a handler runs safely only after its matching initializer.
    /// </summary>
    public abstract class ChatMessageBase
    {
        /// <summary>
        /// Each instance gets its own key: a new GUID in "N" format, which is 32 hex digits with no
        /// hyphens.
        /// </summary>
        public string FileReceiveKey = Guid.NewGuid().ToString("N");
        /// <summary>
        /// Passed to CopyDataHelper.ParserRichtextData as the target of every outgoing message.
        /// </summary>
        protected string _targetId;
        protected Boolean _isGroupChat;
        /// <summary>
        /// Set by InitWindow. The shortcut bindings and the screen-capture hide and restore all go
        /// through this window.
        /// </summary>
        protected System.Windows.Window _window;
        /// <summary>
        /// The history box, set by InitViewMessageBox. Its Document.Tag may carry the
        /// RichTextboxDecoder used for revoking.
        /// </summary>
        protected RichTextBox _viewMessgeBox;
        /// <summary>
        /// The input box, set by InitMyMessageBox. SendMethod reads, validates and clears it.
        /// </summary>
        protected RichTextBox _myMessageBox;
        /// <summary>
        /// Set only by RefreshSendMenuIcon. SendMessageBoxKeyEventHandle compares against it to
        /// decide whether plain Enter sends.
        /// </summary>
        private SendMessageKeyboardWay _sendMessageKeyWay;
        /// <summary>
        /// True from the moment this window starts a capture until ScreenShotCompleted restores the
        /// window.
        /// </summary>
        private Boolean _isScreenShoting;
        /// <summary>
        /// Set by SetScreenShotHideStatus. When true, the window is hidden before a capture.
        /// </summary>
        private Boolean _isHideWindowWhenScreenShot;

        private System.Windows.Input.CommandBinding cbSend;
        private System.Windows.Input.RoutedUICommand commandSend;
        private System.Windows.Input.KeyGesture keyEnter;
        private System.Windows.Input.KeyGesture keyCtrlEnter;
        private System.Windows.Input.KeyGesture keyAltS;
        /// <summary>
        /// Null until the first RefreshSendMenuIcon call, so that call never matches a stored value
        /// and always installs the gestures.
        /// </summary>
        private Boolean? _isSetEnter;

        private System.Windows.Input.KeyGesture keyAltC;
        private System.Windows.Input.RoutedUICommand commandClose;
        private System.Windows.Input.CommandBinding cbClose;

        /// <summary>
        /// Each binding is created once per Binding...RtbCommand call and the same object is added
        /// to every box passed in.
        /// </summary>
        private System.Windows.Input.CommandBinding copyBinding;
        private System.Windows.Input.CommandBinding cutBinding;
        private System.Windows.Input.CommandBinding pastBinding;

        /// <summary>
        /// The two menu items act as a pair: RefreshSendMenuIcon ticks one and clears the other.
        /// </summary>
        private MenuItem _sendEnterMenuItem;
        private MenuItem _sendCtrlEnterMenuItem;

        public ChatMessageBase()
        {

        }
        /// <summary>
        /// Stores the chat target only. Windows, boxes and shortcuts still have to be set up
        /// through the Init methods.
        /// </summary>
        public ChatMessageBase(String targetId)
        {
            this._targetId = targetId;
        }
        #region 初始化设置

        #region 字体出来
        /// <summary>
        /// Prepares the font bar and makes the font button toggle its visibility. Later style edits
        /// are saved to the shared settings and broadcast.
        /// </summary>
        public void InitFont(System.Windows.Controls.Button btnFont, FontStyleEx fontColumn)
        {
            // The stored settings are loaded before FontStyleChanged is subscribed, so loading the
            // initial style does not write back to the proxy or send a notification. The bar is
            // collapsed until 字体 is clicked, so its template is applied here for its parts.
            fontColumn.ApplyTemplate();
            fontColumn.LoadFontStyleSettings(GetDefaultFont());
            btnFont.Click += (sender, args) =>
            {
                // The button's Tag records the bar state, "1" when shown and "0" when hidden.
                if (fontColumn.Visibility == System.Windows.Visibility.Collapsed)
                {
                    fontColumn.Visibility = System.Windows.Visibility.Visible;
                    btnFont.Tag = "1";
                }
                else
                {
                    fontColumn.Visibility = System.Windows.Visibility.Collapsed;
                    btnFont.Tag = "0";
                }
            };
            fontColumn.FontStyleChanged += (sender, args) =>
                                               {
                                                   FontStyleChanged(args);
                                               };
        }

        /// <summary>
        /// Copies the six stored font settings into a new FontStyleInfo. Editing the result does
        /// not change the proxy.
        /// </summary>
        public static FontStyleInfo GetDefaultFont()
        {
            AppInitProxy proxy = AppInitProxy.Instance;
            FontStyleInfo font = new FontStyleInfo
            {
                FontFamily = proxy.FontFamily,
                FontSize = proxy.FontSize,
                Foreground = proxy.Foreground,
                IsBold = proxy.IsBold,
                IsItalic = proxy.IsItalic,
                IsUnderline = proxy.IsUnderline
            };
            return font;
        }

        /// <summary>
        /// Saves only the one property named by FontChangedType. A change type not listed in the
        /// switch leaves the proxy untouched.
        /// </summary>
        static void FontStyleChanged(FontStyleChangedEventArgs e)
        {
            AppInitProxy proxy = AppInitProxy.Instance;
            switch (e.FontChangedType)
            {
                case FontChangedType.FontFamily:
                    proxy.FontFamily = e.FontStyleInfo.FontFamily;
                    break;
                case FontChangedType.FontSize:
                    proxy.FontSize = e.FontStyleInfo.FontSize;
                    break;
                case FontChangedType.IsItalic:
                    proxy.IsItalic = e.FontStyleInfo.IsItalic;
                    break;
                case FontChangedType.IsUnderline:
                    proxy.IsUnderline = e.FontStyleInfo.IsUnderline;
                    break;
                case FontChangedType.Foreground:
                    proxy.Foreground = e.FontStyleInfo.Foreground;
                    break;
                case FontChangedType.IsBold:
                    proxy.IsBold = e.FontStyleInfo.IsBold;
                    break;
            }

            // Sent for every change, including types the switch skipped, so listeners receive the
            // full event args.
            AppFacde.GetInstance().SendNotification("ChangeFontStyle", e);
        }
        #endregion
        #region 截屏
        /// <summary>
        /// Both overloads only attach a click handler. Each click goes through the private
        /// InitScreenShot, so hiding and the capture flag apply the same way.
        /// </summary>
        public void InitScreenShot(System.Windows.Controls.Primitives.ButtonBase btn)
        {

            btn.Click += (sender, args) =>
                             {
                                 InitScreenShot();
                             };
        }

        public void InitScreenShot(MenuItem menuItem)
        {
            menuItem.Click += (sender, args) =>
                                  {
                                      InitScreenShot();
                                  };
        }
        /// <summary>
        /// Must be called for ScreenShotCompleted to run. Every registered window receives each
        /// captured image, which is why ScreenShotCompleted checks its own flags.
        /// </summary>
        public void RegisterScreenShotMessage()
        {
            Messenger.Default.Register<System.Drawing.Image>(this, MessengerTokenEnum.ScreenShotCompleted,
                                                             ScreenShotCompleted);
        }
        /// <summary>
        /// Hides the window first when that option is on, then marks this window as the one that
        /// started the capture before requesting it.
        /// </summary>
        void InitScreenShot()
        {
            if (_isHideWindowWhenScreenShot)
            {
                _window.Hide();
            }
            _isScreenShoting = true;
            ScreenShot();
        }
        /// <summary>
        /// The menu item's Icon doubles as the stored state. An empty icon means the option is off,
        /// so a click turns it on. For example, an icon of "  √" trims to non-empty, giving
        /// "false", which clears the icon and stops hiding.
        /// </summary>
        public void InitScreenShotHide(MenuItem menuItem)
        {
            menuItem.Click += (sender, args) =>
            {
                string flag = "true";
                AppInitProxy proxy = AppInitProxy.Instance;
                if (string.IsNullOrEmpty((menuItem.Icon + "").Trim()))
                {
                    flag = "true";
                }
                else
                {
                    flag = "false";
                }
                // The choice is saved as an app parameter and then broadcast, so it takes effect
                // both here and for any listeners.
                proxy.SetAppParameter("CutWindowsHideForms".Trim(), flag.Trim());
                SetScreenShotHideStatus(menuItem, flag);
                AppFacde.GetInstance().SendNotification("_cutWindowShideFroms", flag.Trim());
            };
        }
        /// <summary>
        /// Only the exact string "true" enables hiding. Any other value, including "True", disables
        /// it and clears the tick.
        /// </summary>
        public void SetScreenShotHideStatus(MenuItem menuItem, string flag)
        {
            _isHideWindowWhenScreenShot = flag == "true";
            menuItem.Icon = flag == "true" ? "  √" : "";
        }
        /// <summary>
        /// The request is sent from a thread-pool thread after a 200 ms pause, so the caller
        /// returns at once and the notification is not raised on the UI thread.
        /// </summary>
        public void ScreenShot()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(m =>
                                                              {
                                                                  System.Threading.Thread.Sleep(200);
                                                                  AppFacde.GetInstance().SendNotification("_screenShot", null);
                                                              });
        }
        /// <summary>
        /// Only the window that started the capture, or the currently active window, pastes into
        /// its input box. The image argument is checked only for null; the inserted content comes
        /// from CopyDataHelper.PasteRichtextBox.
        /// </summary>
        public void ScreenShotCompleted(System.Drawing.Image img)
        {
            if (_isScreenShoting || _window.IsActive)
            {
                if (img != null)
                {
                    CopyDataHelper.PasteRichtextBox(_myMessageBox);
                }
            }
            // Only the initiating window is brought back and its flag reset. Other windows that
            // received the message keep their state.
            if (_isScreenShoting)
            {
                _window.Activate();
                _window.Show();
                _isScreenShoting = false;
            }
        }

        #endregion

        #region 用户表情选择
        /// <summary>
        /// 用户表情选择
        /// </summary>
        /// <param name="img"></param>
        public void InitFace(ImageExt img)
        {
            // Each face the picker selects is inserted into the input box through InsertFace.
            img.selectImageHandler += (sender, args) =>
                                       {
                                           InsertFace(args);
                                       };
        }
        void InsertFace(SelectImageEventArgs arg)
        {
            // Passes both the face id and its file path, so the inserted element keeps the id
            // along with the picture.
            CopyDataHelper.InsertFaceEx(_myMessageBox, arg.Id, arg.FacePath);
        }
        #endregion
        #region 图片
        public void InitSendImage(System.Windows.Controls.Button btn)
        {
            btn.Click += (sender, args) =>
                             {
                                 InsertImage();
                             };
        }
        /// <summary>
        /// Lets the user pick one image and inserts it into the input box. A dialog closed without
        /// choosing returns null or false and nothing happens.
        /// </summary>
        public void InsertImage()
        {
            Microsoft.Win32.OpenFileDialog sf = new Microsoft.Win32.OpenFileDialog();
            sf.Title = "请选择要发送的图片";
            sf.Filter = "图像文件(*.bmp;*.gif;*.jpg;*.jpeg;*.png)|*.bmp;*.gif;*.jpg;*.jpeg;*.png";
            sf.Multiselect = false;
            var b = sf.ShowDialog();
            if (!b.HasValue)
            {
                return;
            }
            if (!b.Value)
            {
                return;
            }
            var path = sf.FileName;
            var length = IoHelper.GetAllFileTotalLength(new List<string>() { path });
            // The limit is 30 * 1024 * 1024 = 31,457,280 bytes. A larger file is reported as a
            // warning and is not inserted.
            if (length > 30 * 1024 * 1024)
            {
                //图片大小超过标准的提示
                ShowMaxImageLimited(30 * 1024 * 1024);
                return;
            }
            CopyDataHelper.InsertImageEx(_myMessageBox, sf.FileName);
        }
        /// <summary>
        /// Formats the byte limit with HttpHelper.GetByteSizeStr and shows it through the
        /// subclass's WriteMessage as a warning.
        /// </summary>
        private void ShowMaxImageLimited(long length)
        {
            String strValue = String.Format("您发送的图片大小超过{0}，不能添加发送。", HttpHelper.GetByteSizeStr(length));
            WriteMessage(strValue, ResponseStatus.警告);
        }
        #endregion
        #endregion
        #region 界面快捷键设置
        /// <summary>
        /// 注册快捷键-发送消息
        /// </summary>
        public void RegistSendShortKey()
        {
            // Creates all three gestures, but none is attached to commandSend here.
            // RefreshSendMenuIcon attaches Alt+S plus either Enter or Ctrl+Enter, so it must run
            // after this method.
            keyAltS = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.S, System.Windows.Input.ModifierKeys.Alt);
            keyEnter = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Return);
            keyCtrlEnter = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Return, System.Windows.Input.ModifierKeys.Control);
            //RichTextBox发送绑定
            commandSend = new System.Windows.Input.RoutedUICommand();
            cbSend = new System.Windows.Input.CommandBinding(commandSend);
            cbSend.CanExecute += CbSend_CanExecute;
            cbSend.Executed += CbSend_Executed;
            // Bound on the window, so the send gestures work whichever element inside the window
            // has focus.
            _window.CommandBindings.Add(cbSend);
        }

        /// <summary>
        /// Uses neither argument, which lets SendMessageBoxKeyEventHandle call it with nulls.
        /// </summary>
        void CbSend_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            SendMethod();
            _myMessageBox.Focus();          
        }
        /// <summary>
        /// Sending is always allowed at the command level. CheckSendValidate does the real gating
        /// inside SendMethod.
        /// </summary>
        void CbSend_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// 更新发送消息的菜单图标
        /// </summary>
        public void RefreshSendMenuIcon()
        {
            // Requires RegistSendShortKey and both send menu initializers to have run, since it
            // uses commandSend and both menu items.
            Boolean isSendEnter = AppInitProxy.Instance.IsSendEnter;
            // Nothing changes when the stored setting matches what was last applied.
            if (_isSetEnter == isSendEnter)
            {
                return;
            }
            _isSetEnter = isSendEnter;
            // Alt+S is re-added every time, so it sends in both modes. Only the Enter variant
            // switches.
            commandSend.InputGestures.Clear();
            commandSend.InputGestures.Add(keyAltS);
            if (isSendEnter)
            {
                this._sendMessageKeyWay = SendMessageKeyboardWay.enter发送;
                commandSend.InputGestures.Add(keyEnter);
                _sendCtrlEnterMenuItem.Icon = "";
                _sendEnterMenuItem.Icon = "  √";
            }
            else
            {
                this._sendMessageKeyWay = SendMessageKeyboardWay.ctrlEnter发送;
                commandSend.InputGestures.Add(keyCtrlEnter);
                _sendCtrlEnterMenuItem.Icon = "  √";
                _sendEnterMenuItem.Icon = "";
            }
            // The items are IsCheckable, so a click ticks the clicked one; the other is unticked here.
            _sendEnterMenuItem.IsChecked = isSendEnter;
            _sendCtrlEnterMenuItem.IsChecked = !isSendEnter;
        }

        /// <summary>
        /// Runs on the input box's PreviewKeyDown, so it sees Return before the box handles it.
        /// Shift+Enter always inserts a line break. In Enter mode, plain Enter sends and Ctrl+Enter
        /// inserts a break. In Ctrl+Enter mode the key is left unhandled here, so Ctrl+Enter
        /// reaches the window's send gesture and plain Enter gets the box's default behavior.
        /// </summary>
        private void SendMessageBoxKeyEventHandle(System.Windows.Input.KeyEventArgs e)
        {
            //键盘的Key为Return（键盘的回车键）时响应发送信息
            if (e.Key != System.Windows.Input.Key.Return)
            {
                return;
            }
            //如果是（shift+enter）时为换行信息
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
            {
                e.Handled = true;
                _myMessageBox.Focus();
                // InsertParagraphBreak returns the position after the new break. Assigning it
                // moves the caret onto the new line.
                _myMessageBox.CaretPosition = _myMessageBox.CaretPosition.InsertParagraphBreak();
                return;
            }
            //否则判断是否是和发送消息的快捷键方式相同  
            if (_sendMessageKeyWay == SendMessageKeyboardWay.enter发送)
            {
                if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) != System.Windows.Input.ModifierKeys.Control)
                {
                    e.Handled = true;
                    // Marked handled first, so the Return does not also reach the box as a line
                    // break.
                    CbSend_Executed(null, null);
                }
                else
                {
                    e.Handled = true;
                    _myMessageBox.Focus();
                    _myMessageBox.CaretPosition = _myMessageBox.CaretPosition.InsertParagraphBreak();
                }
            }
        }
        /// <summary>
        /// 注册快捷键设置
        /// </summary>
        public void RegistCloseShortKey()
        {

            // Esc and Alt+C both close the window. Requires InitWindow to have run.
            commandClose = new System.Windows.Input.RoutedUICommand();
            //Alt+C快捷键
            keyAltC = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.C, System.Windows.Input.ModifierKeys.Alt);
            commandClose.InputGestures.Add(keyAltC);
            //esc键
            commandClose.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Escape));
            //绑定键盘消息处理
            cbClose = new System.Windows.Input.CommandBinding(commandClose);
            cbClose.Executed += Cb_Executed;
            cbClose.CanExecute += Cb_CanExecute;
            _window.CommandBindings.Add(cbClose);
        }

        /// <summary>
        /// Closing is always allowed.
        /// </summary>
        void Cb_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void Cb_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            _window.Close();
            e.Handled = true;
        }
        #endregion
        #region richtextbox 事件
        /// <summary>
        /// 绑定富本框切的指令
        /// </summary>
        /// <param name="rtbs"></param>
        public void BindingCutRtbCommand(params RichTextBox[] rtbs)
        {
            // The one binding object serves every box passed in. The handler tells the boxes apart
            // through its sender.
            cutBinding = new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Cut);
            cutBinding.Executed += Cut_Executed;
            foreach (var item in rtbs)
            {
                item.CommandBindings.Add(cutBinding);
            }
        }

        /// <summary>
        /// 绑定富本框粘贴的指令
        /// </summary>
        /// <param name="rtbs"></param>
        public void BindingPastRtbCommand(params RichTextBox[] rtbs)
        {
            // Routes Paste in each box to CopyDataHelper.PasteRichtextBox instead of the box's
            // built-in paste.
            pastBinding = new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Paste);
            pastBinding.Executed += Past_Executed;
            foreach (var item in rtbs)
            {
                item.CommandBindings.Add(pastBinding);
            }
        }

        /// <summary>
        /// 绑定富本框复制的指令
        /// </summary>
        /// <param name="rtbs"></param>
        public void BindingCopyRtbCommand(params RichTextBox[] rtbs)
        {
            // Routes Copy in each box to CopyDataHelper.CopySelectData instead of the box's
            // built-in copy.
            copyBinding = new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Copy);
            copyBinding.Executed += Copy_Executed;
            foreach (var item in rtbs)
            {
                item.CommandBindings.Add(copyBinding);
            }
        }

        void Copy_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The sender is the box the binding was added to, so the copy comes from whichever box
            // raised the command.
            RichTextBox rtb = sender as RichTextBox;
            var imageDic = new CopyDataHelper();
            imageDic.CopySelectData(rtb);
        }

        void Past_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            CopyDataHelper.PasteRichtextBox(sender as RichTextBox);
        }
        /// <summary>
        /// Works like Copy_Executed but calls CutSelectData, which also takes the selection out of
        /// the box.
        /// </summary>
        void Cut_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            RichTextBox rtb = sender as RichTextBox;
            var imageDic = new CopyDataHelper();
            imageDic.CutSelectData(rtb);
        }
        #endregion
        #region richTextbox初始化
        /// <summary>
        /// Starts the input box empty and hooks its keys. Must run before any send path, since
        /// those paths read _myMessageBox.
        /// </summary>
        public void InitMyMessageBox(RichTextBox myMessageBox)
        {
            this._myMessageBox = myMessageBox;
            this._myMessageBox.Document.Blocks.Clear();
            this._myMessageBox.PreviewKeyDown += MyMessageBoxOnPreviewKeyDown;
        }

        private void MyMessageBoxOnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.SendMessageBoxKeyEventHandle(e);
        }
        #endregion
        #region 抽象类

        /// <summary>
        /// Shows a system line in the window with the given status. This class uses it for warnings
        /// from validation and the image size check.
        /// </summary>
        public abstract void WriteMessage(string sysmsg, ResponseStatus status);
        /// <summary>
        /// When this returns true, CheckSendValidate blocks every send with an offline warning.
        /// </summary>
        protected abstract Boolean GetUserIsOffLine();
        #endregion
        #region 发送信息处理
        /// <summary>
        /// Validates, converts the input document into MessageParserData pieces, hands them to
        /// SendMessage and clears the box. Returns true in every case, whether validation fails or
        /// an exception is logged. If an exception occurs before the clear, the input stays in the
        /// box.
        /// </summary>
        public Boolean SendMethod()
        {
            try
            {
                if (CheckSendValidate())
                {
                    //转换成XML对象
                    var chatMessage = CopyDataHelper.ParserRichtextData(this._targetId,
                                                                        _myMessageBox.Document
                                                                                     .Blocks);
                    SendMessage(chatMessage.ToArray());
                    _myMessageBox.Document.Blocks.Clear();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(this.GetType(), ex);
            }
            return true;
        }
        /// <summary>
        /// Replaces the whole input document with one plain-text paragraph and sends it through the
        /// same validation. When validation fails, the text stays in the box.
        /// </summary>
        public void SendMethod(String message)
        {
            _myMessageBox.Document = new FlowDocument(new Paragraph(new Run(message)));
            SendMethod();
        }
        /// <summary>
        /// Checks run in this order: offline, more than 2000 characters, empty, only the Enter
        /// code, then 20 or more image or face controls. For example, 2001 characters gives the
        /// length warning. Empty input and input equal to ChatProcess2.EnterCode are rejected
        /// silently with no message.
        /// </summary>
        Boolean CheckSendValidate()
        {
            // 验证消息内容大于2000，返回警告消息
            String sysMsg = null;
            bool result = true;
            if (GetUserIsOffLine())
            {
                sysMsg = ("您当前为离线状态无法操作");
                result = false;
            }
            else
            {
                TextRange textRange = new TextRange(_myMessageBox.Document.ContentStart,
                                                            _myMessageBox.Document.ContentEnd);
                // TextRange.Text includes the line-break characters of each paragraph, so they
                // count toward the 2000-character limit.
                string messageInput = textRange.Text;
                if (messageInput.Length > 2000)
                {
                    sysMsg = ("发送消息内容超长,大于2000个字，请拆分后再发送。");
                    result = false;
                }else if (String.IsNullOrEmpty(messageInput))
                {
                    result = false;
                }
                else
                {
                    //处理自定义的内容
                    if (messageInput.Equals(ChatProcess2.EnterCode))
                    {
                        //当贵方为enter时不发送消息，消息框内只有enter不允许发送
                        result = false;
                    }
                    else
                    {
                        //检核替换内容长度
                        string strRich = System.Windows.Markup.XamlWriter.Save(_myMessageBox.Document);
                        //<ynmucwpfc:ImageExtendControl 
                        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("\\<ynmucwpfc:ImageExtendControl ", System.Text.RegularExpressions.RegexOptions.Multiline);
                        // Counts image and face elements by matching their tag in the saved XAML
                        // of the document. A count of 20 is already rejected, so at most 19 fit in
                        // one message.
                        var i = reg.Matches(strRich).Count;
                        if (i >= 20)
                        {
                            sysMsg = ("每条消息允许添加的图片和表情不能超过20张。");
                            result = false;
                        }
                    }
                }
            }
            // Only the offline, length and image-count failures set a message, so only those show
            // a warning.
            if (sysMsg != null)
            {
                WriteMessage(sysMsg, ResponseStatus.警告);
            }
            return result;
        }
        /// <summary>
        /// Stores the item for RefreshSendMenuIcon and makes its click switch the mode to Enter.
        /// </summary>
        public void InitSendEnterMenuItem(MenuItem menuItem)
        {
            _sendEnterMenuItem = menuItem;
            InitSendMenuItem(menuItem);
        }
        public void InitSendCtrlEnterMenuItem(MenuItem menuItem)
        {
            _sendCtrlEnterMenuItem = menuItem;
            InitSendMenuItem(menuItem);
        }
        /// <summary>
        /// Both send menu items share one handler. Their Tag tells which mode was chosen.
        /// </summary>
        private void InitSendMenuItem(MenuItem item)
        {
            item.Click += SendItemOnClick;
        }

        /// <summary>
        /// The clicked item's Tag must be non-null. A Tag whose text equals the enter发送 value
        /// selects Enter mode, and any other Tag selects Ctrl+Enter. The choice is saved,
        /// broadcast, and then applied by RefreshSendMenuIcon.
        /// </summary>
        private void SendItemOnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            e.Handled = true;
            Object clickTag = ((MenuItem)sender).Tag;
            Boolean isSendEnter = false;
            if (clickTag.ToString() == SendMessageKeyboardWay.enter发送.ToString())
            {
                isSendEnter = true;
            }
            AppInitProxy.Instance.IsSendEnter = isSendEnter;
            AppFacde.GetInstance().SendNotification("_sendShortcutKey", isSendEnter);
            RefreshSendMenuIcon();
        }
        /// <summary>
        /// Scrolls the history box to the end only when called with true. Dispatcher.Invoke lets it
        /// be called from any thread and waits until the scroll has run.
        /// </summary>
        protected void SetIsBotton(Boolean isBotton)
        {
            if (!isBotton)
            {
                return;
            }
            //设置滚动条到底部-bug1077
            _viewMessgeBox.Dispatcher.Invoke(new Action(() =>
            {
                _viewMessgeBox.ScrollToEnd();
            }
            ));
        }

        /// <summary>
        /// Reads the scroll position on the UI thread and waits for the result. Passing it to
        /// SetIsBotton makes the box scroll only when it was already at the bottom.
        /// </summary>
        protected Boolean GetIsBotton()
        {
            Boolean isBotton = true;
            _viewMessgeBox.Dispatcher.Invoke(new Action(() =>
            {
                isBotton = IsScrollEnd(_viewMessgeBox);
            }));
            return isBotton;
        }

        /// <summary>
        /// A hidden or disabled scroll bar counts as being at the bottom. Otherwise the offset plus
        /// the viewport height is compared with the extent after truncating both to int. For
        /// example, offset 300 and viewport 200 against extent 500.4 gives 500 == 500, so the box
        /// is at the bottom. At offset 0 it counts as the bottom only when the viewport is taller
        /// than the content.
        /// </summary>
        protected Boolean IsScrollEnd(RichTextBox box)
        {
            Boolean isBtnDown = false;
            if (box.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Disabled
            || box.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Hidden)
            {
                isBtnDown = true;
            }
            else
            {
                double curPos = box.VerticalOffset;
                double largeChange = box.ViewportHeight;
                double extentHeight = box.ExtentHeight;
                if (curPos != 0)
                {
                    if ((int)(curPos + largeChange) == (int)extentHeight)
                    {
                        isBtnDown = true;
                    }
                    else
                    {
                        isBtnDown = false;
                    }
                }
                else if (largeChange > extentHeight)
                {
                    isBtnDown = true;
                }
                else
                {
                    isBtnDown = false;
                }

            }
            return isBtnDown;
        }



        #endregion
        #region 发送消息按钮事件
        /// <summary>
        /// An empty box, or one holding only a single line break, opens the quick-reply menu
        /// instead of sending. btnQuickReply may be null, and then the click does nothing.
        /// </summary>
        public void InitSendMessageButton(System.Windows.Controls.Primitives.ButtonBase btn, SplitButton btnQuickReply)
        {
            btn.Click += (sender, args) =>
                             {
                                 TextRange textRange = new TextRange(_myMessageBox.Document.ContentStart,
                                                                     _myMessageBox.Document.ContentEnd);
                                 if (textRange.IsEmpty ||
                                     textRange.Text == "\r\n")
                                 {
                                     if (btnQuickReply != null)
                                     {
                                         btnQuickReply.IsContextMenuOpen = true;
                                     }
                                 }
                                 else
                                 {
                                     SendMethod();
                                 }
                             };
        }
        #endregion

        #region viewmessageBox 右击菜单
        /// <summary>
        /// 初始化viewmessageBox
        /// </summary>
        /// <param name="viewMessageBox"></param>
        public void InitViewMessageBox(RichTextBox viewMessageBox)
        {
            // Also sets an initial menu. The opening handler rebuilds it each time, so the Revoke
            // entry reflects the current state.
            this._viewMessgeBox = viewMessageBox;
            this._viewMessgeBox.ContextMenuOpening += ViewMessgeBoxOnContextMenuOpening;
            // WPF opens a menu only for an element that has one when the opening begins.
            this._viewMessgeBox.ContextMenu = ViewMessgeBoxRightButtonMenu();
            this._viewMessgeBox.Document.Blocks.Clear();
        }
        /// <summary>
        /// Rebuilt on every opening because GetCanRevoke can change as the history box's decoder
        /// changes.
        /// </summary>
        private void ViewMessgeBoxOnContextMenuOpening(object sender1, System.Windows.Controls.ContextMenuEventArgs arg)
        {
            this._viewMessgeBox.ContextMenu = ViewMessgeBoxRightButtonMenu();
        }
        /// <summary>
        /// Revoke and its separator appear only when the decoder allows it. Copy and Clear are
        /// always present.
        /// </summary>
        private System.Windows.Controls.ContextMenu ViewMessgeBoxRightButtonMenu()
        {
            System.Windows.Controls.ContextMenu contextMenu = new System.Windows.Controls.ContextMenu();

            if(GetCanRevoke())
            {
                System.Windows.Controls.MenuItem menuRevoke = new System.Windows.Controls.MenuItem();
                menuRevoke.Header = "撤回";
                menuRevoke.Click += RevokeMessage;
                contextMenu.Items.Add(menuRevoke);
                contextMenu.Items.Add(new System.Windows.Controls.Separator());
            }

            System.Windows.Controls.MenuItem menuCopy = new System.Windows.Controls.MenuItem();
            menuCopy.Header = "复制";
            // Uses the routed Copy command, so it reaches the CommandBinding that
            // BindingCopyRtbCommand added if the history box was passed there.
            menuCopy.Command = System.Windows.Input.ApplicationCommands.Copy;
            contextMenu.Items.Add(menuCopy);
            System.Windows.Controls.MenuItem menuClear = new System.Windows.Controls.MenuItem();
            menuClear.Header = "清屏";
            menuClear.Click += ClearViewMessgeBox;
            contextMenu.Items.Add(menuClear);

            return contextMenu;
        }

        /// <summary>
        /// The history box's Document.Tag carries a RichTextboxDecoder. Without one there is
        /// nothing to revoke.
        /// </summary>
        private bool GetCanRevoke()
        {
            var decoder = _viewMessgeBox.Document.Tag as RichTextboxDecoder;
            if (decoder == null)
            {
                return false;
            }
            return decoder.GetCanRevoke();
            
        }

        private void RevokeMessage(object sender, System.Windows.RoutedEventArgs e)
        {
            // Checks the decoder again, because it may have been removed after the menu was built.
            var decoder = _viewMessgeBox.Document.Tag as RichTextboxDecoder;
            if (decoder == null)
            {
                return;
            }

            decoder.Revoke();

        }

        /// <summary>
        /// Clearing the Tag drops the decoder too, so Revoke stops being offered after the screen
        /// is cleared.
        /// </summary>
        private void ClearViewMessgeBox(object sender, System.Windows.RoutedEventArgs e)
        {
            this._viewMessgeBox.Document.Tag = null;
            this._viewMessgeBox.Document.Blocks.Clear();

        }
        #endregion

        /// <summary>
        /// Must run before the shortcut registrations and any capture, which all use _window.
        /// </summary>
        public void InitWindow(System.Windows.Window win)
        {
            this._window = win;
        }
        #region 消息发送
        /// <summary>
        /// Receives every piece parsed from one input document and delivers them to _targetId.
        /// </summary>
        public abstract void SendMessage(params MessageParserData[] datas);
        #endregion
    }
}
