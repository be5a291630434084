/*
 * Converts chat messages between their JSON wire form and lists of parsed elements, and renders
 * those elements as WPF rich text, one-line previews and broadcast paragraphs. On the way in,
 * GetMessageData HTML-decodes and deserializes a payload. DecodeMessage then either picks one
 * element from the message type or splits the content into text, face, image, newline, URL or
 * anchor elements, using one combined regex in RegexValue. EncodeMessage does the reverse, writing
 * the same [/code], <img key> and CRLF markers that the decoder looks for. The Decode overloads
 * pass the elements to RichTextboxDecoder, which reads the static ImageSaveDir, SmallImageDir and
 * VoiceSaveDir folders, so those must be set before images or voice are shown. Separate helpers
 * build file and project URLs, open chat windows, and decide whether a live meeting can be joined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelriLix.Common.Receive;
using WelriLix.Common;
using System.Text.RegularExpressions;
using WelriLix.DataAccess.XMPP;
using WelriLix.proxys;
using Newtonsoft.Json;

using System.Diagnostics;
using System.IO;
using System.Web;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Enum;
using System.Windows.Media.Animation;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject.MvcModel.Message;
using System.Threading.Tasks;
using System.Windows.Input;
using WelriLix.facd;
using WelriLix.PlainObject.Sqlite;
using WelriLix.mvc.proxys.GroupDir;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using Microsoft.Win32;
using WelriLix.Services;
using WelriLix.PlainObject.MessageParam;
using System.Threading;
using WelriLix.mvc.proxys.GroupInfoDir;
using System.Diagnostics;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.facd;
using WelriLix.PlainObject.Meeting;
namespace WelriLix
{
    /// <summary>
    /// 消息处理
    /// </summary>
    public class ChatProcess2
    {
        /// <summary>
        /// 回车符
        /// </summary>
        public static string EnterCode = "\r\n";
        /// <summary>
        /// 文件默认保存路径
        /// </summary>
        public static string FileSaveDir;
        /// <summary>
        /// 图片保存路径
        /// </summary>
        public static string ImageSaveDir;
        /// <summary>
        /// 临时路径，用于保存剪切板图片
        /// </summary>
        public static string TempSaveDir;
        /// <summary>
        /// 表情路径
        /// </summary>
        public static string SmallImageDir;
        /// <summary>
        /// 语音保存
        /// </summary>
        public static string VoiceSaveDir
        {
            // Decode passes this value to AppendVoice for every Voice element; no method of this
            // class assigns it.
            get;
            set;
        }

        static List<string> PrepareUploadFiles = new List<string>();
        /// <summary>
        /// 窗口抖动正则
        /// </summary>
        public static Regex ShakeReg = new Regex("<shake>");

        #region 正则
        /// <summary>
        /// 匹配超链接A的正则
        /// </summary>
        static string regexAUrl = @"\<a href=(?<q>'?)(?<aUrl>.+?)\k<q> target=\k<q>_blank\k<q>\>(?<aRemark>.+?)\</a\>";
        /// <summary>
        /// 匹配表情正则
        /// </summary>
        static string regexFace = @"\[/(?<faceId>[0-9]|[1-7][0-9]|80|100[1-9]|10[1-9][0-9]|11[0-1][0-9]|112[0-4])\]";
        /// <summary>
        /// 匹配网址正则
        /// </summary>
        static string regexUrl = @"(?<url>((WWW|www)|((http|ftp|https)://))(([a-zA-Z0-9\._-]+\.[a-zA-Z]{2,6})|([0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}))(:[0-9]{1,4})*(/[a-zA-Z0-9\&%_\./-~-!]*)?)";
        /// <summary>
        /// 匹配图片正则
        /// </summary>
        static string regexImage = @"<img key=""(?<imageId>{0})"">";
        /// <summary>
        /// 匹配回车正则
        /// </summary>
        static string regexNewline = @"(?<newLine>\r\n)";
        #endregion
        #region 获取

        /// <summary>
        /// Shorthand for the generic overload with ClientMessageData as the target type. Every
        /// IsXxx(string) check and both DecodeMessage overloads parse through it, so a malformed
        /// payload gives null in all of them.
        /// </summary>
        public static ClientMessageData GetMessageData(string mesg)
        {
            return GetMessageData<ClientMessageData>(mesg);
        }
        /// <summary>
        /// 解析json
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        /// 
        public static T GetMessageData<T>(string mesg) where T : ClientMessageData
        {
            // Null or empty input returns null without logging, the same result a failed parse
            // gives below, so callers need only one null check.
            if (string.IsNullOrEmpty(mesg))
            {
                return default(T);
            }
            // Entities such as &quot; are turned back into their characters before JSON parsing; a
            // payload with no entities passes through unchanged.
            string message = HttpUtility.HtmlDecode(mesg);
            try
            {
                return JsonConvert.DeserializeObject<T>(message);
            }
            catch (Exception ex)
            {
                // Any deserialization error is logged with the decoded text and then swallowed.
                // Plain text that is not JSON therefore becomes null here, and DecodeMessage
                // treats null as a plain text message.
                LogHelper.WriteLog(string.Format("解析数据错误：{0}\r\n{1}", message, ex));
            }
            return null;
        }

        /// <summary>
        /// 获取文本消息（用于搜索）
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static List<string> GetSearchStr(string message)
        {
            var re = new List<string>();
            var datas = ChatProcess2.DecodeMessage(message);
            foreach (var item in datas)
            {
                // Only Text and Url elements contribute, so a message holding just an image
                // returns an empty list. Input that is not JSON comes back as one Text element
                // holding the whole raw string.
                MessageParserType type = item.MessageParserType;
                if (type == MessageParserType.Text || type == MessageParserType.Url)
                {
                    re.Add(item.Text);
                }
            }
            return re;
        }


        /// <summary>
        /// 是否是窗口抖动
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsShake(ClientMessageData clientMessage) 
        {
            if (clientMessage == null)
            {
                return false;
            }
            // Both conditions must hold. The content must contain the <shake> marker that
            // EncodeMessage writes for a Shake element, and MsgType must name ChatType.shake,
            // either as a number or as the enum name (see IsChatType).
            bool flag = ChatProcess2.ShakeReg.Match(clientMessage.Content).Success && ChatProcess2.IsChatType(clientMessage.MsgType, new ChatType[] { ChatType.shake });
            return flag;
        }

        /// <summary>
        /// 是否是窗口抖动
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsShake(string message)
        {
            // Parses first, so any string that fails to parse gives false through the null check
            // of the other overload.
            return IsShake(GetMessageData(message));
        }

        /// <summary>
        /// 是否是自动回复
        /// </summary>
        /// <param name="clientMessage"></param>
        /// <returns></returns>
        public static bool IsAutoReply(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // Only the message type is tested here; unlike IsShake, the content is not examined.
            return IsChatType(clientMessage.MsgType, ChatType.AutoReply);
        }

        /// <summary>
        /// 是否是自动回复
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsAutoReply(string message)
        {
            return IsAutoReply(GetMessageData(message));
        }

        #region 文件

        /// <summary>
        /// 是否是文件接收回执
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsFileReceipt(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // DecodeMessage tests this type before all others, so a file receipt is never shown as
            // an attached file, even when Files is filled.
            return ChatProcess2.IsChatType(clientMessage.MsgType, new ChatType[] { ChatType.FileStatus });
        }

        /// <summary>
        /// 是否是文件接收回执
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsFileReceipt(string message)
        {
            return IsFileReceipt(GetMessageData(message));
        }

        /// <summary>
        /// 是否是在线文件传送
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsOnlineFileSend(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // Only MsgType is tested; DecodeMessage maps the same type to a single element built
            // from the OnLineFile field.
            return IsChatType(clientMessage.MsgType, ChatType.OnlineFile);
        }

        /// <summary>
        /// 是否是在线文件传送
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsOnlineFileSend(string message)
        {
            return IsOnlineFileSend(GetMessageData(message));
        }

        /// <summary>
        /// 是否是直播
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsLive(string message)
        {
            return IsLive(GetMessageData(message));
        }

        /// <summary>
        /// 是否是直播
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsLive(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // Only MsgType is tested; DecodeMessage renders this type as a Video element.
            return IsChatType(clientMessage.MsgType, ChatType.LiveMeeting);
        }

        /// <summary>
        /// 是否是第三方推送消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsThirdMessage(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // The third-party flag rests on the type code alone; the content is not inspected.
            return IsChatType(clientMessage.MsgType, ChatType.HttpMessage);
        }

        /// <summary>
        /// 是否是第三方推送消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsThirdMessage(string message)
        {
            return IsThirdMessage(GetMessageData(message));
        }

        public static bool IsFile(string message)
        {
            ClientMessageData clientMessage = GetMessageData(message);
            // True only for a parsed message with at least one attached file. The type is not
            // consulted, which matches DecodeMessage's second branch, as that branch also keys on
            // the Files list alone.
            return clientMessage != null && clientMessage.Files != null && clientMessage.Files.Any();
        }

       



        /// <summary>
        /// 获取文件发送反馈信息MessageData
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static MessageParserData GetFileStatusMessageData(string text)
        {
            // Only the content string is passed; no attachment object is involved, unlike the file
            // and image helpers.
            var data = CopyDataHelper.GetFileReceiptDecode(text);
            return data;
        }

        /// <summary>
        /// 获取文件消息MessageData
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static MessageParserData GetFileMessageData(Filevo filevo, string content)
        {
            var data = CopyDataHelper.GetFileDecode(filevo, content);
            return data;
        }

        /// <summary>
        /// 获取在线文件发送MessageData
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static MessageParserData GetOnlineFileMessageData(OnLineFileVo fileVo)
        {
            // Takes only the OnLineFile object and no content, so the Content text of an
            // online-file message does not reach the element.
            var data = CopyDataHelper.GetOnLineFileHandShakeDecode(fileVo);
            return data;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// Each Get...MessageData helper in this region forwards to the CopyDataHelper decoder of
        /// the same kind. Where a second text argument exists, it is the matched or raw text the
        /// element came from.
        /// </summary>
        private static MessageParserData GetVoiceMessageData(VoiceVo voice)
        {
            var data = CopyDataHelper.GetVoiceDecode(voice);
            return data;
        }

        /// <summary>
        /// 获取窗口抖动的messagedata
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private static MessageParserData GetShakeMessageData(string content)
        {
            var data = CopyDataHelper.GetShakeDecode(content);
            return data;

        }

        private static MessageParserData GetTextMessageData(string text, string content)
        {
            var data = CopyDataHelper.GetTextDecode(text, content);
            return data;
        }

        private static MessageParserData GetUrlMessageData(string text, string url, string content)
        {
            var data = CopyDataHelper.GetUrlDecode(text, url, content);
            return data;
        }

        private static MessageParserData GetAMarkMessageData(string text, string url, string content)
        {
            var data = CopyDataHelper.GetAmarkDecode(text, url, content);
            return data;
        }

        private static MessageParserData GetFaceMessageData(string faceCode, string content)
        {
            var data = CopyDataHelper.GetFaceDecode(faceCode, content);
            return data;
        }

        private static MessageParserData GetImageMessageData(Imagevo imagevo, string content)
        {
            var data = CopyDataHelper.GetImageDecode(imagevo, content);
            return data;
        }

        private static MessageParserData GetNewLineMessageData(string content)
        {
            var data = CopyDataHelper.GetNewLineDecode(content);
            return data;
        }

        private static MessageParserData GetVideoMessageData(VideoVo video, string content)
        {
            var data = WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetVideoDecode(video, content);
            return data;
        }

        /// <summary>
        /// 解析消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private static List<MessageParserData> DecodeMessage(string message, bool isThird = false)
        {
            // Overload for callers that only need the elements; the parsed object is discarded.
            ClientMessageData objdata = null;
            return DecodeMessage(message, out objdata, isThird);
        }
        private static List<MessageParserData> DecodeMessage(string message, out ClientMessageData objdata, bool isThird = false)
        {
            List<MessageParserData> datas = new List<MessageParserData>();
            objdata = GetMessageData(message);
            if (objdata != null)
            {
                // Third-party content keeps only anchor tags of the form <a href=...
                // target=_blank>...</a>, with everything between them returned as Text. All the
                // type checks below are skipped for it.
                if (isThird)
                {
                    datas.AddRange(RegexValue(objdata, regexAUrl));//只取超链接
                    return datas;
                }

                // Branches are tried in this order and the first hit wins, so each of these kinds
                // yields exactly one element. A file receipt beats attached files, attached files
                // beat shake, and so on down the chain.
                if (IsChatType(objdata.MsgType, ChatType.FileStatus))
                {
                    datas.Add(GetFileStatusMessageData(objdata.Content));
                }
                else if (objdata.Files != null && objdata.Files.Count > 0)
                {
                    datas.Add(GetFileMessageData(objdata.Files[0], objdata.Content));
                }
                else if (IsChatType(objdata.MsgType, ChatType.shake))
                {
                    datas.Add(GetShakeMessageData(objdata.Content));
                }
                else if (IsChatType(objdata.MsgType, ChatType.OnlineFile))
                {
                    datas.Add(GetOnlineFileMessageData(objdata.OnLineFile));
                }
                else if (IsChatType(objdata.MsgType, ChatType.VoiceTextMessage, ChatType.VoiceMeetingMessage, ChatType.PictureMeetingMessage))
                {
                    // Voice text, voice meeting and picture meeting messages all become one Voice
                    // element built from objdata.Voice.
                    datas.Add(GetVoiceMessageData(objdata.Voice));
                }
                else if (IsChatType(objdata.MsgType, ChatType.LiveMeeting))
                {
                    //该消息是视频会议消息
                    datas.Add(GetVideoMessageData(objdata.Video, objdata.Content));
                }
                else
                {
                    List<string> regexValues = new List<string>();
                    if (objdata.Images != null && objdata.Images.Count > 0)
                    {
                        foreach (Imagevo item in objdata.Images)
                        {
                            // Adds one image pattern per attached image, each matching only the
                            // exact tag EncodeMessage writes. For example, FileId abc gives the
                            // pattern <img key="(?<imageId>abc)">.
                            regexValues.Add(string.Format(regexImage, item.FileId));
                        }
                    }
                    // Order matters here. When two patterns could match at the same position, the
                    // one listed first in the combined alternation wins, so image tags are tried
                    // before line breaks, faces and bare URLs.
                    regexValues.Add(regexNewline);
                    // The face pattern accepts [/n] for n from 0 to 80 and from 1001 to 1124. For
                    // example, [/12] and [/1005] become faces, while [/81] and [/1000] stay plain
                    // text.
                    regexValues.Add(regexFace);
                    // A bare URL starts with www, WWW or an http, https or ftp scheme. It
                    // continues with a host ending in a 2 to 6 letter top-level part, or a dotted
                    // IPv4 address, then an optional port and an optional path.
                    regexValues.Add(regexUrl);
                    datas.AddRange(RegexValue(objdata, regexValues.ToArray()));
                }
            }
            else
            {
                // Content that cannot be parsed as JSON is shown as one Text element holding the
                // raw string, so plain-text history still displays.
                datas.Add(GetTextMessageData(message, message));
            }
            return datas;
        }







        private static IEnumerable<MessageParserData> RegexValue(ClientMessageData objdata, params string[] regexStr)
        {

            // Passes the message's own Images list so that <img key> matches can be resolved to
            // their Imagevo.
            return RegexValue(objdata.Content, objdata.Images, regexStr);
        }

        public static IEnumerable<MessageParserData> RegexAmarkValue(string content)
        {
            // Anchor-only parsing with no image list; text before, between and after anchors comes
            // back as Text elements.
            return RegexValue(content, null, regexAUrl);
        }

        public static IEnumerable<MessageParserData> RegexTextValue(string parseData)
        {
            // Parses faces and bare URLs only. Because the newline pattern is absent, CRLF stays
            // inside the Text elements, and image tags stay literal text.
            return RegexValue(parseData, null, regexFace, regexUrl);
        }

        /// <summary>
        /// 正则表达式
        /// </summary>
        /// <param name="parseData"></param>
        /// <param name="images"></param>
        /// <param name="regexValues"></param>
        /// <returns></returns>
        /// <summary>
        /// 把一个正则包成一组；一个方法而非lambda，解析消息就不必加载本类中带WPF类型的lambda缓存（Mono下没有WPF）
        /// </summary>
        private static string RegexGroup(string regex)
        {
            // For example, a pattern p becomes (p), and RegexValue joins two such results as
            // (p)|(q).
            return string.Format("({0})", regex);
        }

        private static List<MessageParserData> RegexValue(string parseData, List<Imagevo> images, params string[] regexValues)
        {
            // All patterns become one alternation, so one left-to-right scan finds every element.
            // At each position the earliest listed pattern that matches is taken, and matches
            // never overlap.
            string regexStr = string.Join("|", regexValues.Select(RegexGroup));
            List<MessageParserData> datas = new List<MessageParserData>();
            MatchCollection ms = Regex.Matches(parseData, regexStr);
            if (ms.Count > 0)
            {
                // start marks the first character not yet emitted. Text between start and the next
                // match becomes a Text element, and start then jumps past that match.
                int start = 0;
                string capture = string.Empty;
                foreach (Match m in ms)
                {
                    if (m.Captures.Count > 0)
                    {
                        Capture capture1 = m.Captures[0];
                        // Example with the face pattern: in hi[/5]there the match [/5] is at index
                        // 2, so hi (indexes 0 to 1) is emitted as Text. start then becomes 6, and
                        // after the loop there is emitted from index 6.
                        if (capture1.Index > start)
                        {
                            capture = parseData.Substring(start, capture1.Index - start);
                            datas.Add(GetTextMessageData(capture, m.Value));
                        }
                        start = capture1.Index + capture1.Length;
                        // Named groups decide the element kind in a fixed order: anchor, face,
                        // image, newline, url. A group that took no part in the match has an empty
                        // Value, which is what each test relies on.
                        System.Text.RegularExpressions.Group g = m.Groups["aUrl"];
                        if (!string.IsNullOrEmpty(g.Value))
                        {
                            string remark = m.Groups["aRemark"].Value;
                            string url = g.Value;
                            // Anchor elements take their text from aRemark and their target from
                            // aUrl. For example, <a href='u' target='_blank'>go</a> yields text go
                            // and URL u; the single quote is optional but must be used the same
                            // way in all three places.
                            datas.Add(GetAMarkMessageData(remark, url, m.Value));
                        }
                        else
                        {
                            g = m.Groups["faceId"];
                            if (!string.IsNullOrEmpty(g.Value))
                            {
                                datas.Add(GetFaceMessageData(g.Value, m.Value));
                            }
                            else
                            {
                                g = m.Groups["imageId"];
                                if (!string.IsNullOrEmpty(g.Value))
                                {
                                    Imagevo img = null;
                                    if (images != null)
                                    {
                                        // Looks up the attached Imagevo whose FileId equals the
                                        // captured key.
                                        img = images.FirstOrDefault(c => c.FileId == g.Value);
                                    }
                                    if (img != null)
                                    {
                                        datas.Add(GetImageMessageData(img, m.Value));
                                    }
                                    else
                                    {
                                        // When no Imagevo has that FileId, the raw tag text is
                                        // kept as a Text element rather than dropped.
                                        datas.Add(GetTextMessageData(m.Value, m.Value));
                                    }
                                }
                                else
                                {
                                    g = m.Groups["newLine"];
                                    if (!string.IsNullOrEmpty(g.Value))
                                    {
                                        datas.Add(GetNewLineMessageData(m.Value));
                                    }
                                    else
                                    {
                                        g = m.Groups["url"];
                                        if (!string.IsNullOrEmpty(g.Value))
                                        {
                                            // A bare URL uses the matched address as both its
                                            // shown text and its link target.
                                            datas.Add(GetUrlMessageData(g.Value, g.Value, m.Value));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Text after the last match becomes a final Text element; nothing is added when
                // the content ends with a match.
                if (parseData.Length > start)
                {
                    capture = parseData.Substring(start);
                    datas.Add(GetTextMessageData(capture, capture));
                }
            }
            else
            {
                // With no match at all, the whole input becomes one Text element, and an empty
                // string yields one Text element with empty text.
                datas.Add(GetTextMessageData(parseData, parseData));
            }
            return datas;
        }













        /// <summary>
        /// 对发送内容进行编码
        /// </summary>
        /// <param name="texts"></param>
        /// <returns></returns>
        public static string EncodeMessage(ChatType chatType, MessageParserData data)
        {
            // Wraps the one element in a list. The inner overload writes the type into the JSON,
            // so a Shake element is still reflected in the result's MsgType.
            return EncodeMessage(ref chatType, new List<MessageParserData> { data });
        }

        /// <summary>
        /// 对发送内容进行编码
        /// </summary>
        /// <param name="texts"></param>
        /// <returns></returns>
        public static string EncodeMessage(ref ChatType chatType, IEnumerable<MessageParserData> parserDatas)
        {
            // Sender name and number come from the logged-in user, so UserProxy must have a
            // current user before anything is encoded.
            ClientMessageData objdata = new ClientMessageData();
            objdata.SendName = UserProxy.Instance.CurrentUser.UserName;
            objdata.SendNo = UserProxy.Instance.CurrentUserNo;
            StringBuilder txtSend = new StringBuilder();
            // hasText becomes true only for Text, Url and FileReceipt elements. The current font
            // style is attached only then, so a message of only faces or images carries no Style.
            bool hasText = false;
            foreach (MessageParserData item in parserDatas)
            {
                switch (item.MessageParserType)
                {
                    case MessageParserType.Text:
                    case MessageParserType.Url:
                        // Text and Url elements are written verbatim; when decoded, URLs are found
                        // again by the URL pattern, not by any marker.
                        txtSend.Append(item.Text);
                        hasText = true;
                        break;
                    case MessageParserType.NewLine:
                        txtSend.Append(EnterCode);
                        break;
                    case MessageParserType.Face:
                        // Faces are written as [/code], the form the face pattern matches; for
                        // example, face code 12 becomes [/12].
                        txtSend.AppendFormat("[/{0}]", item.FaceCode);
                        break;
                    case MessageParserType.Image:
                        // The Images list is created lazily, so it stays null when no image is
                        // present. Each image leaves an <img key="FileId"> tag at its place in
                        // Content and its Imagevo in Images, which is how DecodeMessage rebuilds
                        // the order.
                        if (objdata.Images == null)
                        {
                            objdata.Images = new List<Imagevo>();
                        }
                        txtSend.AppendFormat(@"<img key=""{0}"">", item.Imagevo.FileId);
                        objdata.Images.Add(item.Imagevo);
                        break;
                    case MessageParserType.File:
                        if (objdata.Files == null)
                        {
                            objdata.Files = new List<Filevo>();
                        }
                        txtSend.AppendFormat(@"<file key=""{0}"">", item.FileVo.FileId);
                        objdata.Files.Add(item.FileVo);
                        break;
                    case MessageParserType.FileReceipt:
                        txtSend.Append(item.Text);
                        hasText = true;
                        break;
                    case MessageParserType.Shake:
                        txtSend.Append("<shake>");
                        // A Shake element both writes the <shake> marker and switches chatType to
                        // shake through the ref parameter; IsShake needs both to report true.
                        chatType = ChatType.shake;
                        break;
                    case MessageParserType.OnLineFile://在线文件传输
                        // Online-file and video details travel as separate JSON fields, and
                        // online-file elements add nothing to Content.
                        objdata.OnLineFile = item.OnLineFile;
                        break;
                    case MessageParserType.Video://视频会议
                        txtSend.Append(item.Text);
                        objdata.Video = item.Video;
                        break;
                    default:
                        break;
                }
            }
            // MsgType is stored as the enum's integer in decimal text; IsChatType also accepts the
            // enum name when reading.
            objdata.MsgType = ((int)chatType).ToString();
            if (hasText)
            {
                objdata.Style = AppInitProxy.Instance.GetCurrentFontStyle();
            }
            objdata.Content = txtSend.ToString();
            // Serialized with default Newtonsoft settings, so lists left null, such as Images or
            // Files, are written as null.
            return JsonConvert.SerializeObject(objdata);
        }
        #endregion

        #region 文件
        public static Filevo EncodeFile(string filepath, string fid, string fname, string filetype = "0", int status = 100)
        {

            // FileInfo.Length throws FileNotFoundException when the path does not exist, so the
            // file must be present. Size and Status are stored as strings: a 2048-byte file with
            // the default status gives Size "2048" and Status "100", and Key repeats the file id.
            var finfo = new FileInfo(filepath);
            return new Filevo()
            {
                FileId = fid,
                Name = finfo.Name,
                Size = finfo.Length.ToString(),
                FileType = filetype,
                Status = status.ToString(),
                Key = fid,
                SourcePath = filepath
            };
        }


        /// <summary>
        /// 文件消息重新发送
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="filePath"></param>
        /// <param name="isGroup"></param>
        public static void FileReSend(string targetId,string filePath, bool isGroup)
        {
            // Path-based resend: IsNeedSendFile is true, so the receiver is asked to send the file
            // itself again.
            FileReSendMessageParam param = new FileReSendMessageParam()
            {
                FilePath = filePath,
                TargetId=targetId,
                IsNeedSendFile = true
            };
            FileReSend(isGroup, param);
        }

        /// <summary>
        /// 文件消息重新发送
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="filePath"></param>
        /// <param name="isGroup"></param>
        public static void FileReSend(string targetId, Filevo filevo, bool isGroup)
        {
            // Filevo-based resend: the file description already exists, so IsNeedSendFile is
            // false.
            FileReSendMessageParam param = new FileReSendMessageParam()
            {
                Filevo = filevo,
                TargetId = targetId,
                IsNeedSendFile=false
            };
            FileReSend(isGroup, param);
        }

        private static void FileReSend(bool isGroup, FileReSendMessageParam param)
        {
            // The target chat or group window is opened before the resend message is sent.
            OpenWindow(isGroup, param.TargetId);

            // The send runs on a thread-pool task after a 500 ms pause, so this method returns at
            // once and only receivers registered by then get the parameters. The Messenger
            // delivers on this background thread, not on the UI thread.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(500);
                Messenger.Default.Send(param, MessengerTokenEnum.FileReSendMsg);
                var result = param.IsResendResult;
            });
        }

        #endregion

        public static void OpenWindow(bool isGroup, string targetId)
        {
            // One-to-one chats use the fixed OpenChatWindow notification; group windows use a key
            // that GroupFactory derives from the target id.
            string type = "OpenChatWindow";
            if (isGroup)
            {
                type = GroupFactory.GetOpenWindowKey(targetId);
            }
            AppFacde.GetInstance().SendNotification(type, targetId);
        }

        /// <summary>
        /// 编码自动回复
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string EncodeAutoReplyMessage(string message, string fname, FontStyleInfo styleInfo = null)
        {
            ClientMessageData objdata = new ClientMessageData();
            // Auto replies carry the given sender name and the AutoReply type but no SendNo;
            // IsAutoReply recognizes them by type alone.
            objdata.SendName = fname;
            objdata.MsgType = ((int)ChatType.AutoReply).ToString();
            objdata.Content = message;
            // Without an explicit style, one is built from the six font settings in AppInitProxy,
            // so the reply uses the same font settings as the user's own messages.
            if (styleInfo == null)
            {
                styleInfo = new FontStyleInfo();
                var settings = AppInitProxy.Instance;
                styleInfo.FontSize = settings.FontSize;
                styleInfo.Foreground = settings.Foreground;
                styleInfo.FontFamily = settings.FontFamily;
                styleInfo.IsBold = settings.IsBold;
                styleInfo.IsItalic = settings.IsItalic;
                styleInfo.IsUnderline = settings.IsUnderline;
            }
            objdata.Style = styleInfo;
            return JsonConvert.SerializeObject(objdata);
        }

        /// <summary>
        /// 显示编码后的消息
        /// </summary>
        /// <param name="str"></param>
        /// <param name="viewMessageTxtbox"></param>
        /// <returns></returns>
        public static object DecodeStr(string str, RichTextBox viewMessageTxtbox, TextAlignment alignment = TextAlignment.Center)
        {
            // Creates a decoder block with an empty sender number, sized to the box's ActualWidth
            // at this moment. The text is appended with no style, centered unless another
            // alignment is passed.
            RichTextboxDecoder document = new RichTextboxDecoder(string.Empty, viewMessageTxtbox.ActualWidth);
            document.TextAlignment = alignment;
            Paragraph p = document.CreateContentParagraph();
            document.Blocks.Add(p);
            document.AppendText(p, str, null);
            // The returned object is the same decoder instance that was just added to the box's
            // document, so callers can keep or remove it.
            viewMessageTxtbox.Document.Blocks.Add(document);
            return document;
        }

        public static object DecodeSystemMessage(string message, RichTextBox view,
            ResponseStatus? status)
        {
            // Same layout as DecodeStr but left aligned, with the text rendered by
            // AppendSystemMessage using the given status, which may be null.
            RichTextboxDecoder document = new RichTextboxDecoder(string.Empty, view.ActualWidth);
            document.TextAlignment = TextAlignment.Left;
            Paragraph p = document.CreateContentParagraph();
            document.Blocks.Add(p);
            document.AppendSystemMessage(p, message, status);
            view.Document.Blocks.Add(document);
            return document;
        }

        /// <summary>
        /// 解码显示图文混排信息（图片文本混排）
        /// </summary>
        /// <param name="message"></param>
        /// <param name="viewMessageTxtbox"></param>
        /// <returns></returns>
        public static  RichTextboxDecoder Decode(IEnumerable<MessageParserData> datas, RichTextBox viewMessageTxtbox,
            FontStyleInfo styleInfo, string sendTime, string sendNo, ChatMesType action,
            string sendName, string targetId, bool isSending, string fileReceiveKey, bool isPcSend,bool isGroup,bool isRevoke)
        {
            // An empty element list renders nothing and returns null.
            if (!datas.Any())
            {
                return null;
            }
            // isYou is true only for messages the local user sent (ChatMesType.SendMeg); it is
            // passed to the header and to the file, online-file, image, shake and voice append
            // methods.
            bool isYou = action == ChatMesType.SendMeg;
            // A missing sender name is looked up by number, and an unknown number shows a fixed
            // placeholder name.
            if (string.IsNullOrEmpty(sendName))
            {
                var u = UserProxy.Instance.GetUserBy(sendNo);
                sendName = u == null ? "未知" : u.UserName;
            }
            // The width is read once, so the decoder is sized to the box as it is at creation
            // time.
            double elementWidth = viewMessageTxtbox.ActualWidth;
            RichTextboxDecoder document = new RichTextboxDecoder(sendNo, elementWidth);
            document.SendName = sendName;

            // A revoked message shows only the revoke notice: no header and no content, and the
            // elements are ignored.
            if(isRevoke)
            {
                document.AppendRevokeMessage();
                viewMessageTxtbox.Document.Blocks.Add(document);
                return document;
            }
            // The header paragraph is kept in headP so that later cases can remove it again.
            var headP = document.SetHeader(sendName, sendTime, isYou);
            document.Blocks.Add(headP);
            Paragraph p = document.CreateContentParagraph();
            document.Blocks.Add(p);
            foreach (var data in datas)
            {
                switch (data.MessageParserType)
                {
                    case MessageParserType.Face:
                        document.AppendFace(p, data.FaceCode);
                        break;
                    case MessageParserType.File:
                        document.AppendFile(p, data.FileVo, sendTime, isYou, sendNo, targetId, fileReceiveKey, isPcSend,isGroup);
                        break;
                    case MessageParserType.FileReceipt:
                        // A file receipt is shown as a success system line without the sender
                        // header.
                        document.Blocks.Remove(headP);
                        document.AppendSystemMessage(p, data.Text, ResponseStatus.Success);
                        break;
                    case MessageParserType.OnLineFile:
                        document.AppendOnLineFile(p, data.OnLineFile, sendTime, isYou, targetId, fileReceiveKey, isGroup);
                        break;
                    case MessageParserType.Image:
                        // Images receive both the image folder and the face folder
                        // (SmallImageDir), so both statics must be set before images render.
                        document.AppendImage1(p, ImageSaveDir, data.Imagevo, SmallImageDir, sendTime, isYou, isSending, targetId, sendNo);
                        break;
                    case MessageParserType.NewLine:
                        document.AppendNewLine(p);
                        break;
                    case MessageParserType.Shake:
                        document.AppendShake(p, sendNo, targetId, isYou);
                        break;
                    case MessageParserType.Text:
                        document.AppendText(p, data.Text, styleInfo);
                        break;
                    case MessageParserType.Url:
                        document.AppendUrl(p, data.Text, data.Url);
                        break;
                    case MessageParserType.Voice:
                        document.AppendVoice(p, VoiceSaveDir, data.Voice, isYou);
                        break;
                    case MessageParserType.Video:
                        // When AppendVideo returns false, the header is removed and the block
                        // keeps only what the video part added.
                        if (!document.AppendVideo(p, data.Video, sendTime, targetId, data.Text))
                        {
                            document.Blocks.Remove(headP);
                        }
                        break;
                    default:
                        break;
                }
            }
            document.Blocks.Add(p);
            viewMessageTxtbox.Document.Blocks.Add(document);
            return document;
        }





        /// <summary>
        /// 解码显示图文混排信息（图片文本混排）
        /// </summary>
        /// <param name="message"></param>
        /// <param name="viewMessageTxtbox"></param>
        /// <returns></returns>
        public static RichTextboxDecoder Decode(string message, RichTextBox viewMessageTxtbox, string sendtime, string sendNo, ChatMesType action, string senderName, string targetId, bool isNotice
            , string fileReceiveKey,bool isGroup,bool isRevoke)
        {
            // An empty message renders nothing and returns null.
            if (string.IsNullOrEmpty(message))
            {
                return null;
            }
            // A missing send time is replaced with the current local time, formatted with
            // DateTimeUtil.DateFormatAll.
            if (string.IsNullOrEmpty(sendtime))
            {
                sendtime = System.DateTime.Now.ToString(DateTimeUtil.DateFormatAll);
            }

            FontStyleInfo styleInfo = null;
            List<MessageParserData> datas = null;
            bool isPcSend = true;
            // Notices are shown verbatim as a single Text element, with no font style and isPcSend
            // left true.
            if (isNotice)
            {
                datas = new List<MessageParserData>();
                datas.Add(GetTextMessageData(message, message));
            }
            else
            {
                ClientMessageData objdata = null;
                datas = DecodeMessage(message, out objdata);
                // Unlike DecodeMessage, which turns non-JSON into a text element, this overload
                // shows nothing for content that fails to parse.
                if (objdata == null)
                {
                    return null;
                }
                // isPcSend is true only when Resource equals "Msg_PC" exactly; it is forwarded to
                // AppendFile.
                isPcSend = objdata.Resource == "Msg_PC";
                styleInfo = objdata.Style;
            }
            // In this overload isSending is always false.
            return Decode(datas, viewMessageTxtbox, styleInfo, sendtime, sendNo, action, senderName, targetId, false, fileReceiveKey, isPcSend, isGroup,isRevoke);
        }
        public static List<object> Decode(List<IChatMessageModel> messages, System.Windows.Controls.RichTextBox viewMessageTxtbox, string fileReceivekey)
        {
            var documents = new List<object>();
            foreach (var item in messages)
            {
                try
                {
                    // A message that decodes to null still adds a null entry, so the result keeps
                    // one entry per message that did not throw.
                    var document = Decode(item, viewMessageTxtbox, fileReceivekey);
                    documents.Add(document);
                }
                catch (Exception ex)
                {
                    // A message that throws while rendering is logged and skipped, so the rest of
                    // the history still shows.
                    LogHelper.WriteLog("显示历史消息出错", ex);
                }
            }
            return documents;
        }
        /// <summary>
        /// 显示图文混排消息
        /// </summary>
        /// <param name="messages"></param>
        /// <param name="viewMessageTxtbox"></param>
        public static RichTextboxDecoder Decode(IChatMessageModel messages, System.Windows.Controls.RichTextBox viewMessageTxtbox, string fileReceiveKey)
        {
            string msg = messages.Message;
            // Notices and group messages are told apart by their model class, and isGroup is
            // forwarded to the rendering calls.
            bool isNotice = messages is noticeMessageModel;
            RichTextboxDecoder document = null;
            bool isGroup = messages is groupMessageModel;
            bool isRevoke = messages.IsRevoke;
            if (isNotice)
            {
                // For notices the shown text is the Subject, while the JSON in Message supplies
                // the sender number and name; the number falls back to FromUserNo when the JSON
                // has none.
                msg = (messages as noticeMessageModel).Subject;
                ClientMessageData clientMessage = GetMessageData(messages.Message);
                var senderNo = clientMessage.SendNo;
                if (string.IsNullOrEmpty(senderNo))
                {
                    senderNo = messages.FromUserNo;
                }
                document = Decode(msg, viewMessageTxtbox, messages.Mtime,
                    senderNo,
                    messages.MessageType,
                    clientMessage.SendName, messages.TargetId, isNotice, fileReceiveKey, isGroup,isRevoke);
            }
            else
            {
                // Regular messages pass a null sender name, so the inner Decode looks the name up
                // from FromUserNo.
                document = Decode(msg, viewMessageTxtbox, messages.Mtime, messages.FromUserNo, messages.MessageType, null, messages.TargetId, isNotice, fileReceiveKey,isGroup,isRevoke);
            }
            if (document == null)
            {
                return null;
            }
            // Model links the rendered block back to the message it came from.
            document.Model = messages;
            if (isNotice)
            {
                document.MouseLeftButtonDown += (sender, e) =>
                {
                    // A double click (ClickCount 2 or more) on a notice sends
                    // OpenReceiveNoticeWindow with the whole model; single clicks do nothing.
                    if (e.ClickCount >= 2)
                    {
                        AppFacde.GetInstance().SendNotification("OpenReceiveNoticeWindow", messages);
                    }
                };
            }
            return document;
        }

        /// <summary>
        /// 解码图文混排信息，获取文本以便现实在列表当中
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static string Decode(string message, bool isRevoke)
        {
            // Builds a one-line text preview for lists; null or empty input is returned as it is.
            if (string.IsNullOrEmpty(message))
            {
                return message;
            }
            ClientMessageData objdata = GetMessageData(message);
            // Revoke takes precedence over content. The preview is the sender name from the JSON
            // followed by a fixed revoke phrase, and the name is empty when the message does not
            // parse.
            if (isRevoke)
            {
                return string.Format("{0}撤回了一条消息", objdata == null ? "" : objdata.SendName);
            }
            if (objdata == null)
            {
                // Content that does not parse is shown raw.
                return message;
            }
            StringBuilder sbText = new StringBuilder();
            // Multi-party, voice meeting, chart and picture meeting messages are prefixed with the
            // sender name and a colon; for example, sender X with text hi gives X:hi.
            if (IsChatType(objdata.MsgType, ChatType.multipartyMessage, ChatType.VoiceMeetingMessage, ChatType.chart, ChatType.PictureMeetingMessage))
            {
                sbText.Append(objdata.SendName).Append(":");
            }
            // The message is parsed a second time here to obtain its elements.
            var datas = DecodeMessage(message);
            foreach (MessageParserData item in datas)
            {
                switch (item.MessageParserType)
                {
                    case MessageParserType.Voice:
                        // Non-text elements become bracketed placeholders. A NewLine also becomes
                        // a placeholder rather than a line break, so the preview stays on one
                        // line; Amark and other unlisted kinds add nothing.
                        sbText.Append("[语音]");
                        break;
                    case MessageParserType.File:
                    case MessageParserType.OnLineFile:
                        sbText.Append("[文件]");
                        break;
                    case MessageParserType.Face:
                        sbText.Append("[表情]");
                        break;
                    case MessageParserType.Image:
                        sbText.Append("[图片]");
                        break;
                    case MessageParserType.Shake:
                        sbText.Append("[窗口抖动]");
                        break;
                    case MessageParserType.Text:
                    case MessageParserType.Url:
                    case MessageParserType.FileReceipt:
                        sbText.Append(item.Text);
                        break;
                    case MessageParserType.NewLine:
                        sbText.Append("[回车]");
                        break;
                    case MessageParserType.Video:
                        sbText.Append("[直播会议]");
                        break;
                    default:
                        break;
                }
            }
            return sbText.ToString();
        }

        private static bool IsChatType(string value, params ChatType[] chatTypes)
        {
            bool re = false;
            foreach (var item in chatTypes)
            {
                // A type matches if value is either the enum's integer as decimal text or the
                // member's name, compared case-sensitively; for ChatType.shake both its number and
                // "shake" match. A null value matches nothing, and an empty chatTypes list returns
                // false.
                if (value == ((int)item).ToString())
                {
                    re = true;
                    break;
                }
                else if (value == item.ToString())
                {
                    re = true;
                    break;
                }
            }
            return re;
        }
        #endregion

        #region URl获取

        /// <summary>
        /// 获取下载文件链接
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public static string GetImageDownloadUrlArg(string fileId)
        {
            // Builds the download arguments from the registered XMPP account, the configured
            // file-transfer address and port, the trimmed file id, a fixed cversion of "100", and
            // the company code. fileId must not be null, since Trim is called on it.
            imgUrlArg args = new imgUrlArg();
            args.userNo = MyXmppObject.RegisterUser.UserName;
            args.password = MyXmppObject.RegisterUser.PassWord;
            args.cversion = "100";
            args.ip = LocalSettingProxy.GetInstance().FileTranslateAddress;
            args.port = LocalSettingProxy.GetInstance().FileTranslatePort;
            args.fileId = fileId.Trim();
            string code = XMPPServerProxy.Instance.CompanyCodeInfo.CompanyCode;
            return GetFileURL.getDownFileURL(args, code);
        }

        public static string GetProjectFileLoadURL(string pid)
        {
            // GetFileURL.GetProjectFileUrl supplies a format template that receives ThirdUrl,
            // Token and pid as arguments 0, 1 and 2.
            string url = string.Format(GetFileURL.GetProjectFileUrl(), V8Service.Instance.ThirdUrl, V8Service.Instance.Token, pid);
            return url;
        }

        /// <summary>
        /// 获取SMEsis项目管理Web链接
        /// </summary>
        /// <param name="targetId"></param>
        public static void GetSMEsisProjectWebURL(string targetId)
        {
            string webUrlStr = string.Empty;
            GroupInfoModelBase groupInfoModel = GroupFactory.GetGroupModel(targetId);
            // A target with no group model opens nothing.
            if (groupInfoModel == null)
                return;
            // The first member with the creator role, the project director, is used.
            var pdirector = groupInfoModel.Members.FirstOrDefault(M => M.UserRole == GroupUserRole.Create);//获取详单用户
            // The creator's user number is split on underscores and its first part is used; a
            // number without underscores yields the whole number.
            var projectInfos = GroupFactory.GetUserNo(pdirector).Split('_');   //获取详单用户信息
            var projectInfos1 = GroupFactory.GetUserNo(pdirector).Split('_');   //获取详单用户信息
            if (projectInfos == null || projectInfos.Count() <= 0 || projectInfos1 == null || projectInfos1.Count() <= 0)
            {
                LogHelper.WriteLog(typeof(ChatProcess2), "【获取进入SMEsisWebURL】字符串分割异常！");
                return;
            }
            // GroupName must contain at least one underscore, because the part after the first one
            // is used. For example, A_B_C gives B; with no underscore the [1] index throws.
            webUrlStr = GetFileURL.GetSMEsisProjectURLStr(groupInfoModel.GroupName.Split('_')[1], groupInfoModel.NodeName, projectInfos[0], projectInfos[0]);
            // The built URL is passed to V8Service.OpenPage with the third-party user number and
            // the web terminal type.
            V8Service.Instance.OpenPage(webUrlStr, UserProxy.Instance.ThirdUserNo, SourceTerminalType.web);
        }
        #endregion

        /// <summary>
        /// 打开任务页面
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="usernos">用户账号列表，首个是登录账号，用下划线连接</param>
        /// <returns></returns>
        public static string OpenSMEsisProjectTask(string targetId, List<string> usernos)
        {
            string webUrlStr = string.Empty;
            // A null list opens nothing and returns an empty string.
            if (usernos != null)
            {
                string nuser = UserProxy.Instance.CurrentUserNo;
                var list = new List<string>();
                for (int i = 0; i < usernos.Count; i++)
                {
                    // Entries equal to the current user number are removed from the caller's own
                    // list, and i steps back so the element that shifts into slot i is not
                    // skipped. Each remaining entry contributes its part before the first
                    // underscore.
                    if (usernos[i].Equals(nuser))
                    {
                        usernos.RemoveAt(i);
                        i--;
                        continue;
                    }
                    var v = usernos[i].Split('_')[0];
                    list.Add(v);
                }
                // Example: with current user me and input [me, u1_a, u2_b], the users argument is
                // u1,u2 and the caller's list becomes [u1_a, u2_b].
                string users = string.Join(",", list);
                webUrlStr = GetFileURL.GetSMEsisProjectTaskURLStr(targetId, UserProxy.Instance.ThirdUserNo
                    , users);
                V8Service.Instance.OpenPage(webUrlStr, UserProxy.Instance.ThirdUserNo, SourceTerminalType.web);
            }
            return webUrlStr;
        }

        /// <summary>
        /// 解码广播信息
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static void DecodeBoradcast(RichTextBox inputRichtxtbox, string content,bool isThird=false,SourceTerminalType sourceTerminalType = SourceTerminalType.web)
        {

            // Broadcast content is decoded with normal or anchor-only parsing, and each element
            // becomes WPF inlines in one paragraph.
            var datas = DecodeMessage(content, isThird);
            Paragraph p = new Paragraph();
            foreach (var item in datas)
            {

                MessageParserType type = item.MessageParserType;
                switch (type)
                {
                    case MessageParserType.Text:
                        Run run1 = new Run();
                        run1.Text = item.Text;
                        p.Inlines.Add(run1);
                        break;
                    case MessageParserType.NewLine:
                        LineBreak br2 = new LineBreak();
                        p.Inlines.Add(br2);
                        break;
                    case MessageParserType.Url:
                        Run run3 = new Run();
                        Hyperlink link3 = new Hyperlink(run3);
                        run3.Text = item.Text;
                        // RelativeOrAbsolute lets an address with no scheme, such as one starting
                        // with www, build a relative Uri instead of throwing; OpenWebUrl adds the
                        // scheme later.
                        link3.NavigateUri = new Uri(item.Url, UriKind.RelativeOrAbsolute);
                        link3.RequestNavigate += (sender, e) =>
                        {
                            OpenWebUrl(e.Uri);
                        };
                        p.Inlines.Add(link3);
                        break;
                    case MessageParserType.Amark:
                        Run run4 = new Run();
                        Hyperlink link4 = new Hyperlink(run4);
                        run4.Text = item.Text;
                        link4.NavigateUri = new Uri(item.Url, UriKind.RelativeOrAbsolute);
                        link4.RequestNavigate += (sender, e) =>
                        {
                            // Anchor links do not go through OpenWebUrl; they open through
                            // V8Service with the third-party user number and the chosen terminal
                            // type.
                            V8Service.Instance.OpenPage(e.Uri.ToString(), UserProxy.Instance.ThirdUserNo,sourceTerminalType);
                        };
                        p.Inlines.Add(link4);
                        break;
                    default:
                        // Other kinds, such as faces or images, fall back to their raw Source
                        // text, or to nothing when Source is null.
                        Run run5 = new Run();
                        run5.Text = item.Source ?? string.Empty;
                        p.Inlines.Add(run5);
                        break;
                }
            }
            inputRichtxtbox.Document.Blocks.Add(p);
            DecodeBoradcast(inputRichtxtbox.Document, datas,sourceTerminalType);
        }

        /// <summary>
        /// 解码广播信息
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static void DecodeBoradcast(FlowDocument document, IEnumerable<MessageParserData> datas, SourceTerminalType sourceTerminalType = SourceTerminalType.web)
        {
            // Uses the same element-to-inline mapping as the RichTextBox overload and appends one
            // paragraph directly to the given document.
            Paragraph p = new Paragraph();
            foreach (var item in datas)
            {
                MessageParserType type = item.MessageParserType;
                switch (type)
                {
                    case MessageParserType.Text:
                        Run run1 = new Run();
                        run1.Text = item.Text;
                        p.Inlines.Add(run1);
                        break;
                    case MessageParserType.NewLine:
                        LineBreak br2 = new LineBreak();
                        p.Inlines.Add(br2);
                        break;
                    case MessageParserType.Url:
                        Run run3 = new Run();
                        Hyperlink link3 = new Hyperlink(run3);
                        run3.Text = item.Text;
                        link3.NavigateUri = new Uri(item.Url, UriKind.RelativeOrAbsolute);
                        link3.RequestNavigate += (sender, e) =>
                        {
                            OpenWebUrl(e.Uri);
                        };
                        p.Inlines.Add(link3);
                        break;
                    case MessageParserType.Amark:
                        Run run4 = new Run();
                        Hyperlink link4 = new Hyperlink(run4);
                        run4.Text = item.Text;
                        link4.NavigateUri = new Uri(item.Url, UriKind.RelativeOrAbsolute);
                        link4.RequestNavigate += (sender, e) =>
                        {
                            V8Service.Instance.OpenPage(e.Uri.ToString(), UserProxy.Instance.ThirdUserNo, sourceTerminalType);
                        };
                        p.Inlines.Add(link4);
                        break;
                    default:
                        Run run5 = new Run();
                        run5.Text = item.Source ?? string.Empty;
                        p.Inlines.Add(run5);
                        break;
                }
            }
            document.Blocks.Add(p);
        }
        /// <summary>
        /// 解码广播信息
        /// </summary>
        /// <param name="inputRichtxtbox"></param>
        /// <param name="content"></param>
        public static void DecodeBoradcast(RichTextBox inputRichtxtbox, noticeMessageModel content)
        {
            // Notice models go through the regular chat rendering with no file receive key, so
            // double-clicking them opens the notice window.
            ChatProcess2.Decode(content, inputRichtxtbox, string.Empty);
        }

        private static void OpenWebUrl(Uri uri)
        {
            if (uri == null)
            {
                return;
            }
            Uri target = uri;
            if (!target.IsAbsoluteUri && !Uri.TryCreate("http://" + uri.OriginalString, UriKind.Absolute, out target))
            {
                return;
            }
            // Only http, https and ftp targets are handed to the shell; other schemes such as
            // mailto or file are ignored.
            if (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps || target.Scheme == Uri.UriSchemeFtp)
            {
                Process.Start(target.AbsoluteUri);
            }
        }

        public static bool GetCanOpenLiveWindow(MeetingStatus? liveStatusType)
        {
            // Only Cancel and End block opening; a null status or any other status allows it.
            if (liveStatusType != null)
            {
                switch (liveStatusType)
                {
                    case MeetingStatus.Cancel:
                    case MeetingStatus.End:
                        return false;
                }
            }
            return true;
        }
        public static bool GetCanOpenLiveWindow(MeetingStatus? liveStatusType, ref string errorStr)
        {

            bool re = GetCanOpenLiveWindow(liveStatusType);
            // errorStr is written only when opening is refused; otherwise the caller's value is
            // left unchanged.
            if (!re)
            {
                errorStr = GetErrorOpenLiveWindowStr(liveStatusType);
            }
            return re;

        }

        public static string GetErrorOpenLiveWindowStr(MeetingStatus? liveStatusType)
        {
            if (liveStatusType != null)
            {
                // Returns a message for Cancel and End, and an empty string for null or any other
                // status, matching the cases GetCanOpenLiveWindow refuses.
                switch (liveStatusType)
                {
                    case MeetingStatus.Cancel:
                        return "会议已取消";
                    case MeetingStatus.End:
                        return "会议已结束";
                    default:
                        break;
                }
            }
            return string.Empty;
        }
    }
}
