/*
 * Renders one chat message as a WPF Section in a FlowDocument, covering the header with sender and
 * time, styled text, faces, pictures, voice clips, offline and online files, links and system or
 * revoke notices. Callers first build the header with SetHeader and then fill content paragraphs
 * through the Append methods; SetServerTime, SetSendError and ShowSyncContextText act on the
 * header pieces stored by SetHeader. Pictures queued while sending are uploaded later by
 * UploadImage, and once the server time arrives their local copies are moved to time-stamped
 * names. Voice and picture downloads run on background tasks and post their UI changes back
 * through the dispatcher, and a static list keeps two bubbles from downloading the same picture
 * file at once. Messenger registrations link the bubble to revoke notices and online-file removal,
 * and Unloaded drops them all.
 */
using System;
using System.Net;
using AgsXmpp.protocol.extensions.revoke;
using System.Linq;
using System.Text;
using WelriLix;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using WelriLix.proxys;
using WelriLix.Common;
using System.Windows.Input;
using System.Security.Policy;
using System.Collections.Generic;
using WelriLix.PlainObject.Enum;
using WelriLix.UiMain.Views.ChatWindow;
using GalaSoft.MvvmLight;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Services.FileService;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.mvc.Common.Dialog;
using WelriLix.PlainObject.MvcModel.Message;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.facd;
using DCSoft.RTF;
using Newtonsoft.Json;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Threading;
using WelriLix.Common.Common;
using WelriLix.DataAccess.Sqlite;
using SelveVex;
using System.Diagnostics;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using WelriLix.ViewModels;
using WelriLix.Views;
using Bitmap = System.Drawing.Bitmap;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using WelriLix.UI.WPF.Controls;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.DataAccess;

namespace WelriLix
{
    /// <summary>
    /// The bubble is meant to sit directly in a FlowDocument's Blocks: selection handling and
    /// RemoveMessage both cast Parent to FlowDocument and do nothing when it is anything else.
    /// </summary>
    public class RichTextboxDecoder:Section
    {
        /// <summary>
        /// Number of the message sender, set once in the constructor; SetHeader attaches the
        /// double-click handler on the name only when this is non-empty and differs from the
        /// current user's number.
        /// </summary>
        private string userNo;
        /// <summary>
        /// 消息模型
        /// </summary>
        public IChatMessageModel Model { get; set; }

        /// <summary>
        /// 发送人名
        /// </summary>
        public string SendName { get; set; }

        /// <summary>
        /// 是否发送状态：true发送完成，flase发送失败
        /// </summary>
        private bool _isSendCompleted = true;
        /// <summary>
        /// 延迟发送，在发送消息段在发送图片内容
        /// </summary>
        public bool IsDelaySend { get; set; }
        /// <summary>
        /// 延迟发送集合，发送图片内容
        /// </summary>
        public List<Imagevo> Imagevos { get; set; }

        /// <summary>
        /// Every face control added by AppendFace, kept in order of insertion so GetAllImages can
        /// return faces after the embedded pictures; nothing in this class removes entries.
        /// </summary>
        private List<ImageExtendControl> _faceImgages = new List<ImageExtendControl>();
        /// <summary>
        /// 获取表情图片
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ImageExtendControl> GetFaceImages()
        {
            // Returns the live list, so a caller that keeps the sequence also sees faces appended
            // after the call.
            return _faceImgages;
        }

        /// <summary>
        /// 是否撤回的消息
        /// </summary>
        private bool _isRevokeMessage = false;

        /// <summary>
        /// 消息宽度
        /// </summary>
        private double _width = 0;
        /// <summary>
        /// InitStyle has to run before the width line, because the usable width subtracts the
        /// Margin and Padding it sets: a width of 500 gives 500 - 0 - 1 - 6 - 6 = 487, and a width
        /// below 13 is clamped to 0. AppendFile and AppendOnLineFile size their controls from this
        /// stored value.
        /// </summary>
        public RichTextboxDecoder(string userNo,double width)
        {
            Imagevos = null;
            IsDelaySend = false;
            this.userNo = userNo;
            InitStyle();
            // MouseDown fires for any mouse button, so a right click also selects the bubble.
            this.MouseDown += OnMouseLeftButtonDown;
            this.Unloaded += OnUnloaded;
            this._width = Math.Max(0, width - this.Margin.Left - this.Margin.Right - this.Padding.Left - this.Padding.Right);
            // Every bubble registers under the same token, so each revoke notice reaches all live
            // bubbles; AppendRevokeMessage(Revoke) keeps only the one whose Model.MsgId matches.
            Messenger.Default.Register<Revoke>(this, MessengerTokenEnum.VersionDetection, AppendRevokeMessage);
        }
        /// <summary>
        /// Runs when the bubble leaves the visual tree: forgets the picture map, drops every
        /// Messenger registration of this instance (revoke and any online-file removal tokens), and
        /// stops playback of this bubble's voice file if one was loaded.
        /// </summary>
        private void OnUnloaded(object sender,RoutedEventArgs routedEventArgs)
        {
            _dictImage.Clear();
            Messenger.Default.Unregister(this);
            this.StopVoice();
        }
        /// <summary>
        /// Makes this bubble the single selected one in its document by clearing selection on every
        /// other RichTextboxDecoder sibling and then storing itself in the document's Tag, so code
        /// holding the FlowDocument can find the current selection there. A bubble already selected
        /// returns at once and skips the sibling scan.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            FlowDocument parent = this.Parent as FlowDocument;
            if (parent == null)
                return;
            if (isSelected)
                return;
            //去掉其他的气泡文本的选显效果
            foreach (Block b in parent.Blocks)
            {
                if (!object.Equals(b, this))
                {
                    RichTextboxDecoder doc = b as RichTextboxDecoder;
                    if (doc != null)
                        doc.Selected(false);
                }
            }
            parent.Tag = this;//保存当前的Parent
            this.Selected(true);
        }
        bool isSelected = false;
        /// <summary>
        /// Does nothing when the state is unchanged. Selecting sets a translucent blue background
        /// with a stronger blue border; deselecting sets both brushes to null, which leaves the
        /// bubble transparent instead of restoring the white look from InitStyle.
        /// </summary>
        public void Selected(bool sel)
        {
            if (isSelected == sel)
                return;
            isSelected = sel;
            if (sel)
            {
                //选中消息的背景色
                SolidColorBrush back = new SolidColorBrush(Color.FromArgb(0x33, 0x5B, 0xBB, 0xFD));
                this.BorderBrush = new SolidColorBrush(Color.FromArgb(0x7F, 0x5B, 0xBB, 0xFD));
                this.Background = back;
            }
            else
            {
                //背景恢复透明色
                this.BorderBrush = null;
                this.Background = null;
            }
        }
        public FileRecordItem FileRecordItem { get; set; }
        /// <summary>
        /// 消息区域，重置边框线，设置空心
        /// </summary>
        public void InitStyle()
        {

            //RichtextboxDecoder可以设置自己的外观
            this.BorderThickness = new Thickness(1);
            //设置边框
            this.BorderBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            //设置背景
            this.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            // These Padding and Margin values feed the width calculation in the constructor, so
            // changing them changes how wide file controls are drawn.
            this.Padding = new Thickness(6, 2, 6, 0);
            this.Margin = new Thickness(0, 2, 1, 1);
        }

        /// <summary>
        /// 创建文本段落
        /// </summary>
        /// <returns></returns>
        public Paragraph CreateContentParagraph()
        {
            // Content paragraph with a fixed 20-unit line height and a 12-unit left indent;
            // AppendRevokeMessage uses it to build its replacement paragraph.
            return new Paragraph()
            {
                Padding = new Thickness(0),
                LineHeight = 20,
                Margin = new Thickness(12, 6, 0, 0)
            };
        }


        /// <summary>
        /// 根据发送时间
        /// </summary>
        /// <param name="sendTime"></param>
        public void SetServerTime(string sendTime,string targetId=null)
        {
            // Runs later on the UI thread and does nothing until SetHeader has stored runSendTime.
            // On a parseable time it first updates _dtSendTime, because CheckSendSuccessImageName
            // builds the new picture file names from it, and only then shows the formatted time.
            // If parsing or the file moves throw, the header shows the raw string instead.
            Dispatcher?.BeginInvoke(new Action(() =>
            {
                if (runSendTime == null)
                    return;
                try
                {
                    DateTime dt = Convert.ToDateTime(sendTime);
                    _dtSendTime = dt;
                    // Also sets _canOpenImage, so pictures of a message being sent become openable
                    // only after the server time arrives.
                    CheckSendSuccessImageName(targetId);
                    runSendTime.Text = dt.ToString(DateTimeUtil.DateFormat2);
                }
                catch (Exception)
                {
                    runSendTime.Text = sendTime;
                }
            }));
        }

        /// <summary>
        /// 设置消息发送状态
        /// </summary>
        /// <param name="isCompleted">true发送完成，flase发送失败</param>
        public void SetSendCompleted(bool isCompleted)
        {
            // Only GetCanRevoke reads this flag, and it starts as true, so a message counts as
            // revocable until a failure is reported here.
            this._isSendCompleted = isCompleted;
        }
        /// <summary>
        /// 消息头部信息
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="sendtime"></param>
        /// <param name="issend"></param>
        /// <returns></returns>
        public Paragraph SetHeader(String UserName, String sendtime, bool issend)
        {
            // Builds the header paragraph as one span holding the name, a space and the send time,
            // then keeps the span, the time run and the paragraph in fields. SetServerTime,
            // SetSendTimeOut, SetSendError and ShowSyncContextText all rely on those fields and do
            // nothing when SetHeader has not been called first.
            Paragraph pt = new Paragraph();
            Span span = new Span();
            Run userrun = new Run();

            //用户名
            StringBuilder sbHeader = new StringBuilder();
            if (UserName != null)
                sbHeader.Append(UserName);
            // The space is appended even when UserName is null, so the name run always ends with
            // one space before the time.
            sbHeader.Append(" ");
            userrun.Text = sbHeader.ToString();
            // Only headers of other users get the handler, so double-clicking your own name opens
            // nothing.
            if (!String.IsNullOrEmpty(userNo) && userNo != UserProxy.Instance.CurrentUserNo)
            {
                userrun.PreviewMouseLeftButtonDown += (sender, args) =>
                {
                    // Single clicks pass through unhandled, so they still reach the bubble's own
                    // selection handler.
                    if (args.ClickCount != 2)
                        return;
                    ChatProcess2.OpenWindow(false, userNo);
                    args.Handled = true;
                };
            }
            span.Inlines.Add(userrun);

            //消息发送时间
            Run timeRun = new Run();
            // If the text does not parse, the raw string is shown and _dtSendTime keeps its
            // previous value, which affects the picture file names built by GetSendTimeForImage.
            try
            {
                DateTime dt = Convert.ToDateTime(sendtime);
                _dtSendTime = dt;
                timeRun.Text = dt.ToString(DateTimeUtil.DateFormat2);
            }
            catch (Exception)
            {

                timeRun.Text = sendtime;
            }

            this.runSendTime = timeRun;
            span.Inlines.Add(timeRun);

            // Own and received messages get different header styles from application resources;
            // FontSize is set after Style so it overrides any size the style sets.
            string SpanresourceName = issend ? "selfHeaderchatSpanStyle" : "friendHeaderchatSpanStyle";
                span.Style = (Style)System.Windows.Application.Current.Resources[SpanresourceName];
                span.FontSize = 12;
            pt.Inlines.Add(span);

            this.span = span;
            this._headerParagraph = pt;
            return pt;
        }

        Paragraph _headerParagraph;
        Span span;
        /// <summary>
        /// 设置发送超时
        /// </summary>
        public void SetSendTimeOut()
        {
            // Adds a time-out icon to the header span on the calling thread, so the caller must
            // already be on the UI thread; each call adds one more icon.
            if (span == null)
                return;
            string resource = "pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/timeOut.png";
            Image imgErr = new Image();
            imgErr.Width = 14;
            imgErr.Height = 14;
            imgErr.Stretch = System.Windows.Media.Stretch.None;
            imgErr.ToolTip = "发送超时";
            imgErr.Source = new BitmapImage(new Uri(resource, UriKind.Absolute));
            span.Inlines.Add(imgErr);
        }
        /// <summary>
        /// 设置发送失败
        /// </summary>
        public void SetSendError()
        {
            // Same icon as SetSendTimeOut with a send-failure tooltip, but queued through the
            // dispatcher, so it may be called from any thread. It does not change
            // _isSendCompleted; callers use SetSendCompleted for that.
            Dispatcher?.BeginInvoke(new Action(() =>
            {
                if (span == null)
                    return;
                string resource = "pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/timeOut.png";
                Image imgErr = new Image();
                imgErr.Width = 14;
                imgErr.Height = 14;
                imgErr.Stretch = System.Windows.Media.Stretch.None;
                imgErr.ToolTip = "发送失败";
                imgErr.Source = new BitmapImage(new Uri(resource, UriKind.Absolute));
                span.Inlines.Add(imgErr);
            }));
        }
        /// <summary>
        /// 对段落追加系统消息
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="content"></param>
        public void AppendSystemMessage(Paragraph parent, string content, ResponseStatus? status)
        {
            // Appends a grey 12-point span to the given paragraph. A status icon is added only
            // when a status is passed: Error, Success and Warning each have their own image, and
            // any other value falls back to the information image. The text is prefixed with two
            // spaces so it does not touch the icon.
            Span span = new Span();
            span.FontSize = 12;
            //状态消息颜色（灰色）
            Color clorLog = (Color)ColorConverter.ConvertFromString("#b6b6b7");
            span.Foreground = new SolidColorBrush(clorLog);

            span.FontWeight = FontWeights.Normal;
            span.FontStyle = FontStyles.Normal;
            if (status != null)
            {
                string spath = string.Empty;

                if (status != null)
                {
                    switch (status.Value)
                    {
                        case ResponseStatus.Error:
                            spath = "error.png";
                            break;
                        case ResponseStatus.Success:
                            spath = "success.png";
                            break;
                        case ResponseStatus.Warning:
                            spath = "warning.png";
                            break;
                        default:
                            spath = "information.png";
                            break;
                    }
                }
                // The chosen file name is placed into a pack URI inside the theme assembly, so
                // each image must exist there as a resource.
                spath = string.Format(@"pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/SystemMessage/{0}", spath);
                Image img = new Image();
                img.Margin = new Thickness(0, 0, 0, 0);
                img.Width = 14;
                img.Height = 14;
                img.Stretch = System.Windows.Media.Stretch.Uniform;
                img.Source = new BitmapImage(new Uri(spath, UriKind.Absolute));
                span.Inlines.Add(img);
            }
            Run run = new Run();
            run.Text = "  " + content;
            span.Inlines.Add(run);
            parent.Inlines.Add(span);
        }

        /// <summary>
        /// 对段落追加消息
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="vo"></param>
        /// <param name="content"></param>
        public Span AppendText(Paragraph parent, String content, WelriLix.Common.Receive.FontStyleInfo vo = null)
        {
            // Appends content as one styled span and returns it so callers can adjust it further.
            // A null style is replaced by a default FontStyleInfo, so the formatting branch always
            // runs. Sizes below 8 fall back to 12 (0 becomes 12, 10 stays 10), and an empty
            // foreground falls back to the same grey that system messages use.
            Span span = new Span();
            if (vo == null)
                vo = new WelriLix.Common.Receive.FontStyleInfo();
            if (vo != null)
            {
                //影响文字的大小
                span.FontSize = vo.FontSize >= 8 ? vo.FontSize : 12;
                ////设置字体颜色
                Color color = (Color)ColorConverter.ConvertFromString(string.IsNullOrEmpty(vo.Foreground) ? "#b6b6b7" : vo.Foreground);
                span.Foreground = new SolidColorBrush(color);
                if (vo.IsBold)
                    span.FontWeight = FontWeights.Bold;
                else
                    span.FontWeight = FontWeights.Normal;
                if (vo.IsItalic)
                    span.FontStyle = FontStyles.Italic;
                else
                    span.FontStyle = FontStyles.Normal;
                //这里是修改字体
                if (!string.IsNullOrWhiteSpace(vo.FontFamily))
                    span.FontFamily = new FontFamily(vo.FontFamily);
                // The font family is replaced only for a non-blank name, while underline is always
                // set, including clearing it to null.
                span.TextDecorations = vo.IsUnderline ? TextDecorations.Underline : null;
            }
            Run run = new Run();
            run.Text = content;
            span.Inlines.Add(run);
            parent.Inlines.Add(span);
            return span;
        }

        /// <summary>
        /// 动态增加表情
        /// </summary>
        /// <param name="p"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public InlineUIContainer AppendFace(Paragraph p, string code)
        {
            // Looks up the face by code through the LoadFace singleton. An unknown code adds
            // nothing, and a known one adds an animated ImageExtendControl directly to the
            // paragraph and records it in _faceImgages. The method returns null in both cases, so
            // callers reach the added faces through GetFaceImages.
            var face = LoadFace.GetInstance().GetFace(code);
            if (face == null)
                return null;
            var userControl = new ImageExtendControl();
            //图片类型
            userControl.ImageExtendType = ImageExtendType.Face;
            userControl.FaceCode = code;

            userControl.Stretch = Stretch.None;
            userControl.GifSource = face.FacePath;
            p.Inlines.Add(userControl);
            _faceImgages.Add(userControl);
            return null;
        }
        /// <summary>
        /// Creates the list on first use and sets IsDelaySend, which marks the message as needing
        /// UploadImage after the text has been sent.
        /// </summary>
        private void AddImageVo(Imagevo imageVo)
        {
            if (Imagevos == null)
                Imagevos = new List<Imagevo>();
            IsDelaySend = true;
            Imagevos.Add(imageVo);
        }

        /// <summary>
        /// Returns false when nothing is queued; otherwise it uploads the queued pictures in order,
        /// and true means every one got a FileId.
        /// </summary>
        public bool UploadImage(bool isGroup, string targetId)
        {
            if (Imagevos == null || !Imagevos.Any())
                return false;
            return BatchUploadFile(Imagevos);
        }

        /// <summary>
        /// Uploads one picture at a time, each with its own FileUploadService instance, and blocks
        /// the calling thread on an AutoResetEvent with no timeout until that upload reports back.
        /// The completion handler writes the returned FileId into the Imagevo. The loop stops at
        /// the first empty FileId and returns false, so earlier pictures keep their ids; an empty
        /// sequence returns true.
        /// </summary>
        private bool BatchUploadFile(IEnumerable<Imagevo> imagevos)
        {


            foreach (var image in imagevos)
            {
                bool isTrue = false;
                var ev = new AutoResetEvent(false);
                FileUploadService service = SimpleIoc.Default.GetInstanceWithoutCaching<FileUploadService>();
                service.UploadCompleted += (sender, args) =>
                {
                    image.FileId = args.FileId;
                    isTrue = !string.IsNullOrEmpty(args.FileId);
                    ev.Set();
                };
                service.StartUpload(image.SendImageLocation, null, false, true);
                ev.WaitOne();
                if (!isTrue)
                    return false;
            }
            return true;

        }

        /// <summary>
        /// 对段落追加语音标签
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="voice"></param>
        public void AppendVoice(Paragraph pt, string saveDir, VoiceVo voice, bool isMeSendMsg)
        {
            // A null voice is only logged. The paths are plain concatenations of saveDir and
            // voice.Id, so saveDir must end with a path separator: saveDir "C:\v\" with id "abc"
            // gives "C:\v\abc.mp3" and "C:\v\abc.amr". The play icon, play label and duration
            // label are always added; when the mp3 is missing, a loading label follows and the
            // file is fetched on a background task.
            if (voice == null)
            {
                LogHelper.WriteLog(GetType(), "音频但是音频信息为null");
                return;
            }
            string fileName = string.Format("{0}{1}.mp3", saveDir, voice.Id);
            string downloadFileName = string.Format("{0}{1}.amr", saveDir, voice.Id);
            //语音播放图标
            string strfileurl = "pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/voicePlay.png";
            Image mgImage1 = new Image();
            mgImage1.Height = 28;
            mgImage1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            mgImage1.Stretch = System.Windows.Media.Stretch.None;
            mgImage1.Source = new BitmapImage(new Uri(strfileurl, UriKind.Absolute));
            // The icon's Tag carries the mp3 path, and both LoadVoiceEvent and the click handler
            // read the file to play from it.
            mgImage1.Tag = fileName;
            pt.Inlines.Add(mgImage1);
            //播放label，用来做状态的改变
            Label lblPlay = new Label();
            lblPlay.Style = (Style)System.Windows.Application.Current.Resources["PlayLabelStyle"];
            lblPlay.Tag = false;
            // Only one play label per bubble is remembered, so a second voice in the same bubble
            // would take over this field.
            this.playLabel = lblPlay;
            pt.Inlines.Add(lblPlay);
            //语音时间
            Label lblTime = new Label();
            lblTime.Margin = new Thickness(0, 0, 8, 0);
            lblTime.Padding = new Thickness(0);
            lblTime.VerticalAlignment = VerticalAlignment.Center;
            lblTime.VerticalContentAlignment = VerticalAlignment.Center;
            lblTime.FontSize = 13;
            lblTime.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(211, 211, 211));
            // Time is read as milliseconds and shown as whole seconds followed by two single
            // quotes.
            lblTime.Content = string.Format("{0}''", voice.Time / 1000);
            pt.Inlines.Add(lblTime);
            // An mp3 already on disk from an earlier view is reused without downloading.
            if (File.Exists(fileName))
            {
                this.LoadVoiceEvent(mgImage1, voice.Id, pt, isMeSendMsg);

                return;
            }
            System.Windows.Controls.Label lblLoading = new System.Windows.Controls.Label();
            lblLoading.Style = (Style)System.Windows.Application.Current.Resources["LoadingLabelStyle"];
            lblLoading.Tag = "True";
            pt.Inlines.Add(lblLoading);
            Task.Factory.StartNew(() =>
            {
                // DownloadVoice blocks this worker thread for up to two minutes while the file
                // service runs.
                bool isTrue = DownloadVoice(fileName, downloadFileName, voice.Id);
                DispatcherHelper.BeginInvoke((() =>
                {
                    lblLoading.Tag = "False";
                    // Removes the paragraph's last inline, which is the loading label as long as
                    // nothing else has been appended to this paragraph since.
                    pt.Inlines.Remove(pt.Inlines.LastInline);
                    if (isTrue)
                    {
                        this.LoadVoiceEvent(mgImage1, voice.Id, pt, isMeSendMsg);
                    }
                    else
                    {
                        string strtime = "pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/timeOut.png";
                        Image imgFail1 = new Image();
                        imgFail1.Height = 28;
                        imgFail1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        imgFail1.Stretch = System.Windows.Media.Stretch.None;
                        imgFail1.Source = new BitmapImage(new Uri(strtime, UriKind.Absolute));
                        pt.Inlines.Add(imgFail1);
                    }
                }));
            });

        }

        /// <summary>
        /// Read state of this bubble's voice clip; LoadVoiceEvent loads it from the database for
        /// received clips, and ChangeVoicePlayState sets it on first play.
        /// </summary>
        bool voiceReaded = false;

        /// <summary>
        /// 播放状态标签
        /// </summary>
        private Label playLabel;

        /// <summary>
        /// 播放图标
        /// </summary>
        private Image playImage;

        /// <summary>
        /// 语音所在段落
        /// </summary>
        private Paragraph ptVoice;

        /// <summary>
        /// Path of the mp3 loaded by LoadVoiceEvent; empty means no playable voice, and StopVoice
        /// then does nothing.
        /// </summary>
        private string voiceFileName = string.Empty;

        private void StopVoice()
        {
            if (String.IsNullOrEmpty(voiceFileName))
                return;
            VoicePlay.Instance.Stop(voiceFileName);
        }

        /// <summary>
        /// Makes the voice icon clickable and stores the file path and id used by playback and by
        /// the read-state update. Own messages stop here, so they never show an unread mark. For
        /// received clips the read flag comes from ChatVoiceDal, and an unread clip gets an extra
        /// icon that ChangeVoicePlayState removes on first play.
        /// </summary>
        private void LoadVoiceEvent(Image img, string voiceId, Paragraph pt, bool isMeSendMsg)
        {
            playImage = img;
            img.ToolTip = "点击开始播放";
            img.Cursor = System.Windows.Input.Cursors.Hand;
            img.MouseLeftButtonDown += new MouseButtonEventHandler(ImgOnMouseLeftButtonDown);
            this.voiceFileName = img.Tag.ToString();
            this.voiceId = voiceId;

            //自己发送的
            if (isMeSendMsg)
                return;

            //判断是否已读
            this.voiceReaded = ChatVoiceDal.GetVoiceReaded(voiceId);
            if (voiceReaded)
                return;

            //未读
            this.ptVoice = pt;
            Image messageVoiceUnreadImage = new Image();
            string strtime = "pack://application:,,,/WelriLix.Theme;Component/Common/Images/Png/voiceUnRead.png";
            messageVoiceUnreadImage.Height = 28;
            messageVoiceUnreadImage.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            messageVoiceUnreadImage.Stretch = System.Windows.Media.Stretch.None;
            messageVoiceUnreadImage.Source = new BitmapImage(new Uri(strtime, UriKind.Absolute));
            pt.Inlines.Add(messageVoiceUnreadImage);
            // The icon was just added, so the paragraph's last inline is that icon; the reference
            // is kept so it can be removed later.
            this.unReadInline = pt.Inlines.Last();
        }

        /// <summary>
        /// 消息未读小图标
        /// </summary>
        private Inline unReadInline;

        private string voiceId = string.Empty;
        /// <summary>
        /// Play returns true when playback starts, which switches the label to its playing state.
        /// The callback is given a file name, and only a match with this icon's file switches the
        /// label back.
        /// </summary>
        private void ImgOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var img = sender as Image;
            if (img == null)
                return;
            string fileName = img.Tag.ToString();

            if (VoicePlay.Instance.Play(fileName, (file) =>
            {
                if (file == fileName)
                    this.ChangeVoicePlayState(this.playLabel, false);
            }))
            {
                this.ChangeVoicePlayState(this.playLabel, true);
            }


        }
        /// <summary>
        /// Queued to the UI thread because the play callback may arrive on another thread. The
        /// first play of an unread received clip saves the read state, flips voiceReaded and
        /// removes the unread icon, so the database is written at most once per bubble. The tooltip
        /// then toggles between start and stop; playImage is always set here, because this path is
        /// reached only through the handler that LoadVoiceEvent attaches.
        /// </summary>
        private void ChangeVoicePlayState(Label lbl, bool isPlay)
        {
            DispatcherHelper.BeginInvoke((Action)(() =>
            {
                if (lbl == null)
                    return;
                lbl.Tag = isPlay;
                if (isPlay&&(!this.voiceReaded)&&ptVoice != null)
                {
                    this.voiceReaded = true;
                    ChatVoiceDal.UpdateVoiceStatus(voiceId, true);
                    ptVoice.Inlines.Remove(this.unReadInline);
                }

                if (isPlay)
                    this.playImage.ToolTip = "点击停止播放";
                else
                    this.playImage.ToolTip = "点击开始播放";
            }));
        }


        /// <summary>
        /// 下载语音
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        private bool DownloadVoice(string fileName, string downloadFileName, string fileId)
        {
            //下载amr语音文件
            bool isTrue = DownloadImage(0, downloadFileName, fileId);
            //转换为mp3
            if (isTrue)
            {
                // The amr download is converted to the mp3 path using the current directory, and
                // the amr file is deleted afterwards, so only the mp3 stays in saveDir.
                VoicePlay.ConvertVoice(System.Environment.CurrentDirectory, downloadFileName, fileName);
                File.Delete(downloadFileName);
            }
            return isTrue;
        }


        /// <summary>
        /// Maps each embedded picture control to its Imagevo. CheckSendSuccessImageName walks it to
        /// move files once the server time is known, and OnUnloaded clears it.
        /// </summary>
        private Dictionary<ImageExtendControl, Imagevo> _dictImage =
            new Dictionary<ImageExtendControl, Imagevo>();

        /// <summary>
        /// 获取所有的嵌入图片，表情同图片
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ImageExtendControl> GetImages()
        {
            // Keys only; faces are not in this map and are added separately by GetAllImages.
            return _dictImage.Select(m => m.Key);
        }
        /// <summary>
        /// 获取所有的图片
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ImageExtendControl> GetAllImages()
        {
            // Lazily yields the embedded pictures first and then the faces, reading both
            // collections at enumeration time rather than at call time.
            foreach (var imageExtendControl in GetImages())
                yield return imageExtendControl;
            foreach (var imageExtendControl in GetFaceImages())
                yield return imageExtendControl;
        }

        /// <summary>
        /// 图片序号
        /// </summary>
        private int _imageIndex = -1;
        /// <summary>
        /// 对段落追加图片
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public InlineUIContainer AppendImage1(Paragraph pt, string savedir, Imagevo filevo, string smallimgdir, string sendTime, bool isMeSendMsg, bool isSending, string targetId, string sendNo)
        {
            // Each picture in the bubble gets a running index starting at 0; together with the
            // send time it makes the time-stamped file name unique. Pictures being sent are queued
            // for upload and stay unopenable until SetServerTime, while received pictures can be
            // opened at once. The control is added to the paragraph before its source is known,
            // and the method always returns null.
            _imageIndex++;
            filevo.ImageIndex = _imageIndex;
            if (isSending)
                AddImageVo(filevo);
            else
                _canOpenImage = true;
            String extent = System.IO.Path.GetExtension(filevo.Name).ToLower();
            ImageExtendControl expander = new ImageExtendControl();
            _dictImage[expander] = filevo;
            RenderOptions.SetBitmapScalingMode(expander, BitmapScalingMode.LowQuality);
            expander.Stretch = Stretch.None;
            expander.Margin = new Thickness(1, 1, 1, 1);
            pt.Inlines.Add(expander);
            string strfileurl = string.Empty;
            bool isLoadEvent = true;
            // Error image shipped beside the executable, shown whenever neither an original nor a
            // thumbnail can be produced; such controls get no menu or open handler.
            string errorFilePath = AppDomain.CurrentDomain.BaseDirectory + @"Images\Message\downloadError.png";
            //自己发送的
            if (isMeSendMsg && !string.IsNullOrEmpty(filevo.ImageLocation) && File.Exists(filevo.ImageLocation))
            {
                var isExist = false;
                var rawfileurl = filevo.ImageLocation;
                if (!string.IsNullOrEmpty(filevo.SamllImageId) && extent != ".gif")
                {
                    strfileurl = string.Format("{0}{1}{2}", smallimgdir, filevo.SamllImageId, extent);
                    isExist = File.Exists(strfileurl);
                }
                if (isExist)
                {
                    if (!File.Exists(rawfileurl))
                        rawfileurl = strfileurl;
                }
                else
                {
                    rawfileurl = filevo.ImageLocation;
                    if (!File.Exists(rawfileurl))
                    {
                        //如果原始文件不存在，则显示删除图片
                        strfileurl = errorFilePath;
                        expander.ToolTip = "加载图片失败";
                        isLoadEvent = false;
                    }
                    else
                    {
                        // With no small-image id, the thumbnail is named after FileId inside
                        // smallimgdir.
                        if (string.IsNullOrEmpty(strfileurl))
                            strfileurl = string.Format("{0}{1}{2}", smallimgdir, filevo.FileId, extent);
                        if (!CreateSmallImage(rawfileurl, ref strfileurl))
                        {
                            strfileurl = errorFilePath;
                            expander.ToolTip = "加载图片失败";
                            isLoadEvent = false;
                        }
                    }
                }

                // GifSource shows the thumbnail, while Location holds the full-size file used by
                // open, copy and save-as.
                expander.GifSource = strfileurl;
                if (isLoadEvent)
                {
                    expander.Location = rawfileurl;
                    LoadImageEvent(expander, targetId);
                }
            }
            else
            {
                // Received, or own but local file gone: four candidate names for the original are
                // built. The time-stamped name under targetId is used when it exists; otherwise
                // the first older name found is copied to the plain targetId name, and when even
                // that is missing the time-stamped name becomes the target a download will write
                // to.
                var oldFileName = string.Format("{0}{1}{2}", savedir, filevo.FileId, extent);
                var oldMeSendFile = CopyDataHelper.GetOriginalImageFileName(sendNo, filevo.FileId, extent);
                var rawfileurl = CopyDataHelper.GetOriginalImageFileName(targetId, filevo.FileId, extent);
                var oldNewFileName2 = CopyDataHelper.GetOriginalImageFileName(targetId, filevo.FileId, extent, GetSendTimeForImage(filevo.ImageIndex));
                if (File.Exists(oldNewFileName2))
                    rawfileurl = oldNewFileName2;
                else
                {
                    CheckImageFileName(rawfileurl, oldFileName, oldMeSendFile);
                    if (!File.Exists(rawfileurl))
                        rawfileurl = oldNewFileName2;
                }

                // Thumbnail lookup tries the plain FileId name and then the targetId-prefixed one:
                // smallimgdir "C:\s\", targetId "t1", FileId "f9" and ".png" give "C:\s\f9.png",
                // then "C:\s\t1_f9.png".
                strfileurl = string.Format("{0}{1}{2}", smallimgdir, filevo.FileId, extent);
                if(!File.Exists(strfileurl))
                    strfileurl = string.Format("{0}{1}_{2}{3}", smallimgdir, targetId,filevo.FileId, extent);
                if (File.Exists(strfileurl))
                {
                    // With a thumbnail but no original, the thumbnail also serves as the file to
                    // open.
                    if (!File.Exists(rawfileurl))
                        rawfileurl = strfileurl;
                    expander.Location = rawfileurl;
                    expander.GifSource = strfileurl;
                    LoadImageEvent(expander, targetId);
                }
                else if (File.Exists(rawfileurl))
                {
                    expander.Location = rawfileurl;
                    if (!this.CreateSmallImage(rawfileurl, ref strfileurl))
                    {
                        strfileurl = errorFilePath;
                        expander.ToolTip = "加载图片失败";
                        isLoadEvent = false;
                    }

                    expander.GifSource = strfileurl;
                    if (isLoadEvent)
                        LoadImageEvent(expander, targetId);
                }
                else
                {

                    // DateTime.Parse throws on an unparseable sendTime, and that exception leaves
                    // AppendImage1. Pictures older than seven days are not downloaded: one sent 8
                    // days ago gets the error image, one sent 6 days ago is fetched.
                    DateTime dtMessageSendTIme = DateTime.Parse(sendTime);
                    if (DateTime.Now.Subtract(dtMessageSendTIme).TotalDays > 7)
                    {

                        strfileurl = errorFilePath;
                        expander.ToolTip = "加载图片失败";
                        expander.GifSource = strfileurl;
                        LogHelper.WriteLog(GetType(), "图片时间超过7天，取消加载");
                    }
                    else
                    {
                        // The placeholder stays until the background task posts its result back to
                        // the UI thread.
                        string loadingImage = AppDomain.CurrentDomain.BaseDirectory + @"Images\Message\fileLoading.png";
                        expander.GifSource = loadingImage;
                        Task.Factory.StartNew(() =>
                        {
                            isLoadEvent = true;
                            bool isTrue = false;
                            try
                            {

                                // False means this task now owns the download of rawfileurl. True
                                // means another bubble was already downloading it and the file now
                                // exists, so only a missing thumbnail has to be made.
                                if (!DownloadImageStart(rawfileurl))
                                {
                                    isTrue = DownloadImage(filevo, rawfileurl);
                                    if (isTrue)
                                    {
                                        isTrue = CreateSmallImage(rawfileurl, ref strfileurl);
                                    }
                                }
                                else
                                {
                                    isTrue = true;
                                    if (!File.Exists(strfileurl))
                                    {
                                        isTrue = this.CreateSmallImage(rawfileurl, ref strfileurl);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                isTrue = false;
                                LogHelper.WriteLog(GetType(), "下载图片异常：" + ex);
                            }
                            finally
                            {
                                // Runs even after an exception, so other bubbles polling in
                                // DownloadImageStart for the same file stop waiting.
                                DownloadImageCompleted(rawfileurl);
                            }
                            // strfileurl, rawfileurl and isLoadEvent are captured variables, so
                            // the UI callback sees the values the worker set; only this callback
                            // touches the control.
                            DispatcherHelper.BeginInvoke(new Action(() =>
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
                            }));
                        });
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Formats the bubble's send time to the millisecond as 17 digits and appends the picture
        /// index, so picture 2 of a message ends in "...0422" when the milliseconds are 042.
        /// AppendImage1 and CheckSendSuccessImageName must use the same _dtSendTime to agree on
        /// names.
        /// </summary>
        private string GetSendTimeForImage(int imageIndex)
        {
            var dtSendTime = _dtSendTime;
            return dtSendTime.ToString("yyyyMMddHHmmssfff") + imageIndex.ToString();
        }
        /// <summary>
        /// Runs once the server time is known. It marks pictures openable, then copies each
        /// picture's current file to the time-stamped name under the target (Model.TargetId when a
        /// Model is set) and points the control there. Deleting the old file is best-effort.
        /// File.Copy does not overwrite, so an existing destination throws out to SetServerTime and
        /// leaves the remaining pictures at their old paths.
        /// </summary>
        private void CheckSendSuccessImageName(string targetId)
        {

            _canOpenImage = true;
            var targetId1 = Model == null ? targetId : Model.TargetId;
            if (string.IsNullOrEmpty(targetId1))
                return;
            foreach (var imageVo1 in _dictImage)
            {
                var imageVo = imageVo1.Value;
                string extent = System.IO.Path.GetExtension(imageVo.Name).ToLower();
                var location = imageVo1.Key.Location;
                var rawfileurl = CopyDataHelper.GetOriginalImageFileName(targetId1, imageVo.FileId, extent, GetSendTimeForImage(imageVo.ImageIndex)); 
                imageVo1.Key.Location = rawfileurl;
                File.Copy(location, rawfileurl, false);

                try
                {
                    File.Delete(location);
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// Does nothing when newFileName already exists; otherwise copies the first existing old
        /// file to it, overwriting, and leaves the old file in place. When no candidate exists,
        /// nothing happens.
        /// </summary>
        private static void CheckImageFileName(string newFileName, params string[] oldFileNames)
        {
            if (File.Exists(newFileName))
                return;
            foreach (var name in oldFileNames)
            {
                if (File.Exists(name))
                {
                    File.Copy(name, newFileName, true);
                    return;
                }
            }
        }
        /// <summary>
        /// Copies the source to a temporary file with a GUID name under TempSaveDir and works from
        /// that copy. For a GIF the copy itself becomes the thumbnail through the ref parameter, so
        /// the animation is kept and the copy is not deleted. Other formats get a thumbnail saved
        /// to smallFileName only if that file does not exist yet. A missing source returns false,
        /// and after an exception the method still returns true if smallFileName exists.
        /// </summary>
        public static bool CreateSmallImage(string fileName, ref string smallFileName)
        {
            try
            {
                if (!File.Exists(fileName))
                    return false;
                string extension = Path.GetExtension(fileName).ToLower();
                // TempSaveDir is concatenated directly with the GUID, so it must end with a path
                // separator.
                var tempSaveDir = ChatProcess2.TempSaveDir;
                var tempFileName = string.Format(@"{0}{1}{2}", tempSaveDir, Guid.NewGuid().ToString(), extension);
                var tempDir = System.IO.Path.GetDirectoryName(tempFileName);
                if (!Directory.Exists(tempDir))
                    Directory.CreateDirectory(tempDir);
                File.Copy(fileName, tempFileName);
                if (extension == ".gif")
                {

                    smallFileName = tempFileName;
                    return true;
                }



                using (var originalBitmap = WelriLix.Common.Common.ImageConvert.GetThumbnail(tempFileName, false, 200, 150))
                {
                    if (!File.Exists(smallFileName))
                    {
                        // The format detected from the file is preferred; the bitmap's RawFormat
                        // is used only when detection returns null.
                        var imageFormat = WelriLix.Common.Common.ImageConvert.GetImageFormat(tempFileName) ??
                                             originalBitmap.RawFormat;
                        originalBitmap.Save(smallFileName, imageFormat);
                    }
                }
                File.Delete(tempFileName);
                return true;
            }
            catch (Exception ex)
            {
                if (File.Exists(smallFileName))
                    return true;
                LogHelper.WriteLog(typeof(RichTextboxDecoder), "创建图片缩略图出现异常：" + ex);
                return false;
            }
        }


        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="image"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool DownloadImage(Imagevo image, string fileName)
        {
            // Without a DownloadUrl the file service is used, with Size converted by
            // Convert.ToInt64, which throws for non-numeric text. With a URL the file is fetched
            // directly by WebClient, and any failure is logged and reported as false.
            if (string.IsNullOrEmpty(image.DownloadUrl))
            {
                return DownloadImage(Convert.ToInt64(image.Size), fileName, image.FileId);
            }
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers.Add("UserAgent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:67.0) Gecko/20100101 Firefox/67.0");
                    webClient.DownloadFile(image.DownloadUrl, fileName);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("下载文件失败，地址：" + image.DownloadUrl, ex);
                return false;
            }
        }
        /// <summary>
        /// 下载图片
        /// </summary>
        /// <param name="fileSize"></param>
        /// <param name="fileName"></param>
        /// <param name="imageId"></param>
        /// <returns></returns>
        private bool DownloadImage(long fileSize, string fileName, string imageId)
        {
            //下载图片
            var ev = new AutoResetEvent(false);
            // A new service instance per call. Status starts as Error, so a wait that ends without
            // a completion event counts as a failure.
            FileDownloadService service = SimpleIoc.Default.GetInstanceWithoutCaching<FileDownloadService>();
            DownloadStatus status = DownloadStatus.Error;
            service.DownloadCompleted += (sender, args) =>
            {
                status = args.Status;
                ev.Set();
            };
            // Voice downloads pass 0 as the size.
            service.StartDownload(fileSize, fileName, imageId, null, true);
            // Waits at most 120000 ms, two minutes, blocking the calling thread.
            ev.WaitOne(120000);

            //下载图片
            if (status == DownloadStatus.Success)
                return true;
            //状态不为成功，删除失败图片
            if (File.Exists(fileName))
            {
                // A partially written file is removed so later checks with File.Exists do not
                // treat it as downloaded.
                File.Delete(fileName);
            }
            return false;

        }

        #region 图片事件加载
        /// <summary>
        /// 图片时间绑定
        /// </summary>
        /// <param name="expander"></param>
        private void LoadImageEvent(ImageExtendControl expander, string targetId)
        {

            // Attaches the context menu (copy first, then save-as), double-click opening, and the
            // hover adorner. Every left click on the picture is marked handled; only a double
            // click opens it.
            ContextMenu menu = new ContextMenu();
            MenuItem saveAsItem = new MenuItem();
            saveAsItem.Header = "另存为";
            saveAsItem.Click += (sender, e) =>
            {
                ImageSaveAsClick(expander);
            };

            MenuItem copyItem = new MenuItem();
            copyItem.Header = "复制";
            copyItem.Click += (sender, e) => { ImageCopyClick(expander); };

            menu.Items.Add(copyItem);
            menu.Items.Add(saveAsItem);
            expander.ContextMenu = menu;
            expander.PreviewMouseLeftButtonDown += (sender, args) =>
            {
                if (args.ClickCount == 2)
                {
                    OpenImage(expander, targetId);
                }
                args.Handled = true;
            };

            // AdornerLayer.GetAdornerLayer returns null when no adorner layer is found above the
            // control, so hovering then shows nothing.
            expander.MouseEnter += (sender, args) =>
            {
                var layer = AdornerLayer.GetAdornerLayer(expander);
                if (layer == null)
                    return;
                layer.Add(new ImageMouseEnterDecorator(expander));
            };
            expander.MouseLeave += (sender, args) =>
            {
                RemoveImageAdornerLayer(expander);
            };
        }

        /// <summary>
        /// Removes every adorner on this control, not only the hover one added on MouseEnter.
        /// </summary>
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
        /// False until SetServerTime runs for pictures being sent; AppendImage1 sets it at once for
        /// received ones.
        /// </summary>
        bool _canOpenImage = false;
        /// <summary>
        /// 打开图片
        /// </summary>
        /// <param name="expander"></param>
        private void OpenImage(ImageExtendControl expander,string targetId)
        {

            if (!_canOpenImage)
                return;
            try
            {
                var fileName = expander.Location;
                if (!File.Exists(fileName))
                {
                    AppFacde.GetInstance().SendNotification("_promptMsgByUI", "该图片已经被删除或者移动到其他位置。");
                    return;
                }
                try
                {
                    SelveVex.App.LoadImage(ChatProcess2.TempSaveDir, fileName, (Path.GetFileName(fileName).StartsWith(targetId)) ? targetId : null
                        , AppInitProxy.Instance.FileSaveAsPath, (Action<string>)((str) => { AppInitProxy.Instance.FileSaveAsPath = str; }));
                }
                catch (Exception ex)
                {
                    LogHelper.SaveLogInfo(GetType(), "开打图片出出错：" + ex, LogHelper.LogLevel.Exception);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetType(), "打开图片失败：" + ex);
            }

        }

        /// <summary>
        /// 打开单个图片
        /// </summary>
        /// <param name="fileName"></param>
        private void OpenImage(string fileName)
        {
            try
            {
                // Tries the shell's default handler first, then the system photo viewer through
                // rundll32, and finally shows an error dialog and selects the file in Explorer.
                Process.Start(fileName);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("调用默认看图软件打开失败", ex);
                try
                {
                    var sCmdLine = $"\"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)}\\Windows Photo Viewer\\PhotoViewer.dll\", ImageView_Fullscreen  {fileName} ";
                    string sCmdPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "rundll32.exe");
                    LogHelper.WriteLog($"调用系统默认的图片查看器打开图片，参数为：{sCmdPath} {sCmdLine}");
                    Process.Start(sCmdPath, sCmdLine);
                }
                catch (Exception iex)
                {
                    LogHelper.WriteLog("系统图片查看器打开图片失败", iex);
                    DialogHelper.ShowDialog(null, "打开图片失败！", "错误");
                    string args = string.Format("/select,\"{0}\"", fileName);
                    Process.Start("Explorer", args);
                }

            }

        }
        private void StartEXE(string startExePath, string[] strs)
        {
            using (Process proc = new Process())
            {



                string paths = string.Join(" ", strs.Select(str => { return string.Format(@""" {0} """, str); }));
                var procStartInfo = new ProcessStartInfo(startExePath, paths);

                procStartInfo.Verb = "runas"; //以管理员权身份启动

                proc.StartInfo = procStartInfo;
                proc.StartInfo.WorkingDirectory = new DirectoryInfo(startExePath + @"..\..\").FullName;
                proc.StartInfo.UseShellExecute = false;
                //重定向标准输入 
                proc.StartInfo.RedirectStandardInput = true;
                //重定向标准输出 
                proc.StartInfo.RedirectStandardOutput = true;
                //重定向错误输出 
                proc.StartInfo.RedirectStandardError = true;
                proc.StartInfo.CreateNoWindow = false;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                try
                {
                    var ps =
                        Process.GetProcessesByName(proc.StartInfo.FileName.Substring(0,
                            proc.StartInfo.FileName.Length - 4)).FirstOrDefault();
                    proc.Start();
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// Offers PNG, JPG and BMP filters, plus GIF when the source is a GIF. FilterIndex is
        /// 1-based: ".jpg" and ".jpeg" match the second filter and give 2, while an extension no
        /// filter contains gives -1 and falls back to 1. The chosen folder is remembered before the
        /// source is checked, and the file is re-saved through System.Drawing rather than copied
        /// byte for byte.
        /// </summary>
        private void ImageSaveAsClick(ImageExtendControl image)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            var extents = Path.GetExtension(image.Location).ToLower();
            var filters = new List<string>()
            {
                "PNG 文件(.png)|*.png",
                "JPG 文件(*.jpg;*.jpeg)|*.jpg",
                "BMP 文件(*.bmp)|*.bmp",
            };
            if (extents.Contains(".gif"))
                filters.Add("GIF 文件(*.gif)|*.gif");
            dialog.Filter = string.Join("|", filters);

            dialog.DefaultExt = extents;
            dialog.OverwritePrompt = true;
            var filterIndex = filters.FindIndex(filter =>
            {
                return filter.Contains(extents);
            });
            dialog.FilterIndex = (filterIndex < 0 ? 0 : filterIndex) + 1;
            dialog.SupportMultiDottedExtensions = false;
            // The suggested name always ends in .png, whatever the source extension.
            dialog.FileName = GetSaveImageFileName(extents);
            var defalutpath = AppInitProxy.Instance.ImageSaveAsPath;
            if (!string.IsNullOrEmpty(defalutpath) && Directory.Exists(defalutpath))
                dialog.InitialDirectory = defalutpath;
            if (DialogResult.OK == dialog.ShowDialog())
            {
                try
                {
                    AppInitProxy.Instance.ImageSaveAsPath = Path.GetDirectoryName(dialog.FileName);

                    var filename = image.Location;
                    if (!File.Exists(filename))
                        return;
                    using (Bitmap bitmap = new Bitmap(filename))
                    {
                        bitmap.Save(dialog.FileName);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(GetType(), ex);
                }
            }
        }
        /// <summary>
        /// 获取保存图片的文件名称
        /// </summary>
        /// <param name="extents"></param>
        /// <returns></returns>
        private string GetSaveImageFileName(string extents)
        {
            // Random value 0 to 999, padded to three digits, so 7 becomes "007" after the seconds.
            var random = new Random().Next(1000);
            return string.Format("Messenger_{0}{1:000}.png", DateTime.Now.ToString("yyyyMMddHHmmss"), random);
        }
        /// <summary>
        /// 复制功能
        /// </summary>
        /// <param name="expander"></param>
        private void ImageCopyClick(ImageExtendControl expander)
        {
            // Puts the picture on the clipboard both as a bitmap for other programs and as a
            // one-item JSON list under the "MessengerCopy" format for this program's own paste.
            // Passing true keeps the data after the application exits, and the file image is
            // disposed only after the clipboard has taken it.
            DataObject data;
            var filePath = expander.Location;
            if (!File.Exists(filePath))
                return;
            string parserStr =
                JsonConvert.SerializeObject(new List<MessageParserData>()
                {
                CopyDataHelper.GetImageDecode(filePath)
                });
            System.Drawing.Image sourceImage = null;
            sourceImage = System.Drawing.Image.FromFile(filePath);
            data = new DataObject(sourceImage);
            data.SetData("MessengerCopy", parserStr);
            Clipboard.SetDataObject(data, true);

            if (sourceImage != null)
                sourceImage.Dispose();
        }

        #endregion


        /// <summary>
        /// 增加链接消息
        /// </summary>
        /// <param name="para"></param>
        public Hyperlink AppendUrl(Paragraph para, string text, string url)
        {
            // The shown text and the target may differ. NavigateUri is set so the Hyperlink raises
            // RequestNavigate, and the handler launches the original url only when TryGetWebUri
            // accepts it.
            Run run = new Run();
            Hyperlink link = new Hyperlink(run);
            run.Text = text;
            link.NavigateUri = new System.Uri(url, System.UriKind.RelativeOrAbsolute);
            link.RequestNavigate += (sender, e) =>
            {
                Uri webUri;
                if (TryGetWebUri(url, out webUri))
                    Process.Start(webUri.AbsoluteUri);
            };
            para.Inlines.Add(link);
            return link;
        }

        private static bool TryGetWebUri(string url, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrWhiteSpace(url))
                return false;
            var text = url.Trim();
            if (!Uri.TryCreate(text, UriKind.Absolute, out uri) || uri.IsFile || uri.IsUnc)
            {
                if (!Uri.TryCreate("http://" + text, UriKind.Absolute, out uri))
                    return false;
            }
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto;
        }


        /// <summary>
        /// 增加抖动消息
        /// </summary>
        /// <param name="para"></param>
        /// <param name="sendNo"></param>
        /// <param name="targetId"></param>
        /// <param name="isSendMsg">是否自己发送的消息</param>
        /// <returns></returns>
        public Span AppendShake(Paragraph para, string sendNo, string targetId, bool isSendMsg)
        {
            // A null paragraph returns null. Both branches look up the name by targetId, fall back
            // to a placeholder when the user is unknown, and add the notice with AppendText's
            // default style.
            if (para == null)
                return null;
            string content = string.Empty;
            if (isSendMsg)
            {
                string toUserName = string.Empty;
                var user = UserProxy.Instance.GetUserBy(targetId);
                toUserName = user == null ? "未知" : user.UserName;
                content = string.Format("你向【{0}】发送了一个窗口抖动", toUserName);
            }
            else
            {
                string fromUserName = string.Empty;
                var user = UserProxy.Instance.GetUserBy(targetId);
                fromUserName = user == null ? "未知" : user.UserName;
                content = string.Format("【{0}】给你发了一个窗口抖动", fromUserName);
            }
            return AppendText(para, content);
        }
        /// <summary>
        /// 追加换行信息
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public LineBreak AppendNewLine(Paragraph para)
        {
            // A null paragraph returns null; otherwise the break is added and returned.
            if (para == null)
                return null;
            LineBreak breakLine = new LineBreak();
            para.Inlines.Add(breakLine);
            return breakLine;
        }

        /// <summary>
        /// Returns a detached break that the caller must add to a paragraph itself.
        /// </summary>
        public LineBreak AppendNewLine()
        {
            return new LineBreak();
        }


        /// <summary>
        /// 追加离线文件
        /// </summary>
        /// <param name="para"></param>
        /// <param name="filevo"></param>
        /// <param name="sendTime"></param>
        /// <param name="isSendMsg"></param>
        /// <param name="fromNo"></param>
        /// <param name="toUserNO"></param>
        /// <param name="fileReceiveKey"></param>
        /// <returns></returns>
        public FileRecordItem AppendFile(Paragraph para, Filevo filevo, string sendTime, bool isSendMsg, string fromNo, string toUserNO, string fileReceiveKey, bool isPcSend,bool isGroup)
        {
            // A null filevo returns null. When no stored record exists, a removal message is sent
            // under this file's token, so any online-file bubble registered for the same id
            // removes itself, and a new record with status "0" is inserted. For own PC-sent files,
            // the stored status is replaced in memory by filevo's status.
            if (filevo == null)
                return null;
            FileRecordItem fileReItem = new FileRecordItem();
            fileReItem.Filevo = filevo;
            fileReItem.FromNo = fromNo;
            fileReItem.ToUserNo = toUserNO;
            fileReItem.FileReceiveKey = fileReceiveKey;
            var fileInfo = FileProxy.GetInstance().GetFileInfo(filevo.FileId)?.FirstOrDefault();
            if (fileInfo == null)
            {
                Messenger.Default.Send(filevo.FileId, GetRemoveOnlineFileMessageToken(filevo.FileId));
                fileInfo = new fileInfoModel();
                fileInfo.fileId = filevo.FileId;
                fileInfo.fileType = filevo.FileType;
                fileInfo.mtime = sendTime;
                fileInfo.name = filevo.Name;
                fileInfo.size = filevo.Size;
                fileInfo.status = "0";
                FileProxy.GetInstance().Insert(fileInfo);
            }
            else if (isSendMsg && isPcSend)
            {
                fileInfo.status = filevo.Status;
            }
            // A missing sourceUrl defaults to the save-as folder plus the file name.
            if (string.IsNullOrEmpty(fileInfo.sourceUrl))
                fileInfo.sourceUrl = Path.Combine(AppInitProxy.Instance.FileSaveAsPath, filevo.Name);
            // The second argument is true only for files sent by the current user from somewhere
            // other than the PC.
            fileReItem.SetFileInfo(fileInfo, !isPcSend & isSendMsg, isGroup);
            fileReItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            // The control is 30 units narrower than the paragraph's inner width: a bubble width of
            // 487 with a 12-unit left margin gives 487 - 12 - 30 = 445.
            fileReItem.Width = _width - para.Margin.Left - para.Margin.Right - para.Padding.Left - para.Padding.Right - 30;
            para.Inlines.Add(fileReItem);
            this.FileRecordItem = fileReItem;
            return fileReItem;
        }

        /// <summary>
        /// 在线文件
        /// </summary>
        /// <param name="para"></param>
        /// <param name="filevo"></param>
        /// <param name="sendTime"></param>
        /// <param name="isSendMsg"></param>
        /// <param name="targetId"></param>
        /// <param name="fileReceiveKey"></param>
        public void AppendOnLineFile(Paragraph para, OnLineFileVo filevo, string sendTime, bool isSendMsg, string targetId, string fileReceiveKey,bool isGroup)
        {
            // Returns without adding anything when filevo or its SendInfo is null. The control's
            // model is cleaned up when the control unloads.
            if (filevo == null)
                return;
            if (filevo.SendInfo == null)
                return;

            FileRecordControl fileRc = new FileRecordControl();
            FileRecordControlModel fileControlModel = new FileRecordControlModel(filevo, isSendMsg, targetId, fileReceiveKey,isGroup);
            fileRc.Unloaded += (sender, args) =>
            {
                fileControlModel.Cleanup();
            };
            fileRc.DataContext = fileControlModel;
            fileRc.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            fileRc.Width = _width - para.Margin.Left - para.Margin.Right - para.Padding.Left - para.Padding.Right - 30;
            para.Inlines.Add(fileRc);
            // Set before InitModel so the model can already ask this bubble to register for
            // removal while it initializes.
            fileControlModel.RemoveMessageAction = RegistRemoveMessage;
            fileControlModel.InitModel();
        }

        /// <summary>
        /// Token text is the enum name, an underscore and the file key; AppendFile and
        /// RegistRemoveMessage must build it the same way to reach each other.
        /// </summary>
        private string GetRemoveOnlineFileMessageToken(string fileKey)
        {
            return string.Format("{0}_{1}", MessengerTokenEnum.RemoveOnlineFileMessage, fileKey);
        }

        private void RegistRemoveMessage(string fileKey)
        {
            // Registrations are tied to this instance and are dropped by OnUnloaded through
            // Messenger.Unregister.
            Messenger.Default.Register<string>(this, GetRemoveOnlineFileMessageToken(fileKey), RemoveMessage);
        }
        /// <summary>
        /// The message payload is ignored: any message on the token removes this whole bubble from
        /// its parent document.
        /// </summary>
        private void RemoveMessage(string removeFileKey)
        {
            try
            {
                var doc = this.Parent as FlowDocument;
                if (doc == null)
                    return;
                doc.Blocks.Remove(this);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("", ex);
            }
        }

        /// <summary>
        /// 消息头部的时间
        /// </summary>
        private Run runSendTime;

        /// <summary>
        /// 发送时间
        /// </summary>
        private DateTime _dtSendTime;

        /// <summary>
        /// 撤回当前消息
        /// </summary>
        public void Revoke()
        {
            // Only sends the revoke request through the XMPP proxy; the bubble's own content
            // changes when the revoke notice arrives through Messenger.
            var chatMessageModel = Model;
            if (chatMessageModel == null)
                return;
            XMPPServerProxy.Instance.RevokeMessage(chatMessageModel);
        }

        /// <summary>
        /// Revocable only when not already revoked, a Model is set, the current user sent it, and
        /// no failure was reported through SetSendCompleted.
        /// </summary>
        public bool GetCanRevoke()
        {
            //不能重复撤回
            if (_isRevokeMessage)
                return false;
            //消息模型为空
            var chatMessageModel = Model;
            if (chatMessageModel == null)
                return false;

            //不是自己发送
            if (chatMessageModel.FromUserNo != UserProxy.Instance.CurrentUserNo)
                return false;
            //不是发送成功消息不能撤回
            return this._isSendCompleted;
        }
        /// <summary>
        /// 根据撤回回复，追加文本内容
        /// </summary>
        /// <param name="revoke"></param>
        private void AppendRevokeMessage(Revoke revoke)
        {
            // Notices for other messages are ignored, which also skips every notice while Model is
            // null.
            if (revoke == null)
                return;

            //消息模型为空
            var chatMessageModel = Model;
            if (chatMessageModel == null)
                return;
            if (chatMessageModel.MsgId != revoke.MsgId)
                return;

            AppendRevokeMessage();
        }

        /// <summary>
        /// 追加撤回的消息
        /// </summary>
        public void AppendRevokeMessage()
        {
            //创建一个内容容器 
            String str = String.Format("{0}撤回了一条消息", SendName);
            // Queued to the UI thread. It clears all blocks, header included, and leaves one
            // paragraph with the revoke text built from SendName.
            Dispatcher.BeginInvoke(new Action(() =>
            {

                Blocks.Clear();
                Paragraph parMessage = CreateContentParagraph();
                AppendText(parMessage, str);
                Blocks.Add(parMessage);

            }));
        }

        #region 下载图片状态维护
        /// <summary>
        /// 下载的图片集合
        /// </summary>
        private static List<string> _downloadFileList = new List<string>();
        /// <summary>
        /// Guards _downloadFileList, which is static and therefore shared by every bubble in the
        /// process.
        /// </summary>
        private static object _lockImage = new object();

        /// <summary>
        /// 开始下载图片，如果图片正在被下载，则等待下载完成并返回图片是否存在。
        /// 如果图片没有被下载，则标记为正在下载，返回false
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static bool DownloadImageStart(string fileName)
        {
            // Blocks the caller, polling every 100 ms on a snapshot of the list until the other
            // download is gone, so it must run off the UI thread.
            lock (_lockImage)
            {
                if (!_downloadFileList.Contains(fileName))
                {
                    _downloadFileList.Add(fileName);
                    return false;
                }
            }
            do
            {
                Thread.Sleep(100);
            } while (_downloadFileList.ToList().Contains(fileName));//等待其他线程下载完成
            return File.Exists(fileName);
        }
        /// <summary>
        /// 下载完成，移除正在下载标记
        /// </summary>
        /// <param name="fileName"></param>
        private static void DownloadImageCompleted(string fileName)
        {
            // Removing a name that is not in the list does nothing, so calling this after a
            // download that never registered is harmless.
            lock (_lockImage)
            {
                _downloadFileList.Remove(fileName);
            }
        }

        #endregion

        /// <summary>
        /// 显示上下文按钮
        /// </summary>
        public void ShowSyncContextText(Action ShowContext)
        {
            // Needs the header from SetHeader. Adds a hidden link-style button inside a Grid in
            // the header paragraph, and the button shows only while the pointer is over the
            // bubble. Each call adds another button and another pair of hover handlers.
            if (_headerParagraph == null)
                return;
            Button btn = new Button();
            btn.Visibility = Visibility.Hidden;
            btn.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            btn.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            btn.Margin = new System.Windows.Thickness(20, 0, 2, -2);
            btn.Content = "查看上下文";
            btn.Style = System.Windows.Application.Current.Resources["LinkTextButtonStyle"] as Style;
            btn.FontSize = 12;
            btn.Padding = new Thickness(0);
            Grid grid = new Grid();
            grid.Children.Add(btn);
            _headerParagraph.Inlines.Add(grid);
            btn.Click += (sender, args) =>
            {
                ShowContext();
            };
            this.MouseEnter += (sender, args) =>
              {
                  btn.Visibility = Visibility.Visible;
              };
            this.MouseLeave += (sender, args) =>
              {
                  btn.Visibility = Visibility.Hidden;
              };
        }
    }
}
