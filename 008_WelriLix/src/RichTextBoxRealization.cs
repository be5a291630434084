/*
 * Converts a WPF RichTextBox's content to a protocol string, and renders incoming chat messages
 * into a receive RichTextBox. RichTextBoxToString walks each paragraph's inlines. It emits run
 * text, a picture protocol for image controls, and ProtocolFactory.EnterCode for line breaks and
 * paragraph ends. The AppendRecvRichTextBox overloads split the message on emoticon and
 * user-bitmap delimiters and fill one Paragraph through TextRun, AddEmoticon and AddUserImage.
 * AppendMessage then adds that paragraph to the speaker's List or starts a new List under a
 * header. AddToMySelf copies the send box into the receive box and records its new image controls
 * in the static LoadingImgList, which ReplaceReceiveRichTextBoxImage later refills from a file and
 * empties.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using WelriLix.Common;
using WelriLix.Ui.Controls.WPF.Controls;
using System.Windows.Media;
using WelriLix.Ui.Controls;
using System.IO;
using System.Linq;
namespace WelriLix
{
    /// <summary>
    /// 富文本框的实现类
    /// </summary>
    public class RichTextBoxRealization
    {

        #region 保存小表情的xml
        /// <summary>
        /// 保存小表情的xml
        /// </summary>
        public static string FacePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"Images\face\Elfinface.xml");
        /// <summary>
        /// 系统表情压缩包所在位置
        /// </summary>
        public static string syscomponent = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        #endregion

        /// <summary>
        /// 自己发送的图片控件
        /// </summary>
        private static List<ImageExtendControl> LoadingImgList = new List<ImageExtendControl>();

        #region 将富文本框转化成string
        /// <summary>
        /// 将富文本框转化成string
        /// </summary>
        /// <param name="_rtb"></param>
        /// <returns></returns>

        public static string RichTextBoxToString(RichTextBox _rtb)
        {
            // The result is built by concatenation; each paragraph appends NewLine after its
            // inlines, so the string ends with one extra separator that is trimmed below.
            string s_RtbRichtext = "";
            var _doc = _rtb.Document;
            // Only Paragraph children are visited, so other top-level blocks such as a List
            // contribute nothing to the string.
            var paras = LogicalTreeHelper.GetChildren(_rtb.Document);
            string NewLine = ProtocolFactory.EnterCode;
            foreach (Paragraph para in paras.OfType<Paragraph>())
            {
                foreach (Inline Inline in para.Inlines)
                {
                    if (Inline is Run)
                    {
                        Run run = Inline as Run;
                        s_RtbRichtext += run.Text;
                    }
                    else if (Inline is InlineUIContainer)
                    {
                        InlineUIContainer inLineui = Inline as InlineUIContainer;
                        // Only ImageExtendControl children are serialized; any other element
                        // inside an InlineUIContainer is dropped from the output.
                        if (inLineui.Child is ImageExtendControl)
                        {
                            ImageExtendControl imageex = inLineui.Child as ImageExtendControl;
                            s_RtbRichtext += ProtocolFactory.GetPictireProtocol(imageex);
                        }
                    }
                    else if (Inline is LineBreak)
                    {
                        s_RtbRichtext += NewLine;
                    }
                }
                s_RtbRichtext += NewLine;
            }
            int index = NewLine.Length;
            // LastIndexOf finds the separator appended after the final paragraph; for paragraphs
            // "a" and "b" the text is "a"+NL+"b"+NL and trimming gives "a"+NL+"b".
            int lastIndex = s_RtbRichtext.LastIndexOf(NewLine);
            if (lastIndex > 0)
            {
                s_RtbRichtext = s_RtbRichtext.Substring(0, lastIndex);
            }
            // A single empty paragraph yields exactly NewLine with lastIndex 0, so the trim above
            // is skipped and this check turns it into an empty string.
            if (string.Compare(s_RtbRichtext, NewLine) == 0)
            {
                s_RtbRichtext = "";
            }
            return s_RtbRichtext;
        }
        #endregion


        #region 普通消息窗口补充（机器人）
        /// <summary>
        /// 补充消息
        /// </summary>
        /// <param name="_rtbRecv">消息窗口</param>
        /// <param name="font">说话字体</param>
        /// <param name="ShowName">说话昵称</param>
        /// <param name="FromUID">说话者标识</param>
        /// <param name="MessageContent">消息内容</param>
        /// <param name="TypeTime">显示时间类型</param>
        /// <param name="hColor">显示昵称颜色</param>
        public static void AppendRecvRichTextBox(RichTextBox _rtbRecv, FontClass font, string ShowName, int FromUID, string MessageContent, ShowTime TypeTime = ShowTime.Current, HeaderColor hColor = HeaderColor.Green, string time = null)
        {
            // Robot messages are scanned only for system emoticons and hyperlinks; there is no
            // user-bitmap parsing in this overload.
            Paragraph para = new Paragraph();
            AppendMsgRichTextBox(para, font, MessageContent);
            // AppendMessage returns null when the paragraph was merged into the previous List, so
            // only a newly created List needs adding to the document.
            List blist = AppendMessage(_rtbRecv, FromUID, ShowName, hColor, para, TypeTime, time);
            if (blist != null)
            {
                _rtbRecv.Document.Blocks.Add(blist);
            }
            _rtbRecv.ScrollToEnd();
        }

        #region 普通消息窗口添加说话信息（机器人）
        /// <summary>
        /// 普通消息窗口添加说话信息
        /// </summary>
        /// <param name="_rtbRecv"></param>
        /// <param name="FromUID"></param>
        /// <param name="ShowName"></param>
        /// <param name="hColor"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        private static List AppendMessage(RichTextBox _rtbRecv, int FromUID, string ShowName, HeaderColor hColor, Paragraph para, ShowTime TypeTime = ShowTime.Current, string time = null) {
            // The last block counts as the same speaker only if it is a List whose Tag text equals
            // FromUID; a header paragraph or the plain notice from AddToMySelf(RichTextBox) starts
            // a new group.
            bool isSameUser = false; //是否是相同的同事
            List oldlist = _rtbRecv.Document.Blocks.LastBlock as List;
            if (oldlist != null && oldlist.Tag.ToString() == FromUID.ToString())
            {
                isSameUser = true;
            }
            if (isSameUser)
            {
                // When a second message joins a group, the whole list switches from no marker to
                // Disc, so every message in the group shows a bullet.
                oldlist.MarkerStyle = TextMarkerStyle.Disc;
                ListItem listitem = new ListItem();
                listitem.Blocks.Add(para);
                oldlist.ListItems.Add(listitem);
                return null;
            }
            else
            {
                // The header is added to the document here, while the new List is returned for the
                // caller to add afterwards; this order keeps the name and time line above the
                // messages.
                _rtbRecv.Document.Blocks.Add(AddHeader(ShowName, hColor, TypeTime, time));
                ListItem listItem1 = new ListItem();
                List chatcontent = new List(listItem1);
                // Storing FromUID in Tag is what lets the next call recognise a consecutive
                // message from the same speaker.
                chatcontent.Tag = FromUID;
                chatcontent.Margin = new Thickness(20, 0, 0, 0);
                chatcontent.MarkerOffset = 10;
                chatcontent.MarkerStyle = TextMarkerStyle.None;
                listItem1.Blocks.Add(para);
                return chatcontent;
            }
        }
        #endregion


        #endregion


        #region 普通消息窗口补充（非机器人）
        /// <summary>
        /// 补充消息
        /// </summary>
        /// <param name="_rtbRecv">消息窗口</param>
        /// <param name="font">说话字体</param>
        /// <param name="ShowName">说话昵称</param>
        /// <param name="FromUID">说话者标识</param>
        /// <param name="MessageContent">消息内容</param>
        /// <param name="TypeTime">显示时间类型</param>
        /// <param name="hColor">显示昵称颜色</param>
        public static void AppendRecvRichTextBox(RichTextBox _rtbRecv, FontClass font, string ShowName, int FromUID, string MessageContent, Dictionary<string, string> listBmpObj, ShowTime TypeTime = ShowTime.Current, HeaderColor hColor = HeaderColor.Blue, string time = null)
        {
            Paragraph para = new Paragraph();
            string tempmessage = MessageContent;
            while (true)
            {
                // Scans for a bmpLeft…bmpRight pair; the text between is a key into listBmpObj.
                int emoticonLeftFirstIndex = tempmessage.IndexOf(ProtocolFactory.bmpLeft);
                // The right delimiter is searched only after the left one, so it cannot match
                // inside the left delimiter itself.
                int emoticonRightFirstIndex = emoticonLeftFirstIndex < 0 ? -1 : tempmessage.IndexOf(ProtocolFactory.bmpRight, emoticonLeftFirstIndex + ProtocolFactory.bmpLeft.Length);
                if (emoticonLeftFirstIndex < 0 || emoticonRightFirstIndex < 0) break;
                // For "hi " + bmpLeft + "k1" + bmpRight + " there", normalmsg is "hi ", emoname is
                // "k1" and the loop continues with " there".
                string normalmsg = tempmessage.Substring(0, emoticonLeftFirstIndex);

                emoticonLeftFirstIndex += ProtocolFactory.bmpLeft.Length;
                string emoname = tempmessage.Substring(emoticonLeftFirstIndex, emoticonRightFirstIndex - emoticonLeftFirstIndex);


                if (!string.IsNullOrEmpty(normalmsg))
                {
                    // Text before each user image still goes through the system-emoticon scan and
                    // hyperlink parsing.
                    AppendMsgRichTextBox(para, font, normalmsg);
                }
                // The dictionary is indexed directly, so a key missing from listBmpObj throws
                // KeyNotFoundException.
                AddUserImage(para, emoname, listBmpObj);

                emoticonRightFirstIndex += ProtocolFactory.bmpRight.Length;
                tempmessage = tempmessage.Substring(emoticonRightFirstIndex);
            }
            // The text after the last user image goes straight to TextRun, without the
            // system-emoticon scan.
            TextRun(tempmessage, font, para);
            List blist = AppendMessage(_rtbRecv, FromUID, ShowName, hColor, para, TypeTime, time);
            if (blist != null)
            {
                _rtbRecv.Document.Blocks.Add(blist);
            }
            _rtbRecv.ScrollToEnd();
        }
        #endregion

        #region 显示消息MessageContent
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="para"></param>
        /// <param name="font"></param>
        /// <param name="MessageContent"></param>
        private static void AppendMsgRichTextBox(Paragraph para, FontClass font, string MessageContent)
        {
            string tempmessage = MessageContent;
            while (true)
            {
                int emoticonLeftFirstIndex = tempmessage.IndexOf(ProtocolFactory.EmoticonLeft);
                if (emoticonLeftFirstIndex < 0) break;
                // Adding 1 puts the end index one character past the start of EmoticonRight; a
                // failed IndexOf (-1) becomes 0, which the next check catches.
                int emoticonRightFirstIndex = tempmessage.IndexOf(ProtocolFactory.EmoticonRight, emoticonLeftFirstIndex) + 1;
                if (emoticonRightFirstIndex <= 0) break;
                string normalmsg = tempmessage.Substring(0, emoticonLeftFirstIndex);
                // With one-character delimiters, "x"+L+"n"+R+"y" gives a left index of 1 and an
                // end of 4, so emoname is L+"n"+R with its delimiters, and "y" remains.
                string emoname = tempmessage.Substring(emoticonLeftFirstIndex, emoticonRightFirstIndex - emoticonLeftFirstIndex);
                // TextRun ignores empty strings, so adjacent emoticons add no empty runs.
                TextRun(normalmsg, font, para);
                AddEmoticon(para, emoname);
                tempmessage = tempmessage.Substring(emoticonRightFirstIndex);
            }
            TextRun(tempmessage, font, para);
        }
        #endregion

        #region 头部添加
        /// <summary>
        ///  添加Header显示人名和时间
        /// </summary>
        /// <param name="TypeTime"></param>
        /// <returns></returns>
        public static Paragraph AddHeader(string ShowName, HeaderColor hColor = HeaderColor.Blue, ShowTime TypeTime = ShowTime.Current, string time = null)
        {
            Paragraph HeaderContent = new Paragraph();
            Run hRun = new Run();
            // The current local time is used for ShowTime.Current; otherwise the caller's time
            // string is shown as given, and null leaves only the name and a space.
            if (TypeTime == ShowTime.Current)
            {
                hRun.Text = ShowName + " " + DateTime.Now.ToString();
            }
            else
            {
                hRun.Text = ShowName + " " + time;
            }

            // Every colour other than Green renders as Blue.
            if (hColor == HeaderColor.Green)
            {
                hRun.Foreground = Brushes.Green;
            }
            else
            {
                hRun.Foreground = Brushes.Blue;
            }
            HeaderContent.Inlines.Add(hRun);
            return HeaderContent;
        }
        #endregion

        #region 截取字符串以解析出图片
        /// <summary>
        /// 截取字符串以解析出图片
        /// </summary>
        /// <param name="para"></param>
        /// <param name="Emoticon"></param>
        public static void AddEmoticon(Paragraph para, string Emoticon)
        {
            // Removes every occurrence of both delimiters to get the bare emoticon name used in
            // the resource path.
            string realCoticon = Emoticon.Replace(ProtocolFactory.EmoticonLeft, "").Replace(ProtocolFactory.EmoticonRight, "");
            ImageExtendControl imgext = new ImageExtendControl();
            imgext.Stretch = Stretch.None;
            imgext.Visibility = Visibility.Visible;
            // The name and ".gif" are appended to the application base directly, with no separator
            // added.
            string s = syscomponent + realCoticon + ".gif";
            try
            {
                // The path is looked up as a relative resource Uri; any failure to find or decode
                // the image falls to the catch block.
                var aa = Application.GetResourceStream(new Uri(s, UriKind.Relative)).Stream;
                var b = new System.Drawing.Bitmap(aa);
                imgext.Image = b;
                // ToolTip carries the picture type name, marking this as a system emoticon; unlike
                // AddUserImage, no Tag is set.
                imgext.ToolTip = ProtocolFactory.PictrueType.System.ToString();
                para.Inlines.Add(imgext);
            }
            catch (Exception)
            {
                // On failure, the original delimited text is shown as plain text, so the message
                // content is kept.
                para.Inlines.Add(Emoticon);
            }
        }

        /// <summary>
        /// 将用户传过来的图片编码转换后放到消息窗口
        /// </summary>
        /// <param name="para"></param>
        /// <param name="Emoticon"></param>
        public static void AddUserImage(Paragraph para, string key, Dictionary<string, string> listBmp)
        {
            ImageExtendControl imgext = new ImageExtendControl();
            imgext.Stretch = Stretch.None;
            imgext.Visibility = Visibility.Visible;
            string strbitmap = listBmp[key];

            // An invalid Base64 value throws FormatException before any control is added.
            var bt1 = Convert.FromBase64String(strbitmap);
            string _imgName = key + ".bmp";
            // The decoded bytes are written to a file named after the key and are also decoded in
            // memory for display.
            OperateImage.WriteToFile(bt1, _imgName);
            System.Drawing.Bitmap bmp = OperateImage.MSBytesToBmp(bt1);
            imgext.Image = bmp;
            // Tag holds the key and ToolTip marks a user picture; AddToMySelf copies an image only
            // when both are set.
            imgext.Tag = key;
            imgext.ToolTip = ProtocolFactory.PictrueType.User.ToString();
            para.Inlines.Add(imgext);
        }
        #endregion


        #region 进一步截取字符串以解析出文字超链接
        /// <summary>
        /// 解析文字中的超链接并添加到段落
        /// </summary>
        /// <param name="content"></param>
        /// <param name="_FontClass"></param>
        /// <param name="_para"></param>
        public static void TextRun(string content, FontClass _FontClass, Paragraph _para)
        {
            // Every bmpRight occurrence is stripped, so stray closing delimiters never reach the
            // displayed text.
            content = content.Replace(ProtocolFactory.bmpRight, "");
            if (!string.IsNullOrEmpty(content))
            {
                // SetHyperText adds the text to the paragraph with the given font, handling any
                // hyperlinks.
                HyperLinkText.SetHyperText(content, _para, _FontClass);
            }
        }
        #endregion

        #region 自己给自己发消息
        public static void AddToMySelf(RichTextBox _rtbSend, string showName, RichTextBox _rtbReceive, FontClass _FontClass, int FromUID, HeaderColor hColor = HeaderColor.Blue)
        {
            Paragraph messageParagraph = new Paragraph();
            var Paragraphs = LogicalTreeHelper.GetChildren(_rtbSend.Document);
            foreach (Paragraph _aParagraph in Paragraphs.OfType<Paragraph>())
            {

                // Walks the send box the same way as RichTextBoxToString, but builds a display
                // paragraph instead of a protocol string.
                foreach (Inline _aInline in _aParagraph.Inlines)
                {
                    if (_aInline is Run)
                    {
                        Run _aRun = _aInline as Run;
                        HyperLinkText.SetHyperText(_aRun.Text, messageParagraph, _FontClass);
                    }
                    else if (_aInline is InlineUIContainer)
                    {
                        Paragraph emoticon = new Paragraph();
                        InlineUIContainer inLineui = _aInline as InlineUIContainer;
                        if (inLineui.Child is ImageExtendControl)
                        {
                            ImageExtendControl imageex = inLineui.Child as ImageExtendControl;
                            if (imageex.Tag != null && imageex.ToolTip != null)
                            {
                                // A new control is created rather than reusing the original,
                                // because a WPF element can have only one logical parent and the
                                // original still sits in the send box. It shares the same Image
                                // object.
                                ImageExtendControl Ctrltemp = new ImageExtendControl();
                                Ctrltemp.Stretch = Stretch.None;
                                Ctrltemp.Image = imageex.Image;
                                // The copy is recorded so ReplaceReceiveRichTextBoxImage can later
                                // swap in its bitmap.
                                LoadingImgList.Add(Ctrltemp);
                                messageParagraph.Inlines.Add(Ctrltemp);
                            }
                        }
                    }
                    else if (_aInline is LineBreak)
                    {
                        // The newline code is added as a text inline, mirroring the separator
                        // RichTextBoxToString emits for a line break.
                        messageParagraph.Inlines.Add(ProtocolFactory.EnterCode);
                    }
                }
                messageParagraph.Inlines.Add(ProtocolFactory.EnterCode);
            }
            // Removes the separator appended after the final paragraph, matching the trim in
            // RichTextBoxToString.
            messageParagraph.Inlines.Remove(messageParagraph.Inlines.LastInline);
            // No time type is passed, so a new header shows the current time.
            List blist = AppendMessage(_rtbReceive, FromUID, showName, hColor, messageParagraph);
            if (blist != null)
            {
                _rtbReceive.Document.Blocks.Add(blist);
            }
            _rtbReceive.ScrollToEnd();
            // The send box is cleared only after its content has been copied, then scrolled back
            // to the top.
            _rtbSend.Document.Blocks.Clear();
            _rtbSend.ScrollToHome();
        }
        #endregion

        #region 自己给自己发消息消息但是不显示名字
        /// <summary>
        /// 自己给自己发送的消息
        /// </summary>
        /// <param name="_rtbReceive"></param>
        public static void AddToMySelf(RichTextBox _rtbReceive)
        {
            Paragraph messageParagraph = new Paragraph();
            Run run = new Run();
            run.Text = "您发送的文字过多，请分条发送...........";
            messageParagraph.Inlines.Add(run);
            // The notice is added as a plain Paragraph, not a List, so the next message from any
            // speaker starts a new group with a header.
            _rtbReceive.Document.Blocks.Add(messageParagraph);
            _rtbReceive.ScrollToEnd();
        }
        #endregion

        #region 将RichTextBox的消息重新装配--小表情
        /// <summary>
        /// 将RichTextBox的消息重新装配
        /// </summary>
        /// <param name="_rtbSend"></param>
        public static void ReplaceReceiveRichTextBoxImage(RichTextBox _rtb)
        {
            foreach (ImageExtendControl item in LoadingImgList)
            {
                // Every control recorded by AddToMySelf receives a bitmap loaded from "temp.jpg".
                item.Image = OperateImage.OpenFileToBitmap("temp.jpg");
            }
            // Clearing the list means a later call affects only controls added after this one.
            LoadingImgList.Clear();
        }
        #endregion

        #region 当鼠标第一次进入content时，插入按钮的插入点不是富文本框的插入点

        /// <summary>
        /// 控制插入点位置
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="_ImgEx"></param>
        public static void ControlCaretPosition(RichTextBox rtb, ImageExtendControl _ImgEx)
        {

            TextSelection ts = rtb.Selection;
            // Clearing the selection first makes the image replace any selected content instead of
            // being inserted beside it.
            ts.Text = "";
            TextPointer tp = rtb.CaretPosition;
            // Creating the InlineUIContainer at the caret pointer inserts the image into the
            // document at that point.
            InlineUIContainer IUicontainer = new InlineUIContainer(_ImgEx, tp);
            TextPointer tp1 = IUicontainer.ElementEnd;
            // Moving the caret to the end of the new container makes further typing continue after
            // the image.
            rtb.CaretPosition = tp1;
        }

        /// <summary>
        /// 控制插入点位置
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="_ImgEx"></param>
        public static void ControlCaretPosition(RichTextBox rtb, ImageExpender _ImgEx)
        {
            TextSelection ts = rtb.Selection;
            ts.Text = "";
            TextPointer tp = rtb.CaretPosition;
            // Same insertion steps as the ImageExtendControl overload, for an ImageExpender
            // element.
            InlineUIContainer IUicontainer = new InlineUIContainer(_ImgEx, tp);
            TextPointer tp1 = IUicontainer.ElementEnd;
            rtb.CaretPosition = tp1;
        }
        #endregion

        #region 当拷贝的时候，遍历该富文本框的东西

        /// <summary>
        /// 测试复制的东西
        /// </summary>
        /// <param name="_rtbSend"></param>
        public static void TestCopyFromRichTextBox(RichTextBox _rtbSend)
        {
            var paras = LogicalTreeHelper.GetChildren(_rtbSend.Document);
            foreach (var item in paras)
            {

            }
            var blocks = _rtbSend.Document.Blocks;
            foreach (var item in blocks)
            {

            }
        }
        #endregion
    }
}
