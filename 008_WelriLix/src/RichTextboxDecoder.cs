/*
 * Renders one chat message as a WPF flow-document section, building its header, text, emoticons,
 * voice clips, images, links, shake notices, call cards and file records as inlines inside
 * paragraphs. Callers create the section, call SetHeader first and keep the paragraph it returns,
 * then add content through the Append methods. The header span and time run stored by SetHeader
 * are later changed by SetServerTime, SetSendError, SetSendTimeOut and ShowSyncContextText. Images
 * and voice clips are shown at once with a placeholder, then downloaded on background tasks and
 * finished on the UI thread. Static download bookkeeping is shared by all instances, while the
 * selection, voice and image-name state belongs to each message.
 */
#region 命名空间

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AgsXmpp.protocol.extensions.revoke;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SelveVex;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Http;
using WelriLix.Common.Receive;
using WelriLix.DataAccess.Sqlite;
using WelriLix.facd;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.Dialog;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.proxys;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.ViewModels;
using WelriLix.ViewModels.Live.Chat;
using WelriLix.Views;
using WelriLix.Views.Live.Chat;

#endregion

namespace WelriLix
{
    /// <summary>
    /// 返回聊天对象内容富文本
    /// <para>文件信息：v1.0Class2014/9/16 10:25:45</para>
    /// </summary>
    public partial class RichTextboxDecoder:Section
    {
        #region Ctor
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="userNo">聊天对象</param>
        /// <param name="width">版面的宽度</param>
        public RichTextboxDecoder(string userNo,double width)
        {
            // A new message starts as completed and not revoked, so GetCanRevoke depends only on
            // Model until SetSendCompleted(false) is called.
            _isSendCompleted = true;
            Imagevos=null;
            IsDelaySend=false;
            _isRevokeMessage=false;
            this.userNo = userNo;
            // InitStyle must run before the width calculation below, because that calculation
            // reads the Margin and Padding that InitStyle sets.
            InitStyle();
            this.MouseDown += OnMouseLeftButtonDown;
            // Unloaded removes the Messenger registration made below and stops any voice this
            // section started, so an unloaded section no longer reacts to revoke broadcasts.
            Unloaded += OnUnloaded;

            // The usable width leaves out this section's own margin and padding. With width 500
            // and InitStyle's values (margin left 0 right 1, padding 6 and 6), _width is 500 - 0 -
            // 1 - 6 - 6 = 487. AppendVideo sizes call cards from this value.
            _width = width - Margin.Left - Margin.Right - Padding.Left - Padding.Right;  

            //注册撤回消息
            Messenger.Default.Register<Revoke>(this, MessengerTokenEnum.RevokeMessage,AppendRevokeMessage);
        }
        #endregion
        /// <summary>
        /// 卸载加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            //取消消息注册
            Messenger.Default.Unregister(this);  
            // StopVoice does nothing unless LoadVoiceEvent has recorded a voice file for this
            // section.
            StopVoice();
        }

        /// <summary>
        /// 处理鼠标事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="mouseButtonEventArgs"></param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Selection only applies when the section sits directly in a FlowDocument. The
            // document's sibling blocks are scanned so that at most one message is highlighted at
            // a time.
            var flowDocument = Parent as FlowDocument;
            if (flowDocument == null) return;

            // Clicking an already selected message leaves the other blocks and the document's Tag
            // unchanged.
            if (isSelected) return;

            foreach (var block in flowDocument.Blocks)
            {
                // Only RichTextboxDecoder siblings are cleared, and other block types are skipped
                // by the cast below.
                if (block.Equals(this)) continue;
                var ds = block as RichTextboxDecoder;
                if (ds != null) ds.Selected(false);
            }

            // The document's Tag holds the currently selected message so code that owns the
            // document can find it without scanning the blocks.
            flowDocument.Tag = this;
            Selected(true);
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// 该消息是否选中的
        /// </summary>
        /// <param name="sel"></param>
        public void Selected(bool sel)
        {
            // Setting the same state again returns early, so no new brushes are made for repeated
            // calls.
            if (isSelected == sel) return;
            isSelected = sel;
            if (sel)
            {
                // Both brushes use the same RGB with different alpha: 51/255 is about 20% opacity
                // for the fill and 127/255 is about 50% for the border.
                var background = new SolidColorBrush(Color.FromArgb(51, 91, 187, 253));
                BorderBrush = new SolidColorBrush(Color.FromArgb(127, 91, 187, 253));
                Background = background;
            }
            else
            {
                // Deselecting sets both brushes to null rather than back to the white brushes from
                // InitStyle.
                BorderBrush = null;
                Background = null;
            }
        }
        /// <summary>
        /// 用于撤回消息使用，只在[接收着]收到消息时候才进行初始化
        /// </summary>
        public IChatMessageModel Model { get; set; }

        /// <summary>
        /// Used only as the name in the revoke notice built by AppendRevokeMessage. If it is null,
        /// the notice starts directly with the verb.
        /// </summary>
        public string SendName { get; set; }

        /// <summary>
        /// 当前消息的设置
        /// </summary>
        public void InitStyle()
        {
            // The one-unit border is always present. It is drawn white here and changed to the
            // highlight colour by Selected(true).
            BorderThickness = new Thickness(1.0);
            BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
            Padding = new Thickness(6, 2, 6, 0);
            Margin = new Thickness(0, 2, 1, 1);
        }
        /// <summary>
        /// 创建一个内容装饰器
        /// </summary>
        /// <returns></returns>
        public Paragraph CreateContentParagraph()
        {
            // Content paragraphs use a fixed 20-unit line height and a 12-unit left indent.
            // AppendVideo subtracts this paragraph's margin and padding when it sizes call cards.
            return new Paragraph()
            {
                Padding = new Thickness(0),
                LineHeight=20,
                Margin = new Thickness(12, 6, 0, 0)                 
            };
        }

        /// <summary>
        /// Chat partner number given to the constructor. SetHeader uses it to decide whether a
        /// double-click on the name opens a chat window.
        /// </summary>
        private string userNo;
        /// <summary>
        /// Cleared through SetSendCompleted. While false, GetCanRevoke reports that the message
        /// cannot be revoked.
        /// </summary>
        private bool _isSendCompleted;
        /// <summary>
        /// Set once the message has been replaced by a revoke notice, and never cleared. It makes
        /// GetCanRevoke return false from then on.
        /// </summary>
        private bool _isRevokeMessage;
        /// <summary>
        /// 这是有效的显示版面的宽度，就是控件像去掉边框值之后剩下的宽度
        /// </summary>
        private double _width;
        /// <summary>
        /// 消息头部的内容
        /// </summary>
        private Span span;
        /// <summary>
        /// 重置显示时间
        /// </summary>
        /// <param name="sendTime">发送时间</param>
        public void SetServerTime(string sendTime,string targetId=null)
        {
            // Runs on the UI thread because it changes the header's Run. The null-conditional
            // operator means nothing happens if there is no Dispatcher.
            Dispatcher?.BeginInvoke(new Action((() =>
            {
                // runSendTime is only set by SetHeader, so a server time that arrives before the
                // header is built is dropped.
                if (runSendTime == null)
                    return;
                try
                {
                    var send = Convert.ToDateTime(sendTime);
                    // _dtSendTime must be updated before CheckSendSuccessImageName, because that
                    // method builds the new image file names from it through GetSendTimeForImage.
                    _dtSendTime = send;
                    // This is the point where a sent message's images are copied to their final,
                    // time-stamped names and become openable. Any exception thrown there, such as
                    // from File.Copy, is caught below.
                    CheckSendSuccessImageName(targetId);
                    runSendTime.Text = send.ToString(DateTimeUtil.DateFormat2);
                }
                catch (Exception ex)
                {
                    // If the text cannot be parsed as a date, or the image renaming above throws,
                    // the raw server string is shown as it is.
                    runSendTime.Text = sendTime;
                }            
            })));
        }

        /// <summary>
        /// Affects only GetCanRevoke, and nothing on screen changes.
        /// </summary>
        public void SetSendCompleted(bool isCompleted)
        {
            _isSendCompleted = isCompleted;
        }

        public bool UploadImage(bool isGroup,string targetId)
        {            
            // Returns false without uploading when AppendImage1 queued no images for sending.
            if (Imagevos == null || Imagevos.Count < 1)
                return false;
            var userType = isGroup ? FileUserType.Group : FileUserType.P2P;
            var setting = LocalSettingProxy.GetInstance();
            var serverProxy = XMPPServerProxy.Instance;
            // The port setting is parsed with int.Parse, which throws FormatException if it is not
            // numeric.
            var task = PostImage.UploadFile(Imagevos, targetId, userType, WelriLix.PlainObject.Enum.FileType.Image, serverProxy.GetLoginUser().UserName,
                                serverProxy.GetLoginUser().PassWord, setting.FileTranslateAddress, int.Parse(setting.FileTranslatePort));
            // Start is called on the returned task, so UploadFile must hand back an unstarted
            // task. Task.Start throws InvalidOperationException on a task that is already running.
            task.Start();
            // Reading Result blocks the caller until the upload finishes, so this should not be
            // called where blocking the UI thread matters.
            return task.Result;
        }
        
        #region 系统消息

        /// <summary>
        /// 系统消息
        /// </summary>
        /// <param name="parent">父节点</param>
        /// <param name="content">内容</param>
        /// <param name="status">状态</param>
        public void AppendSystemMessage(Paragraph parent, string content, ResponseStatus? status)
        {
            // System messages use a fixed small grey style and do not take font settings from the
            // sender.
            Span span = new Span();
            span.FontSize = 12;
            Color oColor = (Color)ColorConverter.ConvertFromString("#b6b6b7");
            span.Foreground = new SolidColorBrush(oColor);
            span.FontWeight = FontWeights.Normal;
            span.FontStyle = FontStyles.Normal;
            #region 图标
            if (status == null)
            {
                // The file name picked by the switch is placed into an application pack URI inside
                // the theme assembly's SystemMessage image folder.
                var url = String.Empty;
                switch (status)
                {

                    case ResponseStatus.Error: url = "error.png"; break;
                    case ResponseStatus.Success: url = "success.png"; break;
                    case ResponseStatus.Warning: url = "warning.png"; break;
                    default: url = "information.png"; break;
                }
                url = String.Format("pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/SystemMessage/{0}", url);

                // The icon is a 14x14 element placed inline just before the text.
                Image img = new Image();
                img.Margin = new Thickness(0, 0, 0, 0);//系统消息的Image右下距 
                img.Width = 14;
                img.Height = 14;
                img.Stretch = Stretch.Uniform;
                img.Source = new BitmapImage(new Uri(url, UriKind.Absolute));
                span.Inlines.Add(img);
            }
            #endregion
            Run runText = new Run();
            // The two leading spaces separate the text from the icon when the icon is present.
            runText.Text = "  " + content;
            span.Inlines.Add(runText);
            parent.Inlines.Add(span);
        }

        #endregion

        #region 文本
        /// <summary>
        /// 用户信息
        /// </summary>
        /// <param name="UserName">用户名</param>
        /// <param name="sendtime">格式化时间</param>
        public Paragraph  SetHeader(string UserName, string sendtime,bool issend)
        {
            // Builds a new paragraph that holds only the header span, made of the sender name
            // followed by the send time.
            Paragraph paragraph = new Paragraph();
            Span chatSpan = new Span();

            var user = new StringBuilder();
            Run chatName = new Run();
            if (UserName != null)
                user.Append(UserName);
            user.Append(" ");
            chatName.Text = user.ToString();
            // The double-click shortcut is added only for a non-empty partner that is not the
            // logged-in user, so clicking your own name does nothing. Only ClickCount 2 opens the
            // window, and the event is then marked handled.
            if (!string.IsNullOrEmpty(userNo) && userNo != UserProxy.Instance.CurrentUserNo)
            {
                chatName.PreviewMouseLeftButtonDown += (sender, args) =>
                {
                  if(args.ClickCount!=2) return;
                    ChatProcess2.OpenWindow(false,userNo);
                    args.Handled = true;
                };
            }
            chatSpan.Inlines.Add(chatName);
            Run chatTime = new Run();
            try
            {
                // A parsed time is reformatted with DateTimeUtil.DateFormat2 and stored in
                // _dtSendTime. An unparseable string is shown as it is.
                var send = Convert.ToDateTime(sendtime);
                _dtSendTime = send;
                chatTime.Text = send.ToString(DateTimeUtil.DateFormat2);
            }
            catch (Exception ex)
            {
                chatTime.Text = sendtime;
            }
            // Keeping the time run and the header span lets SetServerTime rewrite the time and
            // lets status icons or links be added after the header has been shown.
            runSendTime = chatTime;
            chatSpan.Inlines.Add(chatTime);

            // Messages sent by the user and messages received get different header styles looked
            // up in the application resources. A missing key leaves Style null.
            var style = issend ? "selfHeaderchatSpanStyle" : "friendHeaderchatSpanStyle";
            chatSpan.Style = Application.Current.Resources[style] as Style;
            chatSpan.FontSize = 12;
            paragraph.Inlines.Add(chatSpan);
            span = chatSpan;
            return paragraph;
        }

        /// <summary>
        /// 在消息头后显示“查看上下文”，点击时执行显示上下文的操作（搜索结果中使用）
        /// </summary>
        public void ShowSyncContextText(Action showContext)
        {
            // Needs SetHeader to have run first, otherwise there is no header span to add the link
            // to.
            if (span == null)
                return;
            var run = new Run("查看上下文");
            var hyperlink = new Hyperlink(run);
            hyperlink.Click += (sender, e) => showContext();
            span.Inlines.Add(new Run(" "));
            span.Inlines.Add(hyperlink);
        }

        /// <summary>
        /// 显示发送超时
        /// </summary>
        public void SetSendTimeOut()
        {
            // Unlike SetSendError, this changes the header directly, so it must be called on the
            // UI thread. Each call adds another icon.
            if (span == null)
                return;
            const string strUrl = "pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/timeOut.png";
            var img = new Image
            {
                Width = 14,
                Height = 14,
                Stretch = Stretch.None,
                ToolTip = "发送超时",
                Source = new BitmapImage(new Uri(strUrl, UriKind.Absolute))
            };
            span.Inlines.Add(img);
        }

        /// <summary>
        /// 显示发送失败
        /// </summary>
        public void SetSendError()
        {
            // Marshals to the UI thread, so it can be called from any thread. Calling it again
            // adds another icon.
            Dispatcher?.BeginInvoke(new Action(() =>
            {
                if (span == null)
                    return;
                const string strUrl = "pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/timeOut.png";
                var img = new Image
                {
                    Width = 14,
                    Height = 14,
                    Stretch = Stretch.None,
                    ToolTip = "发送失败",
                    Source = new BitmapImage(new Uri(strUrl, UriKind.Absolute))
                };
                span.Inlines.Add(img);
            }));
        }

        /// <summary>
        /// 追加一段文本
        /// </summary>
        /// <param name="parent">父节点</param>
        /// <param name="content">文本内容</param>
        /// <param name="vo"></param>
        /// <returns></returns>
        public Span  AppendText(Paragraph parent, string content, FontStyleInfo vo=null)
        {
            var span = new Span();
            // Without style info a default FontStyleInfo is used, whose values then fall back to
            // the defaults below.
            if (vo == null)
            {
                vo=new FontStyleInfo();
            }
            if (vo != null)
            {
                // Sizes below 8 fall back to 12. For example a FontSize of 0 gives 12, and 14
                // stays 14.
                span.FontSize = vo.FontSize>=8 ? vo.FontSize : 12;
                // An empty colour falls back to grey. A non-empty string that ColorConverter
                // cannot parse throws here, before anything has been added to the paragraph.
                var color = (Color)ColorConverter.ConvertFromString(string.IsNullOrEmpty(vo.Foreground) ? "#b6b6b7" : vo.Foreground);
                span.Foreground = new SolidColorBrush(color);
                var wieight = (vo.IsBold == true) ? FontWeights.Bold : FontWeights.Normal;
                var style = (vo.IsItalic == true) ? FontStyles.Italic : FontStyles.Normal;
                span.FontWeight = wieight;
                span.FontStyle = style;
                // The font family is set only for a non-blank name, so otherwise it is inherited
                // from the enclosing elements.
                if (!string.IsNullOrWhiteSpace(vo.FontFamily))
                {
                    span.FontFamily = new FontFamily(vo.FontFamily); 
                }
                span.TextDecorations = vo.IsUnderline ? TextDecorations.Underline : null;
            }

            var run = new Run();
            run.Text = content;
            span.Inlines.Add(run);
            parent.Inlines.Add(span);

            // Returns the styled span so callers can change it further. AppendShake passes it on
            // as its own result.
            return span;
        }
        #endregion

        #region 表情
        /// <summary>
        /// 添加表情
        /// </summary>
        /// <param name="p">当前段落</param>
        /// <param name="code">表情code</param>
        public InlineUIContainer AppendFace(Paragraph p, string code)
        {
            // Unknown codes, for which GetFace returns null, add nothing. The method returns null
            // on both paths, so callers cannot tell whether an emoticon was added.
            var loadFace = LoadFace.GetInstance();
            var image = loadFace.GetFace(code);
            if (image == null)
                return null;
            // Emoticons are shown with the same ImageExtendControl as pictures, marked as the Face
            // type so the code is kept with the element.
            var imgExtend=new ImageExtendControl()
            {
                ImageExtendType = ImageExtendType.Face,
                FaceCode = code,
                Stretch = Stretch.None,
                GifSource = image.FacePath
            };
            p.Inlines.Add(imgExtend);
            return null;
        }
        #endregion

        #region 语音

        /// <summary>
        /// The voice id and mp3 path of the clip last wired up by LoadVoiceEvent. StopVoice and the
        /// read-status update rely on a section holding a single voice clip.
        /// </summary>
        string voiceId = string.Empty, voiceFileName = string.Empty;

        public void AppendVoice(Paragraph pt,string saveDir, VoiceVo voice,bool isMeSendMsg)
        {
            if (voice == null)
            {
                LogHelper.WriteLog(GetType(), "音频但是音频信息为null");
                return;
            }
            // saveDir is joined by plain string concatenation, so it must end with a path
            // separator. The .amr file is the downloaded form and the .mp3 is the converted file
            // that is actually played.
            var fileName = string.Format("{0}{1}.mp3", saveDir, voice.Id);
            var downloadFileName = string.Format("{0}{1}.amr", saveDir, voice.Id);
            var strUrl = String.Format("pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/voicePlay.png");

            // The play image's Tag carries the mp3 path, which LoadVoiceEvent and the click
            // handler read later.
            var image1 = new Image
            {
                Height = 28,
                VerticalAlignment = VerticalAlignment.Center,
                Stretch = Stretch.None,
                Source = new BitmapImage(new Uri(strUrl, UriKind.Absolute)),
                Tag = fileName
            };
            pt.Inlines.Add(image1);
            var label = new Label()
            {
                Style = Application.Current.Resources["PlayLabelStyle"] as Style,
                Tag = false
            };
            // Only the most recent play label is kept in playLabel, and the play-state updates
            // change that label.
            playLabel = label;
            pt.Inlines.Add(label);
            var timeLabel = new Label {
                Margin = new Thickness(0, 0, 8, 0),
                Padding = new Thickness(0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontSize = 13,
                Foreground = new SolidColorBrush(Color.FromRgb(211, 211, 211)),
                Content = string.Format("{0}''",voice.Time/1000)
                
            };
            pt.Inlines.Add(timeLabel);

            // A clip that was already converted is wired up at once and no download starts.
            if (File.Exists(fileName))
            {
                LoadVoiceEvent(image1, voice.Id,pt,isMeSendMsg);
                return;
            }

            //转圈label
            var lblLoading = new Label()
            {
                Style = Application.Current.Resources["LoadingLabelStyle"] as Style,
                Tag="True"
            };
            // The loading label is appended last on purpose: the download callback removes the
            // paragraph's LastInline, assuming nothing has been added to this paragraph since.
            pt.Inlines.Add(lblLoading);

            Task.Factory.StartNew(() =>
            {
                // Runs on a thread-pool thread, because DownloadVoice waits up to two minutes for
                // the transfer.
                var isTrue = DownloadVoice(fileName, downloadFileName, voice.Id);
                DispatcherHelper.BeginInvoke(() =>
                {
                    // The Tag is changed before the loading label is removed.
                    lblLoading.Tag="False";
                    pt.Inlines.Remove(pt.Inlines.LastInline);
                    if (isTrue)
                    {
                        LoadVoiceEvent(image1, voice.Id,pt,isMeSendMsg);
                    }
                    else
                    {
                        // A failed download leaves a timeout icon and never wires click events, so
                        // the clip cannot be played until the message is rendered again.
                        var strUrl1 = String.Format("pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/timeOut.png");
                        var image2 = new Image
                        {
                            Height = 28,
                            VerticalAlignment = VerticalAlignment.Center,
                            Stretch = Stretch.None,
                            Source = new BitmapImage(new Uri(strUrl1, UriKind.Absolute))
                        };
                        pt.Inlines.Add(image2);
                    }
                });
            });
        }

        private Label playLabel;
        private Image playImage;
        /// <summary>
        /// Stops only the file recorded by LoadVoiceEvent. The null-or-empty check covers sections
        /// without any playable voice.
        /// </summary>
        private void StopVoice()
        {
            if(string.IsNullOrEmpty(voiceFileName))
                return;
            VoicePlay.Instance.Stop(voiceFileName);
        }
        private void LoadVoiceEvent(Image img,string voiceId,Paragraph pt,bool isMeSendMsg)
        {
            // Makes the image clickable and records which file and id belong to this section, so
            // ChangeVoicePlayState can update the right tooltip and database row.
            playImage = img;
            img.ToolTip = "点击开始播放";
            img.Cursor = Cursors.Hand;
            img.MouseLeftButtonDown += ImgOnMouseLeftButtonDown;
            voiceFileName = img.Tag.ToString();
            this.voiceId = voiceId;
            // Your own messages never get an unread marker and never change the read status.
            if(isMeSendMsg)
                return;
            // The read flag is loaded from ChatVoiceDal. A clip already marked read gets no
            // marker, and ptVoice stays null, so ChangeVoicePlayState will not try to mark it
            // again.
            voiceReaded = ChatVoiceDal.GetVoiceReaded(voiceId);
            if (voiceReaded)
                return;
            ptVoice = pt;
            //未读标识
            var imageUnRead = new Image();
            const string strUrl2 = "pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/voiceUnRead.png";
            imageUnRead.Height = 28;
            imageUnRead.VerticalAlignment = VerticalAlignment.Center;
            imageUnRead.Stretch = Stretch.None;
            imageUnRead.Source = new BitmapImage(new Uri(strUrl2, UriKind.Absolute));
            pt.Inlines.Add(imageUnRead);
            // The exact inline is kept so it can be removed later even if other inlines are added
            // after it.
            unReadInline = pt.Inlines.Last();

        }
        private void ImgOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The file comes from the clicked image's Tag, which holds the mp3 path set in
            // AppendVoice.
            if (!(sender is Image img))
                return;
            var fileName = img.Tag.ToString();
            // Play returns true when playback started. The callback receives the file that
            // stopped, and only a match with this clip resets the label, so another clip finishing
            // does not change this one.
            if (VoicePlay.Instance.Play(fileName, (file) =>
            {
                if (file == fileName)
                    ChangeVoicePlayState(playLabel, false);
            }))
            {
                ChangeVoicePlayState(playLabel, true);
            }
        }

        private bool voiceReaded;
        private Paragraph ptVoice;
        private Inline unReadInline;
        /// <summary>
        /// Marshals to the UI thread because VoicePlay calls back on its own thread.
        /// </summary>
        private void ChangeVoicePlayState(Label lbl, bool isPlay)
        {
            DispatcherHelper.BeginInvoke(()=> 
            {
                if(lbl==null)
                    return;
                // The label's Tag holds the play state as a bool, the same value type that
                // AppendVoice gives it at creation.
                lbl.Tag = isPlay;
                // The first play of an unread received clip stores the read status and removes the
                // unread marker. voiceReaded then stops this from running again.
                if (isPlay&&!voiceReaded&&ptVoice != null)
                {
                    voiceReaded = true;
                    ChatVoiceDal.UpdateVoiceStatus(voiceId, true);
                    ptVoice.Inlines.Remove(unReadInline);
                }

                // playImage is set by LoadVoiceEvent, which is the only place that attaches the
                // click handler, so it is present whenever this runs from a click.
                if (isPlay)
                    playImage.ToolTip = "点击停止播放";
                else
                    playImage.ToolTip = "点击开始播放";
            });
        }

        /// <summary>
        /// 下载语音文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="downloadFileName">未转换之前的文件名</param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        private bool DownloadVoice(string fileName, string downloadFileName, string fileId)
        {
            // The voice is fetched with size 0 through the server-URL download path, and the
            // method blocks until that transfer completes or times out.
            var url = ChatProcess2.GetImageDownloadUrlArg(fileId);
            var isTrue = DownloadImage(0, downloadFileName, url);
            // Conversion and cleanup only happen after a successful download. A failed transfer's
            // partial file has already been deleted by DownloadImage.
            if (isTrue)
            {
                //转为mp3格式存储下来
                VoicePlay.ConvertVoice(Environment.CurrentDirectory,downloadFileName,fileName);

                //删除下载文件
                File.Delete(downloadFileName);
            }
            return isTrue;
        }
        #endregion
        #region 图片
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="savedir">文件路径</param>
        /// <param name="filevo"></param>
        /// <param name="smallimgdir">缩略图文件路径</param>
        /// <param name="sendTime"></param>
        /// <param name="isMeSendMsg">是否[我]发送的消息</param>
        /// <param name="isSending">加入到需要发送的集合中</param>
        /// <param name="targetId">发送者id</param>
        /// <param name="sendNo">接收者id</param>
        /// <returns></returns>
        public InlineUIContainer AppendImage1(Paragraph pt, string savedir, Imagevo filevo,string smallimgdir,string sendTime, bool isMeSendMsg,bool isSending,string targetId,string sendNo)
        {
            // Indexes start at 0 because the field starts at -1. The index is stored on the
            // Imagevo and later turned into its time-stamped file name.
            _imageIndex++;
            filevo.ImageIndex = _imageIndex;
            if (isSending)
            {
                // An image being sent is queued in Imagevos and marks the message for delayed
                // sending. It cannot be opened until CheckSendSuccessImageName runs.
                AddImageVo(filevo);
            }
            else
            {
                // Received images can be opened straight away.
                _canOpenImage = true;
            }
            
            var fileExt = Path.GetExtension(filevo.Name).ToLower();
            // This is the image file under savedir. It is only used as a fallback source for
            // CheckImageFileName.
            string fileName = string.Format("{0}{1}{2}", savedir, filevo.FileId, fileExt); //图片本尊

            //显示图片   
            var expander=new ImageExtendControl();
            // Every image is registered here, whatever branch follows, so GetAllImages and
            // CheckSendSuccessImageName see it even if its load fails.
            _dictImage[expander] = filevo;
            RenderOptions.SetBitmapScalingMode(expander, BitmapScalingMode.LowQuality);//设置当前图片的显示模式
            expander.Stretch = Stretch.None;
            expander.Margin=new Thickness(1);
            
            pt.Inlines.Add(expander);

            //判断本地图片是否存在
            string strfileurl = string.Empty;
            var isLoadEvent = true;
            var errorFilePath = AppDomain.CurrentDomain.BaseDirectory + "Images\\Message\\downloadError.png";
            string rawfileurl;
            // The sender's branch applies only when the local original still exists. Otherwise
            // even your own images follow the download branch below.
            if (isMeSendMsg && !string.IsNullOrEmpty(filevo.ImageLocation) && File.Exists(filevo.ImageLocation))
            {
                var isSmallExist = false;
                rawfileurl=filevo.ImageLocation;
                // GIFs never use a stored thumbnail id, so CreateSmallImage handles them and they
                // keep their animation.
                if (!string.IsNullOrEmpty(filevo.SamllImageId) && fileExt != ".gif")
                { 
                    strfileurl = string.Format("{0}{1}{2}", smallimgdir, filevo.SamllImageId, fileExt);
                    isSmallExist = File.Exists(strfileurl);
                }
                if (isSmallExist)
                {
                    if (!File.Exists(filevo.ImageLocation))
                    {
                        rawfileurl = strfileurl;
                    }
                }
                else //生成缩略图
                {
                    rawfileurl = filevo.ImageLocation;
                    if (!File.Exists(rawfileurl))
                    {
                        strfileurl = errorFilePath;
                        expander.ToolTip = "加载图片失败";
                        isLoadEvent = false;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(strfileurl))
                            strfileurl = string.Format("{0}{1}{2}", smallimgdir, filevo.FileId, fileExt);
                        // CreateSmallImage may change strfileurl. For a GIF it becomes a temporary
                        // copy of the original instead of a thumbnail path.
                        if (!CreateSmallImage(rawfileurl, ref strfileurl))
                        {
                            strfileurl = errorFilePath;
                            expander.ToolTip = "加载图片失败";
                            isLoadEvent = false;
                        }
                    }
                }
                // The control shows the thumbnail, while Location holds the full-size file used by
                // open, copy and save-as.
                expander.GifSource = strfileurl;
                if (isLoadEvent)
                {
                    expander.Location = rawfileurl;
                    LoadImageEvent(expander, targetId);
                }
            }
            else//下载文件
            {
                //转发
                string fileName2 = CopyDataHelper.GetOriginalImageFileName( sendNo,filevo.FileId, fileExt);
                rawfileurl = CopyDataHelper.GetOriginalImageFileName(targetId, filevo.FileId, fileExt);
                var fileName3 = CopyDataHelper.GetOriginalImageFileName(targetId, filevo.FileId, fileExt, GetSendTimeForImage(filevo.ImageIndex));
                if (File.Exists(fileName3))
                {
                    rawfileurl = fileName3;
                }
                else
                {
                    // A file found under the savedir name or the sender's name is copied to the
                    // target name. If none exists, the expected path becomes the time-stamped
                    // name.
                    CheckImageFileName(rawfileurl , fileName,fileName2);
                    if (!File.Exists(rawfileurl))
                        rawfileurl = fileName3;
                }
                //临时缓存文件
                strfileurl = string.Format("{0}{1}{2}", smallimgdir, filevo.FileId, fileExt);
                if (!File.Exists(strfileurl))//为了兼容老版聊天记录
                {
                    strfileurl = string.Format("{0}{1}_{2}{3}", smallimgdir,targetId, filevo.FileId, fileExt);
                }
                // An existing thumbnail is enough to show the image. When the original is missing,
                // the thumbnail itself becomes the file that open, copy and save-as act on.
                if (File.Exists(strfileurl))
                {
                    if (!File.Exists(rawfileurl))
                    {
                        rawfileurl = strfileurl;
                    }
                    expander.Location = rawfileurl;
                    expander.GifSource = strfileurl;
                    LoadImageEvent(expander, targetId);
                }
                else if (File.Exists(rawfileurl))//判断文件是否已经存在
                {
                    expander.Location = rawfileurl;
                    //生成缩略图
                    if (!CreateSmallImage(rawfileurl, ref strfileurl))
                    {
                        strfileurl = errorFilePath;
                        expander.ToolTip = "加载图片失败";
                        isLoadEvent = false;
                    }
                    expander.GifSource = strfileurl;
                    if (isLoadEvent)
                    {
                        LoadImageEvent(expander, targetId);
                    }
                }
                else
                {
                    //图片超时
                    var time = DateTime.Parse(sendTime);
                    var diff = DateTime.Now.Subtract(time);
                    // Images older than seven days are not downloaded and only show the error
                    // image. For example, an image sent 10 days ago gives TotalDays of 10, which
                    // is more than 7.
                    if (diff.TotalDays > 7)
                    {
                        //设置未下载时候图片状态
                        strfileurl = errorFilePath;
                        expander.ToolTip = "加载图片失败";
                        expander.GifSource = strfileurl;
                        //添加日志
                        LogHelper.WriteLog(this.GetType(), "图片时间超过7天，取消加载");
                    }
                    else
                    {
                        //设置未下载时候图片状态
                        string tempfileurl = AppDomain.CurrentDomain.BaseDirectory + "Images\\Message\\fileLoading.png";
                        expander.GifSource = tempfileurl;
                        //下载图片
                        Task.Factory.StartNew(() =>
                        {
                            isLoadEvent = true;//假如这个代码放到线程外面,不加载图片事件.
                            var isTrue = false;
                            try
                            {
                                // DownloadImageStart returns false when this task owns the
                                // download. It returns true only after another task has finished
                                // the same path and the file exists.
                                if (!DownloadImageStart(rawfileurl))
                                {
                                    // DownloadImage blocks this background thread until the
                                    // transfer ends. A thumbnail is made only from a completed
                                    // download.
                                    isTrue = DownloadImage(filevo, rawfileurl);
                                    if (isTrue)
                                    {
                                        isTrue = CreateSmallImage(rawfileurl, ref strfileurl);
                                    }
                                }
                                else
                                {
                                    //已经存在了
                                    isTrue = true;
                                    // When another task already downloaded the file, a thumbnail
                                    // is made only if it does not exist yet.
                                    if (!File.Exists(strfileurl))
                                        isTrue = CreateSmallImage(rawfileurl, ref strfileurl);

                                }
                            }
                            catch (Exception ex)
                            {
                                isTrue = false;
                                LogHelper.WriteLog(GetType(), "下载图片异常：" + ex);
                            }
                            finally
                            {
                                // The path is always released, even after an exception, so tasks
                                // waiting in DownloadImageStart stop polling.
                                DownloadImageCompleted(rawfileurl);
                            }
                            // The captured strfileurl and isLoadEvent are written on the UI
                            // thread, which is the only thread that reads them after the download.
                            DispatcherHelper.BeginInvoke(() =>
                            {
                                if (!isTrue)
                                {
                                    isLoadEvent = false;
                                    strfileurl = errorFilePath;
                                    expander.ToolTip = "加载图片失败";
                                }
                                expander.GifSource = strfileurl;
                                if (isLoadEvent)
                                {
                                    expander.Location = rawfileurl;
                                    LoadImageEvent(expander, targetId);
                                }
                            });
                        });
                    }
                }
            }
            // Always returns null. The control is reached through the paragraph or GetAllImages.
            return null;

        }

        /// <summary>
        /// Counts images added to this message. Each image takes the next value through
        /// AppendImage1.
        /// </summary>
        private int _imageIndex=-1;
        /// <summary>
        /// Maps each shown image control to its file info. The map is used to rename sent images
        /// and to list a message's images.
        /// </summary>
        private Dictionary<ImageExtendControl,Imagevo> _dictImage = new Dictionary<ImageExtendControl, Imagevo>();
        /// <summary>
        /// 消息中的所有图片
        /// </summary>
        public IEnumerable<ImageExtendControl> GetAllImages() { return _dictImage.Keys; }
        /// <summary>
        /// 发送时间，格式：yyyy-MM-dd HH:mm:ss
        /// </summary>
        private DateTime _dtSendTime;
        /// <summary>
        /// 发送时间格式化信息,格式：yyyy-MM-dd HH:mm:ss
        /// </summary>
        private Run runSendTime;

        private string GetSendTimeForImage(int imageIndex)
        {

            var dt = _dtSendTime;
            // 17 digits of send time down to milliseconds followed by the image index. Because the
            // time part has a fixed length, index 1 and index 11 of the same message still give
            // different names.
            return dt.ToString("yyyyMMddHHmmssfff") + imageIndex.ToString();

        }
        private bool _canOpenImage;
        private void CheckSendSuccessImageName(string targetId)
        {
            //设置图片可以加载图片事件了
            _canOpenImage = true;
            // The chat id comes from Model when one is set, otherwise from the caller. With no id,
            // images become openable but keep their current names.
            var id = Model == null ? targetId : Model.TargetId;
            if (string.IsNullOrEmpty(id))
                return;
            foreach (var item in _dictImage)
            {
                var filevo = item.Value;
                var fileExt = Path.GetExtension(filevo.Name).ToLower();
                var location = item.Key.Location;
                // Each image is moved to its time-stamped name, which is the name AppendImage1
                // looks for first when the history is shown again.
                var newLocation = CopyDataHelper.GetOriginalImageFileName(id, filevo.FileId, fileExt, GetSendTimeForImage(filevo.ImageIndex));
                item.Key.Location = newLocation;
                // Copying without overwrite throws when the new name already exists, and the
                // exception leaves this loop with later images unrenamed.
                File.Copy(location, newLocation, false);
                try
                {
                    //删除原文件名
                    File.Delete(location);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Does nothing when the new name already exists. Otherwise the first existing old name, in
        /// argument order, is copied over and the rest are ignored.
        /// </summary>
        private static void CheckImageFileName(string newFileName, params string[] oldFileNames)
        {
            if(File.Exists(newFileName))
                return;
            foreach (var fileName in oldFileNames)
            {
                if (File.Exists(fileName))
                {
                    File.Copy(fileName, newFileName,true);
                    return;
                }
            }
        }

        /// <summary>
        /// Paths currently being downloaded by any message. Static, so two messages showing the
        /// same image share one download.
        /// </summary>
        static List<string> _downloadFileList=new List<string>();
        static object _lockImage=new object();
        /// <summary>
        /// The check and the add happen together under the lock, so exactly one caller gets false
        /// and performs the download.
        /// </summary>
        private static bool DownloadImageStart(string fileName)
        {
            lock (_lockImage)
            {
                if (!_downloadFileList.Contains(fileName))
                {
                    _downloadFileList.Add(fileName);
                    return false;
                }
            }
            //在下载中，等等
            do
            {
                Thread.Sleep(100);
            } while (_downloadFileList.ToList().Contains(fileName));
            // After waiting, the file's presence tells whether the other task's download
            // succeeded.
            return File.Exists(fileName);
        }
        /// <summary>
        /// Must be called once for every DownloadImageStart that returned false, or waiters on that
        /// path poll forever.
        /// </summary>
        private static void DownloadImageCompleted(string fileName)
        {
            lock (_lockImage)
            {
                _downloadFileList.Remove(fileName);
            }
        }
        /// <summary>
        /// 缩略图最大宽
        /// </summary>
        private const int SmallImageMaxWidth = 200;
        /// <summary>
        /// 缩略图最大高
        /// </summary>
        private const int SmallImageMaxHeigth = 150;
        /// <summary>
        /// 创建缩略图，并且返回缩略图的路径
        /// </summary>
        /// <param name="fileName">源文件路径</param>
        /// <param name="smallFileName">目标路径</param>
        /// <returns></returns>
        public static bool CreateSmallImage(string fileName, ref string smallFileName)
        {
            try
            {
                // A missing source returns false without touching smallFileName.
                if (!File.Exists(fileName))
                    return false;
                var ext=Path.GetExtension(fileName).ToLower();
                var dir = ChatProcess2.TempSaveDir;

                // Work is done on a copy with a unique GUID name in the temporary folder, so the
                // source file is never opened for decoding.
                string sourceFileName = string.Format("{0}{1}{2}", dir, Guid.NewGuid().ToString(), ext); //图片本尊

                File.Copy(fileName,sourceFileName);
                //gif动画处理，暂不生成缩略图
                if (ext == ".gif")
                {
                    // For a GIF the temporary copy itself becomes the shown file and is not
                    // deleted, so the caller's smallFileName now points into the temporary folder.
                    smallFileName = sourceFileName;
                    return true;
                }
                GC.Collect();
                using (var source = ImageConvert.GetThumbnail(sourceFileName, false, SmallImageMaxWidth, SmallImageMaxHeigth))
                {
                    // An existing thumbnail at the target path is kept and not overwritten. The
                    // decode above still runs.
                    if (!File.Exists(smallFileName))
                    {
                        // The saved format follows the source file where ImageConvert can detect
                        // it, otherwise the decoded image's own RawFormat.
                        var format = ImageConvert.GetImageFormat(sourceFileName) ?? source.RawFormat;
                        source.Save(smallFileName, format);
                    }

                }

                File.Delete(sourceFileName);
                return true;
            }
            catch (Exception ex)
            {
                // A failure still counts as success if a thumbnail already exists at the target
                // path, for example one made earlier.
                if (File.Exists(smallFileName))
                    return true;
                LogHelper.WriteLog(typeof(RichTextboxDecoder), "创建图片缩略图出现异常：" + ex);
                return false;
            }
        }

        /// <summary>
        /// 下载图片 兼容老版 以及新版文件服务器
        /// </summary>
        /// <param name="image"></param>
        /// <param name="fileName"></param>
        private bool DownloadImage(Imagevo image, string fileName)
        {
            // Images without their own URL are fetched from the file server by id, using the
            // stored size. Size must convert to a number or Convert.ToInt64 throws.
            if (String.IsNullOrEmpty(image.DownloadUrl))
            {
                var url = ChatProcess2.GetImageDownloadUrlArg(image.FileId);
                return DownloadImage(Convert.ToInt64(image.Size), fileName, url);
            }

            try
            {
                // Direct URLs are fetched synchronously with WebClient, sending a fixed User-Agent
                // header. Any failure is logged and reported as false.
                using (var client = new WebClient())
                {
                    client.Headers.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:67.0) Gecko/20100101 Firefox/67.0");
                    client.DownloadFile(image.DownloadUrl, fileName);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("下载文件失败，地址：" + image.DownloadUrl, ex);
                return false;
            }
        }

        private bool DownloadImage(long fileSize, string fileName, string url)
        {
            // The completion event bridges HttpDownloadHelper's callback back to this blocking
            // call. Callers run it on background threads.
            var mEvent = new AutoResetEvent(false);
            var httpHelper = new HttpDownloadHelper();
            var status = DownloadStatus.Fail;
            httpHelper.DownloadCompleted += (sender, args) =>
            {
                status = args.Status;
                mEvent.Set();
            };
            httpHelper.StartDownload(fileSize, fileName, url);
            // Waits at most 120000 ms, two minutes. On timeout status keeps its initial Fail
            // value, so the call reports failure even if the transfer later completes.
            mEvent.WaitOne(120000);
            if (status == DownloadStatus.Success)
                return true;
            // Anything but Success deletes the partial file, so later existence checks do not
            // treat it as a finished download.
            if (File.Exists(fileName))
                File.Delete(fileName);
            return false;
        }


        /// <summary>
        /// 加载图片的事件
        /// </summary>
        /// <param name="expander"></param>
        /// <param name="targetId"></param>
        private void LoadImageEvent(ImageExtendControl expander,string targetId)
        {
            // Copy and Save As only act on the control's Location when they are clicked, so they
            // use whatever Location is current then.
            var contextMenu = new ContextMenu();
            var menuSaveAs = new MenuItem
            {
                Header = "另存为"
            };
            menuSaveAs.Click += (sender, e) =>
            {
                ImageSaveAsClick(expander);
            };
            var menuCopy = new MenuItem
            {
                Header = "复制"
            };
            menuCopy.Click += (sender, e) =>
            {
                ImageCopyClick(expander);
            };
            contextMenu.Items.Add(menuCopy);
            contextMenu.Items.Add(menuSaveAs);
            expander.ContextMenu = contextMenu;

            // Every left press on the image is marked handled in the preview phase, so the
            // bubbling MouseDown that selects the message does not fire for clicks on images. Only
            // double-clicks open the image.
            expander.PreviewMouseLeftButtonDown += (sender, args) =>
            {
                if (args.ClickCount == 2)
                {
                    OpenImage(expander, targetId);
                }
                args.Handled = true;
            };

            expander.MouseEnter += (sender, args) => {

                var imageMouseEnterDecorator = new ImageMouseEnterDecorator(expander);
                // Elements without an adorner layer get no hover decoration.
                var layer = AdornerLayer.GetAdornerLayer(expander);
                if (layer == null)
                    return;
                layer.Add(imageMouseEnterDecorator);
            };
            expander.MouseLeave += (sender, args) =>
            {
                // Removes every adorner on the control, not only the one added on enter, so
                // repeated enter events do not pile up decorations.
                RemoveImageAdornerLayer(expander);
            };
        }

        /// <summary>
        /// 移除鼠标进入的Adornerlayer
        /// </summary>
        /// <param name="expander"></param>
        private void RemoveImageAdornerLayer(ImageExtendControl expander)
        {
            var layer = AdornerLayer.GetAdornerLayer(expander);
            if (layer == null)
                return;
            var adorners = layer.GetAdorners(expander);
            if (adorners == null || !adorners.Any())
                return;
            foreach (var adorner in adorners)
            {
                layer.Remove(adorner);
            }
        }
        /// <summary>
        /// 打开图片
        /// </summary>
        /// <param name="expander"></param>
        /// <param name="targetId"></param>
        private void OpenImage(ImageExtendControl expander,string targetId)
        {
            // Blocks opening sent images until CheckSendSuccessImageName has moved them to their
            // final names.
            if (!_canOpenImage)
                return;
            try
            {
                var fileName = expander.Location;
                if (!File.Exists(fileName))
                {
                    // A missing file produces a notification for the UI instead of an exception.
                    AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该图片已经被删除或者移动到其他位置。");

                    return;
                }
                try
                {
                    // The target id is passed only when the file name begins with it, which is the
                    // form produced by CopyDataHelper for chat images. The callback stores the
                    // folder the viewer last saved to.
                    SelveVex.App.LoadImage(ChatProcess2.TempSaveDir, fileName, File.Exists(fileName)&&Path.GetFileName(fileName).StartsWith(targetId)?targetId:null, AppInitProxy.Instance.FileSaveAsPath, new Action<string>(str =>
                    {
                        AppInitProxy.Instance.FileSaveAsPath = str;
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.SaveLogInfo(GetType(), "开打图片出出错：" + ex);
                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog(GetType(), "打开图片失败：" + ex);
            }
        }

        /// <summary>
        /// 打开图片
        /// </summary>
        /// <param name="fileName"></param>
        private void OpenImage(string fileName)
        {
            // Falls back in three steps: the shell's default handler, then the system image viewer
            // through rundll32, then an error dialog and an Explorer window with the file
            // selected.
            try
            {
                //方案1,使用windows系统默认的看图软件打开图片
                Process.Start(fileName);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("调用默认看图软件打开失败", ex);
                try
                {
                    //方案二 windows图片查看器
                    var param = "\"" + Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Windows Photo Viewer\\PhotoViewer.dll\", ImageView_Fullscreen  " + fileName + " ";
                    var sys32 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "rundll32.exe");
                    LogHelper.WriteLog(string.Format("调用系统默认的图片查看器打开图片，参数为：{0} {1}", sys32, param));
                    Process.Start(sys32, param);
                }
                catch (Exception exc)
                {
                    LogHelper.WriteLog("系统图片查看器打开图片失败", exc);

                    DialogHelper.ShowDialog(null, "打开图片失败！", "错误");

                    //在资源管理器中定位图片
                    System.Text.StringBuilder arguments = new StringBuilder();
                    arguments.Append(@"/select").Append(",");
                    arguments.Append("\"");
                    arguments.Append(fileName);
                    arguments.Append("\"");

                    Process.Start("Explorer", arguments.ToString());
                }
            }
        }
        /// <summary>
        /// 启动应用程序
        /// </summary>
        /// <param name="startExePath">要启动应用程序exe地址</param>
        /// <param name="strs">参数</param>
        private void StartEXE(string startExePath, string[] strs)
        {
            using (var process = new System.Diagnostics.Process())
            {
                // Each argument is wrapped in quotes with a space inside each quote, so an
                // argument a becomes " a ", and the arguments are joined by spaces.
                var arguments = string.Join(" ", strs.Select(str => string.Format("\" {0} \"", str)));

                System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo(startExePath, arguments);
                processInfo.Verb = "runas";
                process.StartInfo = processInfo;
                //工作目录  
                process.StartInfo.WorkingDirectory = new DirectoryInfo(startExePath + "..\\..\\").FullName;
                //是否使用操作系统shell启动  
                process.StartInfo.UseShellExecute = false;
                //不重定向输入。  
                process.StartInfo.RedirectStandardInput = true;
                //重定向Standard output  
                process.StartInfo.RedirectStandardOutput = true;
                //重定向Standard error  
                process.StartInfo.RedirectStandardError = true;
                //设置窗口状态
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                try
                {
                    // Any exception from the process lookup or from Start is swallowed, so the
                    // caller never learns whether the program started.
                    Process p1 = Process.GetProcessesByName(process.StartInfo.FileName.Substring(0, process.StartInfo.FileName.Length - 4)).FirstOrDefault();
                    process.Start();
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// 本地图片另存为
        /// </summary>
        private void ImageSaveAsClick(ImageExtendControl image)
        {
            // The dialog offers only PNG and suggests a unique file name from
            // GetSaveImageFileName. It opens in the last used save folder if that folder still
            // exists.
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "PNG 文件（*.png）|*.png";
            dlg.SupportMultiDottedExtensions = false;
            dlg.FileName = GetSaveImageFileName();
            string dir = AppInitProxy.Instance.ImageSaveAsPath;
            if (!String.IsNullOrEmpty(dir) && Directory.Exists(dir))
            {
                dlg.InitialDirectory = dir;
            }
            if (System.Windows.Forms.DialogResult.OK == dlg.ShowDialog())
            {
                try
                {
                    // The chosen folder is remembered before the source file is checked, so it is
                    // saved even when nothing is written.
                    AppInitProxy.Instance.ImageSaveAsPath = Path.GetDirectoryName(dlg.FileName);
                    var fileName = image.Location;
                    if (!File.Exists(fileName))
                        return;
                    // The image is decoded from Location and written to the chosen path. Errors
                    // are only logged.
                    using (var b = new System.Drawing.Bitmap(fileName))
                    {
                        b.Save(dlg.FileName);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(GetType(), ex);
                }
            }
        }


        /// <summary>

        /// 生成图片文件名  Messenger_20141010075023745.png

        /// </summary>

        /// <returns></returns>

        private string GetSaveImageFileName()
        {
            // Gives Messenger_ followed by the current time to the second and three random digits,
            // such as a random 7 written as 007.
            var random = new Random();
            var intRandom = random.Next(1000);
            var fileName = string.Format("Messenger_{0}{1:000}.png", DateTime.Now.ToString("yyyyMMddHHmmss"), intRandom);
            return fileName;
        }


        private void ImageCopyClick(ImageExtendControl expander)
        {
            var fileName = expander.Location;
            if (File.Exists(fileName))
            {
                //约等于拷贝内容,方便拖拽
                var messageData = new List<MessageParserData>();

                // The clipboard holds both the bitmap, for other programs, and a JSON list in the
                // custom MessengerCopy format, so pasting inside the app can rebuild the image
                // message.
                messageData.Add(CopyDataHelper.GetImageDecode(fileName));
                var decodeStr = Newtonsoft.Json.JsonConvert.SerializeObject(messageData);

                System.Drawing.Image bitmpaImage = System.Drawing.Image.FromFile(fileName);
                DataObject data = new DataObject(bitmpaImage);
                data.SetData("MessengerCopy", decodeStr); //自己定义的格式
                // With copy set to true the data is placed on the clipboard during this call,
                // which is why the bitmap can be disposed right after.
                System.Windows.Clipboard.SetDataObject(data, true);//true代表退出时要保持clipBoard中的数据
                bitmpaImage.Dispose();
            }
        }
        #endregion

        #region url
        /// <summary>
        /// 追加Url
        /// </summary>
        /// <param name="para"></param>
        /// <param name="text">显示文本</param>
        /// <param name="url"></param>
        /// <returns></returns>
        public Hyperlink AppendUrl(Paragraph para, string text, string url)
        {
            var run = new Run();
            var hyperlink = new Hyperlink(run);
            run.Text = text;
            // NavigateUri must be set for RequestNavigate to fire. A string that is neither a
            // relative nor an absolute URI throws UriFormatException here.
            hyperlink.NavigateUri = new Uri(url, UriKind.RelativeOrAbsolute);
            hyperlink.RequestNavigate += (sender, e) =>
            {
                // The handler uses the original text and not the event's Uri. Only http and https
                // targets are started, and anything else is logged and ignored.
                var target = GetBrowsableUri(url);
                if (target == null)
                {
                    LogHelper.WriteLog(GetType(), "不支持打开的链接：" + url);
                    return;
                }
                Process.Start(target.AbsoluteUri);
            };
            para.Inlines.Add(hyperlink);

            return hyperlink;
        }

        /// <summary>
        /// 将链接解析为可在浏览器中打开的网页地址，非网页地址返回null
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static Uri GetBrowsableUri(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) &&
                !Uri.TryCreate("http://" + url, UriKind.Absolute, out uri))
                return null;
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps ? uri : null;
        }
        #endregion

        #region 窗口抖动
        /// <summary>
        /// 追加窗口抖动
        /// </summary>
        /// <param name="para"></param>
        /// <param name="sendNo"></param>
        /// <param name="targetId"></param>
        /// <param name="isSendMsg">是否发送消息</param>
        /// <returns></returns>
        public Span AppendShake(Paragraph para, string sendNo, string targetId,bool isSendMsg)
        {
            // Both directions name the contact found for targetId. An unknown contact is shown
            // with a placeholder name.
            if (para == null) return null;
            string p = string.Empty;
            if (isSendMsg)
            {
                var u = string.Empty;
                var userContact = UserProxy.Instance.GetUserBy(targetId);
                u = userContact == null ? "未知" : userContact.UserName;
                p = string.Format("你向【{0}】发送了一个窗口抖动", u);
            }
            else
            {
                var u = string.Empty;
                var userContact = UserProxy.Instance.GetUserBy(targetId);
                u = userContact == null ? "未知" : userContact.UserName;
                p = string.Format("【{0}】给你发了一个窗口抖动", u);
            }
            // Uses AppendText's default grey style because no style info is passed.
            return AppendText(para, p);
        }
        #endregion

        #region 换行
        /// <summary>
        /// 追加换行
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public LineBreak AppendNewLine(Paragraph para)
        {
            if (para == null) return null;
            var line = new LineBreak();
            para.Inlines.Add(line);
            return line;
        }
        /// <summary>
        /// Creates a line break that is not attached to anything. The caller must add it to an
        /// inline collection.
        /// </summary>
        public LineBreak AppendNewLine()
        {
            var line = new LineBreak();
            return line;
        }
        #endregion
        #region 文件
        /// <summary>
        ///  添加文件
        /// </summary>
        /// <param name="para"></param>
        /// <param name="filevo"></param>
        /// <param name="sendTime"></param>
        /// <param name="isSendMsg">我发送的文件</param>
        /// <param name="fromNo"></param>
        /// <param name="toUserNO"></param>
        /// <param name="fileReceiveKey"></param>
        /// <param name="isPcSend"></param>
        /// <param name="isGroup"></param>
        public void AppendFile(Paragraph para, Filevo filevo, string sendTime, bool isSendMsg, string fromNo,
            string toUserNO, string fileReceiveKey,bool isPcSend,bool isGroup)
        {
            // Forwards to the partial method implemented in the Files part of this class. All
            // display of file records happens there.
            AppendFileRecord(para, filevo, sendTime, isSendMsg, fromNo, toUserNO, fileReceiveKey, isPcSend, isGroup);
        }

        /// <summary>
        /// 文件记录的显示在文件部分（RichTextboxDecoder.Files.cs）
        /// </summary>
        partial void AppendFileRecord(Paragraph para, Filevo filevo, string sendTime, bool isSendMsg, string fromNo,
            string toUserNO, string fileReceiveKey, bool isPcSend, bool isGroup);


        /// <summary>
        /// 文件在线转发
        /// </summary>
        /// <param name="para"></param>
        /// <param name="filevo"></param>
        /// <param name="sendTime"></param>
        /// <param name="isSendMsg"></param>
        /// <param name="targetId"></param>
        /// <param name="fileReceiveKey"></param>
        public void AppendOnLineFile(Paragraph para, OnLineFileVo filevo, string sendTime, bool isSendMsg, string targetId, string fileReceiveKey,bool isGroup)
        {
            AppendOnLineFileRecord(para, filevo, sendTime, isSendMsg, targetId, fileReceiveKey, isGroup);
        }

        /// <summary>
        /// 在线文件的显示在文件部分（RichTextboxDecoder.Files.cs）
        /// </summary>
        partial void AppendOnLineFileRecord(Paragraph para, OnLineFileVo filevo, string sendTime, bool isSendMsg, string targetId, string fileReceiveKey, bool isGroup);

        /// <summary>
        /// 在线视频转发
        /// </summary>
        /// <param name="para"></param>
        /// <param name="video"></param>
        /// <param name="sendTime"></param>
        /// <param name="targetId"></param>
        /// <param name="content"></param>
        public bool AppendVideo(Paragraph para, VideoVo video, string sendTime, string targetId, string content)
        {
            // Call start and invite actions and live meeting notices become an interactive card,
            // and every other action is shown as grey system text.
            switch (video.ActionType)
            {
                case LiveActionType.发起单人音频:
                case LiveActionType.发起单人视频:
                case LiveActionType.发起群音频:
                case LiveActionType.发起群视频:
                case LiveActionType.大版本_发送视频邀请:
                case LiveActionType.大版本_发送视频取消邀请:
                // 直播会议的通知：卡片的进入打开直播窗口
                case LiveActionType.Create:
                case LiveActionType.Edit:
                case LiveActionType.Cancel:
                case LiveActionType.Start:
                case LiveActionType.Stop:
                case LiveActionType.NoticeStart:
                    {

                        ChatLiveControl control = new ChatLiveControl();
                        ChatLiveControlModel controlModel = new ChatLiveControlModel();
                        controlModel.Init(video, sendTime, targetId);
                        // The card fills the section's usable width less the paragraph's margin
                        // and padding and 30 more. With _width 487 and a CreateContentParagraph
                        // (margin left 12, right 0, padding 0) the card is 487 - 12 - 30 = 445
                        // wide.
                        control.Width = _width - para.Margin.Left - para.Margin.Right - para.Padding.Left - para.Padding.Right - 30;
                        control.DataContext = controlModel;
                        para.Inlines.Add(control);
                        // The return value tells the caller whether a card (true) or plain notice
                        // text (false) was added.
                        return true;
                    }
                case LiveActionType.邀请加入:
                case LiveActionType.发送音频指令:
                case LiveActionType.发送网音频指令:
                case LiveActionType.请求加入:
                case LiveActionType.拒绝加入:
                case LiveActionType.发送视频指令:
                case LiveActionType.发送网音频拒绝请求指令:
                case LiveActionType.发送网音频同意请求指令:
                case LiveActionType.发送信息:
                case LiveActionType.单人通话取消:
                case LiveActionType.单人通话拒绝:
                case LiveActionType.单人通话邀请:
                case LiveActionType.群取消:
                case LiveActionType.群拒绝:
                case LiveActionType.群邀请:
                case LiveActionType.大版本_发送视频指令:
                default:
                    {
                        AppendSystemMessage(para, content, null);
                        return false;
                    }
            }
        }
        #endregion
        /// <summary>
        /// 撤回消息
        /// </summary>
        public void Revoke()
        {
            // Without a Model there is nothing to revoke. Only the request is sent here, and the
            // section's own content is changed by AppendRevokeMessage.
            var model = Model;
            if (model == null)
                return;

            XMPPServerProxy.Instance.RevokeMessage(model);
        }

        public bool GetCanRevoke()
        {
            // Revoking is allowed only for a message not yet revoked, that has a Model, that was
            // sent by the logged-in user, and whose send is marked completed.
            if (_isRevokeMessage)
                return false;
            var model = Model;
            if (model == null)
                return false;
            if (model.FromUserNo != UserProxy.Instance.CurrentUserNo)
                return false;
            return _isSendCompleted;
        }

        /// <summary>
        /// 添加撤回消息
        /// </summary>
        /// <param name="revoke"> </param>
        private void AppendRevokeMessage(Revoke revoke)
        {
            // Every section receives every revoke broadcast, so only the one whose Model has the
            // same MsgId replaces its content.
            if (revoke == null)
                return;
            var model = Model;
            if (model == null)
                return;
            if (model.MsgId != revoke.MsgId)
                return;
            AppendRevokeMessage();
        }
        public void AppendRevokeMessage()
        {
            // The flag is set before the UI update is queued, so GetCanRevoke returns false right
            // away.
            _isRevokeMessage = true;
            string msg = string.Format("{0}撤回了一条消息", SendName);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // All blocks of the message, including the header, are replaced by one paragraph
                // holding the revoke notice.
                Blocks.Clear();
                var pra = CreateContentParagraph();
                AppendText(pra, msg);
                Blocks.Add(pra);
            }));
        }
        /// <summary>
        /// 需要下载的图片集合
        /// </summary>
        public List<Imagevo> Imagevos { get; set; }
        /// <summary>
        /// 延迟发送
        /// </summary>
        public bool IsDelaySend { get; set; }
        /// <summary>
        /// 加入到需要发送的集合中
        /// </summary>
        /// <param name="imageVo"></param>
        private void AddImageVo(Imagevo imageVo)
        {
            // The list is created on the first queued image. IsDelaySend then tells callers that
            // the message must wait for its images to upload.
            if (Imagevos == null)
                Imagevos = new List<Imagevo>();
            IsDelaySend = true;
            Imagevos.Add(imageVo);
        }
    }
}
