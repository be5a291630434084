/*
 * Converts chat messages between their JSON wire form, a list of parsed segments, and WPF
 * rich-text blocks. Incoming strings are HTML-decoded and deserialized into ClientMessageData;
 * DecodeMessage then either yields one special segment chosen by message type or splits Content
 * with a combined regex into text, face, image, newline, URL and anchor segments. EncodeMessage
 * goes the other way, writing segments back into Content in the same tag forms and collecting
 * image and file records. The Decode overloads turn segments into RichTextboxDecoder blocks added
 * to a RichTextBox, while other helpers build search strings, summaries, resend requests and
 * meeting checks.
 */
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Copy;
using WelriLix.PlainObject.MessageParam;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.PlainObject;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.proxys;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.PlainObject.Enum;
using GalaSoft.MvvmLight.Messaging;
using System.Web;
using WelriLix.mvc.Common.Converter;
using System.Windows.Documents;
using WelriLix.Services;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.Meeting;
using WelriLix.mvc.RichTtextboxDecoder;
using WelriLix.mvc.commonProcess2;
using WelriLix.mvc.Converter;
using RichTextBox = System.Windows.Controls.RichTextBox;
using TextAlignment = System.Windows.TextAlignment;

namespace WelriLix
{
    /// <summary>
    /// 聊天消息处理
    /// </summary>
    public class ChatProcess2
    {
        /// <summary>
        /// 换行符
        /// </summary>
        public static string EnterCode = "\r\n";

        /// <summary>
        /// 图片保存目录
        /// </summary>
        public static string ImageSaveDir;
        /// <summary>
        /// 文件临时保存目录
        /// </summary>
        public static string TempSaveDir;
        /// <summary>
        /// 文件保存目录
        /// </summary>
        public static string FileSaveDir { get; set; }
        /// <summary>
        /// 语音保存目录
        /// </summary>
        public static string VoiceSaveDir { get; set; }
        /// <summary>
        /// 缩略图存放目录
        /// </summary>
        public static string SmallImageDir;
        /// <summary>
        /// 窗口闪动正则
        /// </summary>
        public static Regex ShakeReg = new Regex(@"<shake>");

        /// <summary>
        /// A标签正则
        /// </summary>
        static string regexAUrl = "\\<a href=(?<q>'?)(?<aUrl>.+?)\\k<q> target=\\k<q>_blank\\k<q>\\>(?<aRemark>.+?)\\</a\\>";
        /// <summary>
        /// 表情正则
        /// </summary>
        static string regexFace = @"\[/(?<faceId>[0-9]|[1-7][0-9]|80|100[1-9]|10[1-9][0-9]|11[0-1][0-9]|112[0-4])\]";
        /// <summary>
        /// Url正则
        /// </summary>
        static string regexUrl = @"(?<url>((WWW|www)|((http|ftp|https)://))(([a-zA-Z0-9\._-]+\.[a-zA-Z]{2,6})|([0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}))(:[0-9]{1,4})*(/[a-zA-Z0-9\&%_\./-~-!]*)?)";
        /// <summary>
        /// 图片正则
        /// </summary>
        static string regexImage = @"<img key=""(?<imageId>{0})"">";
        /// <summary>
        /// 换行正则
        /// </summary>
        static string regexNewline = @"(?<newLine>\r\n)";

        /// <summary>
        /// 获取解码后的数据
        /// </summary>
        /// <param name="mesg"></param>
        /// <returns></returns>
        public static ClientMessageData GetMessageData(string mesg)
        {
            // Uses the base payload type, so callers get the same null-on-failure behaviour as the
            // generic overload: null for empty input or for text that does not deserialize.
            return GetMessageData<ClientMessageData>(mesg);
        }

        /// <summary>
        /// 获取解码后的数据
        /// </summary>
        /// <param name="mesg"></param>
        /// <returns></returns>
        public static T GetMessageData<T>(string mesg) where T : ClientMessageData
        {
            // Null or empty input returns null without logging, so plain empty messages are not
            // reported as parse errors.
            if (string.IsNullOrEmpty(mesg))
            {
                return default(T);
            }
            // HTML entities are decoded before JSON parsing, so a payload whose quotes arrive as
            // &quot; still deserializes; the decoded text is also what gets logged on failure.
            var decodeStr = HttpUtility.HtmlDecode(mesg);
            try
            {
                // Plain text that is not JSON makes JsonConvert throw; the catch below logs it and
                // the method returns null, which DecodeMessage and the Decode overloads use to
                // tell a plain-text message from a structured one.
                T o = JsonConvert.DeserializeObject<T>(decodeStr);
                return o;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(string.Format("解析数据错误：{0}\r\n{1}", decodeStr, ex));
            }
            return default(T);
        }

        /// <summary>
        /// 获取搜索内容集合
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static List<String> GetSearchStr(IChatMessageModel model)
        {
            // Revoked messages contribute nothing to search, and the empty list is returned before
            // any parsing.
            List<string> result = new List<string>();
            if (model.IsRevoke)
            {
                return result;
            }
            // Parsing runs in normal mode (not anchor-only), so the segments here are the same
            // ones the chat view renders.
            List<MessageParserData> list = DecodeMessage(model.Message);
            foreach (var item in list)
            {
                switch (item.MessageParserType)
                {
                    case MessageParserType.Text://文本
                    case MessageParserType.Url://文本链接
                        {
                            // Text and URL segments both contribute their Text; face, image,
                            // newline, shake, voice and other segment types add nothing to the
                            // search list.
                            result.Add(item.Text);
                        }
                        break;
                    case MessageParserType.File://文件
                        {
                            // For a file message the file name is the only searchable string,
                            // since DecodeMessage yields a single file segment for it.
                            result.Add(item.FileVo.Name);
                        }
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// 判断是否抖动
        /// </summary>
        /// <param name="clientMessage"></param>
        /// <returns></returns>
        public static bool IsShake(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // Both conditions are needed: the Content must contain a <shake> tag anywhere and
            // MsgType must equal WindowShake either as its number or as its enum name, as
            // IsChatType allows.
            return ShakeReg.Match(clientMessage.Content).Success && IsChatType(clientMessage.MsgType,
                ChatType.WindowShake);
        }

        /// <summary>
        /// 判断是否抖动
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsShake(string message)
        {
            // The string overloads parse first; empty or non-JSON input yields null and therefore
            // false, so these checks never throw on plain text.
            return IsShake(GetMessageData(message));
        }

        /// <summary>
        /// 判断是否自动回复
        /// </summary>
        /// <param name="clientMessage"></param>
        /// <returns></returns>
        public static bool IsAutoReply(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // An auto-reply is recognised purely by MsgType; EncodeAutoReplyMessage writes that
            // type as its integer string.
            return IsChatType(clientMessage.MsgType, ChatType.AutoReply);
        }

        /// <summary>
        /// 判断是否自动回复
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsAutoReply(string message)
        {
            return IsAutoReply(GetMessageData(message));
        }

        /// <summary>
        /// 判断是否文件接收回执消息
        /// </summary>
        /// <param name="clientMessage"></param>
        /// <returns></returns>
        public static bool IsFileReceipt(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // A file receipt is detected by MsgType alone; DecodeMessage checks the same type
            // before anything else.
            return IsChatType(clientMessage.MsgType, ChatType.FileReceipt);
        }

        /// <summary>
        /// 判断是否文件接收回执消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsFileReceipt(string message)
        {
            return IsFileReceipt(GetMessageData(message));
        }

        /// <summary>
        /// 是否在线文件
        /// </summary>
        /// <param name="clientMessage"></param>
        /// <returns></returns>
        public static bool IsOnlineFileSend(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // Only MsgType is inspected; the OnLineFile payload itself is not checked for null
            // here.
            return IsChatType(clientMessage.MsgType, ChatType.OnlineFileSend);
        }

        /// <summary>
        /// 是否在线文件
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsOnlineFileSend(string message)
        {
            return IsOnlineFileSend(GetMessageData(message));
        }

        /// <summary>
        /// 是否直播会议邀请消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsLive(string message)
        {
            // Parses the string and defers to the typed overload, so unparsable input gives false.
            return IsLive(GetMessageData(message));
        }

        /// <summary>
        /// 是否直播会议邀请消息
        /// </summary>
        /// <param name="clientMessage"></param>
        /// <returns></returns>
        public static bool IsLive(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // Live meeting invitations are matched by the Live chat type, the same type
            // DecodeMessage turns into a video segment.
            return IsChatType(clientMessage.MsgType, ChatType.Live);
        }

        /// <summary>
        /// 是否OA审批消息
        /// </summary>
        /// <param name="clientMessage"></param>
        /// <returns></returns>
        public static bool IsThirdMessage(ClientMessageData clientMessage)
        {
            if (clientMessage == null)
            {
                return false;
            }
            // The OA approval check uses the AMark chat type, matched by number or by name.
            return IsChatType(clientMessage.MsgType, ChatType.AMark);
        }

        /// <summary>
        /// 是否OA审批消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool IsThirdMessage(string message)
        {
            return IsThirdMessage(GetMessageData(message));
        }

        /// <summary>
        /// Unlike the other checks this ignores MsgType: any payload with at least one entry in
        /// Files counts as a file, which matches DecodeMessage, where a non-empty Files list wins
        /// over every type except file receipt.
        /// </summary>
        public static bool IsFile(string message)
        {
            ClientMessageData clientMessage = GetMessageData(message);
            return clientMessage != null && clientMessage.Files != null && clientMessage.Files.Any();
        }

        /// <summary>
        /// 文件接收回执消息协议
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        static MessageParserData GetFileStatusMessageData(string text)
        {
            // Every segment produced in this class is built through one of these thin
            // CopyDataHelper wrappers, so the segment layout is defined there rather than here.
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetFileReceiptDecode(text);
        }
        /// <summary>
        /// 文件消息协议
        /// </summary>
        /// <param name="filevo"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        static MessageParserData GetFileMessageData(Filevo filevo, string content)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetFileDecode(filevo, content);
        }
        /// <summary>
        /// 在线文件消息协议
        /// </summary>
        /// <param name="fileVo"></param>
        /// <returns></returns>
        static MessageParserData GetOnlineFileMessageData(OnLineFileVo fileVo)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetOnLineFileHandShakeDecode(fileVo);
        }

        /// <summary>
        /// 语音消息协议
        /// </summary>
        /// <param name="voice"></param>
        /// <returns></returns>
        static MessageParserData GetVoiceMessageData(VoiceVo voice)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetVoiceDecode(voice);
        }
        /// <summary>
        /// 窗口抖动消息协议
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        static MessageParserData GetShakeMessageData(string content)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetShakeDecode(content);
        }
        /// <summary>
        /// 文本消息协议
        /// </summary>
        /// <param name="text"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        static MessageParserData GetTextMessageData(string text, string content)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetTextDecode(text, content);
        }

        /// <summary>
        /// Url文本消息协议
        /// </summary>
        /// <param name="text"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        static MessageParserData GetUrlMessageData(string text, string url, string content)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetUrlDecode(text, url, content);
        }

        /// <summary>
        /// O审批web的消息
        /// </summary>
        /// <param name="text"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        private static MessageParserData GetAMarkMessageData(string text, string url, string content)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetAmarkDecode(text, url, content);
        }

        /// <summary>
        /// 表情消息协议
        /// </summary>
        /// <param name="faceCode"></param>
        /// <returns></returns>
        static MessageParserData GetFaceMessageData(string faceCode, string content)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetFaceDecode(faceCode, content);
        }

        /// <summary>
        /// 图片消息协议
        /// </summary>
        /// <param name="imagevo"></param>
        /// <returns></returns>
        static MessageParserData GetImageMessageData(Imagevo imagevo, string content)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetImageDecode(imagevo, content);
        }

        /// <summary>
        /// 换行消息协议
        /// </summary>
        /// <returns></returns>
        static MessageParserData GetNewLineMessageData(string content)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetNewLineDecode(content);
        }

        /// <summary>
        /// 会议直播的消息
        /// </summary>
        /// <param name="video"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        static MessageParserData GetVideoMessageData(VideoVo video, string content)
        {
            return WelriLix.mvc.Common.ProcessProcotol.CopyDataHelper.GetVideoDecode(video, content);
        }



        /// <summary>
        /// 解析消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isThird">区分是否是第三方应用消息</param>
        /// <returns></returns>
        private static List<MessageParserData> DecodeMessage(string message, bool isThird = false)
        {
            ClientMessageData objdata = null;
            // The parsed payload is discarded; callers that need the sender, style or resource of
            // the message use the out overload instead.
            return DecodeMessage(message, out objdata, isThird);
        }
        /// <summary>
        /// 解析消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private static List<MessageParserData> DecodeMessage(string message, out ClientMessageData objdata, bool isThird = false)
        {
            // The else-if order below decides the segment type: a file receipt wins over attached
            // files, attached files win over shake, online file, voice and live types, and only
            // messages matching none of these are split by regex.
            List<MessageParserData> list = new List<MessageParserData>();
            objdata = GetMessageData(message);
            if (objdata != null)
            {
                // Third-party mode splits Content by the anchor-tag pattern alone, so faces,
                // images, line breaks and bare URLs stay inside plain text segments.
                if (isThird)
                {
                    list.AddRange(RegexValue(objdata, regexAUrl));
                    return list;
                }
                if (IsChatType(objdata.MsgType, ChatType.FileReceipt))
                {
                    list.Add(GetFileStatusMessageData(objdata.Content));
                }
                else if (objdata.Files != null && objdata.Files.Count > 0)
                {
                    list.Add(GetFileMessageData(objdata.Files[0], objdata.Content));
                }
                else if (IsChatType(objdata.MsgType, ChatType.WindowShake))
                {
                    list.Add(GetShakeMessageData(objdata.Content));
                }
                else if (IsChatType(objdata.MsgType, ChatType.OnlineFileSend))
                {
                    list.Add(GetOnlineFileMessageData(objdata.OnLineFile));
                }
                else if (IsChatType(objdata.MsgType, ChatType.GroupAudio, ChatType.PersonalAudio, ChatType.BroadcastAudio))
                {
                    // Group, personal and broadcast audio all share the single voice segment built
                    // from objdata.Voice.
                    list.Add(GetVoiceMessageData(objdata.Voice));
                }
                else if (IsChatType(objdata.MsgType, ChatType.Live))
                {
                    list.Add(GetVideoMessageData(objdata.Video, objdata.Content));
                }
                else
                {
                    // Pattern order matters because the patterns are joined as alternatives: at a
                    // given position the first alternative that matches wins, so image tags are
                    // tried before newlines, faces and URLs.
                    List<string> regexList = new List<string>();
                    //表情与图片
                    if (objdata.Images != null && objdata.Images.Count > 0)
                    {
                        foreach (var item in objdata.Images)
                        {
                            // Each attached image gets its own pattern by inserting its FileId
                            // into regexImage; for FileId "a1" the pattern becomes <img
                            // key="(?<imageId>a1)">, so only tags whose key names an attached
                            // image are recognised.
                            regexList.Add(string.Format(regexImage, item.FileId));
                        }
                    }
                    //处理换行
                    regexList.Add(regexNewline);
                    // The newline pattern matches only the two-character CRLF sequence, so a lone
                    // LF stays inside the surrounding text segment.
                    regexList.Add(regexFace);
                    // The face pattern accepts [/n] for n from 0 to 80 and from 1001 to 1124
                    // without leading zeros; for example [/81] or [/05] is left as text. The URL
                    // pattern needs a www/WWW prefix or an http, https or ftp scheme followed by a
                    // dotted host name or IPv4 address.
                    regexList.Add(regexUrl);

                    list.AddRange(RegexValue(objdata, regexList.ToArray()));
                }
            }
            else
            {
                // When the string is not a JSON payload the whole raw message becomes one text
                // segment, used as both its text and its content.
                list.Add(GetTextMessageData(message, message));
            }
            return list;
        }

        /// <summary>
        /// 通用的正则解析
        /// </summary>
        /// <param name="objdata"></param>
        /// <param name="regexStr"></param>
        /// <returns></returns>
        static IEnumerable<MessageParserData> RegexValue(ClientMessageData objdata, params string[] regexStr)
        {
            // Passes the payload's Images so image tags can be resolved back to their records.
            return RegexValue(objdata.Content, objdata.Images, regexStr);
        }

        /// <summary>
        /// 解析a标签样式
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static IEnumerable<MessageParserData> RegexAmarkValue(string content)
        {
            // Anchor-only parsing with no image list; for <a href='u' target='_blank'>go</a> the
            // result is one anchor segment with text "go" and url "u", and the quote around href
            // and target must be the same (both single or both absent) because of the
            // backreference.
            return RegexValue(content, null, regexAUrl);
        }
        /// <summary>
        /// Faces and URLs only: line breaks and image tags in the input remain part of the text
        /// segments.
        /// </summary>
        public static IEnumerable<MessageParserData> RegexTextValue(string parseData)
        {
            return RegexValue(parseData, null, regexFace, regexUrl);
        }
        /// <summary>
        /// 通用的正则解析
        /// </summary>
        /// <param name="parseData"></param>
        /// <param name="images"></param>
        /// <param name="regexValues"></param>
        /// <returns></returns>
        private static List<MessageParserData> RegexValue(string parseData, List<Imagevo> images, params string[] regexValues)
        {
            try
            {
                // Each pattern is wrapped in parentheses and joined with |, e.g. faces and URLs
                // give "(face)|(url)". All named groups live in one regex, and groups of
                // alternatives that did not match have empty values, which is how the loop below
                // tells which pattern fired.
                string regexStr = string.Join("|", regexValues.Select(st => string.Format("({0})", st)));
                var list = new List<MessageParserData>();
                MatchCollection matchs = Regex.Matches(parseData, regexStr);
                if (matchs.Count > 0)
                {
                    // startIndex marks the end of the previous match; any characters between it
                    // and the next match become a text segment. For "hi[/5]there" the face match
                    // sits at index 2 with length 4, so "hi" is emitted, startIndex becomes 6, and
                    // "there" is added after the loop.
                    int startIndex = 0;
                    string textValue = string.Empty;
                    foreach (Match item in matchs)
                    {
                        if (item.Captures.Count > 0)
                        {
                            Capture c = item.Captures[0];
                            if (c.Index > startIndex)
                            {
                                textValue = parseData.Substring(startIndex, c.Index - startIndex);
                                // The gap segment receives the following match's value as its
                                // content argument, while its text is the gap itself.
                                list.Add(GetTextMessageData(textValue, item.Value));
                            }
                            startIndex = c.Index + c.Length;
                            // Groups are checked in the fixed order aUrl, faceId, imageId,
                            // newLine, url, and the first non-empty one decides the segment; a
                            // group name absent from the current pattern set simply reads as
                            // empty.
                            var g = item.Groups["aUrl"];
                            if (!string.IsNullOrEmpty(g.Value))//Amark
                            {
                                string aRemark = item.Groups["aRemark"].Value;
                                string url = g.Value;
                                // An anchor becomes one segment whose text is the link label and
                                // whose url is the href value.
                                list.Add(GetAMarkMessageData(aRemark, url, item.Value));
                                continue;
                            }
                            g = item.Groups["faceId"];
                            if (!string.IsNullOrEmpty(g.Value))
                            {
                                list.Add(GetFaceMessageData(g.Value, item.Value));
                                continue;
                            }
                            g = item.Groups["imageId"];
                            if (!string.IsNullOrEmpty(g.Value))
                            {
                                Imagevo image = null;
                                if (images != null)
                                {
                                    // The image record is found by FileId; if none matches, the
                                    // raw tag is kept as a text segment so nothing of the message
                                    // is lost.
                                    image = images.FirstOrDefault(img => img.FileId == g.Value);
                                }
                                if (image != null)
                                {
                                    list.Add(GetImageMessageData(image, item.Value));
                                }
                                else
                                {
                                    list.Add(GetTextMessageData(item.Value, item.Value));
                                }
                                continue;
                            }
                            g = item.Groups["newLine"];
                            if (!string.IsNullOrEmpty(g.Value))
                            {
                                // A CRLF becomes a newline segment, which EncodeMessage writes
                                // back as EnterCode, keeping the round trip stable.
                                list.Add(GetNewLineMessageData(item.Value));
                                continue;
                            }
                            g = item.Groups["url"];
                            if (!string.IsNullOrEmpty(g.Value))
                            {
                                // A bare URL is used both as display text and as link target.
                                list.Add(GetUrlMessageData(g.Value, g.Value, item.Value));
                                continue;
                            }
                        }
                    }
                    // Text after the last match is emitted here; when the input ends with a match
                    // nothing is added.
                    if (parseData.Length > startIndex)
                    {
                        textValue = parseData.Substring(startIndex);
                        list.Add(GetTextMessageData(textValue, textValue));
                    }
                }
                else
                {
                    // With no match the whole input is one text segment, including the empty
                    // string, which gives one empty text segment rather than an empty list.
                    list.Add(GetTextMessageData(parseData, parseData));
                }
                return list;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                // Any failure during matching degrades to a single plain-text segment of the whole
                // input instead of propagating, and the error is logged.
                return new List<MessageParserData>() { GetTextMessageData(parseData, parseData) };
            }
        }

        /// <summary>
        /// 编码消息（前端组装服务器请求的数据）
        /// </summary>
        /// <param name="chatType"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string EncodeMessage(ChatType chatType, MessageParserData data)
        {
            // The chatType parameter is a local copy, so a type change made by a shake segment
            // reaches the JSON but not this method's caller.
            return EncodeMessage(ref chatType, new List<MessageParserData>() { data });
        }
        /// <summary>
        /// 编码消息（前端组装服务器请求的数据）
        /// </summary>
        /// <param name="chatType"></param>
        /// <param name="parserDatas"></param>
        /// <returns></returns>
        public static string EncodeMessage(ref ChatType chatType, IEnumerable<MessageParserData> parserDatas)
        {
            // Sender name and number come from the current user, so UserProxy must hold a
            // logged-in user before encoding.
            ClientMessageData clientMessage = new ClientMessageData();
            clientMessage.SendName = UserProxy.Instance.CurrentUser.UserName;
            clientMessage.SendNo = UserProxy.Instance.CurrentUserNo;
            StringBuilder builder = new StringBuilder();
            // Set only by text, URL and file-receipt segments; it decides whether the font style
            // is attached to the payload.
            bool isTextMessage = false;
            //消息类型处理
            foreach (var mesgData in parserDatas)
            {
                switch (mesgData.MessageParserType)
                {
                    case MessageParserType.Text:
                    case MessageParserType.Url:
                        {
                            builder.Append(mesgData.Text);
                            isTextMessage = true;
                        }
                        break;
                    case MessageParserType.Newline:
                        {
                            // Line breaks are written as EnterCode, the CRLF form that
                            // regexNewline recognises on decode.
                            builder.Append(EnterCode);
                        }
                        break;
                    case MessageParserType.Face:
                        {
                            // Faces are written as [/code]; on decode they are recognised only if
                            // the code lies within the ranges of regexFace.
                            builder.AppendFormat("[/{0}]", mesgData.FaceCode);
                        }
                        break;
                    case MessageParserType.Image:
                        {
                            if (clientMessage.Images == null)
                            {
                                clientMessage.Images = new List<Imagevo>();
                            }
                            // The tag and the Images entry are written together because decoding
                            // builds image patterns from Images: a tag whose FileId is missing
                            // from that list would come back as text.
                            builder.AppendFormat("<img key=\"{0}\">", mesgData.Imagevo.FileId);
                            clientMessage.Images.Add(mesgData.Imagevo);
                        }
                        break;
                    case MessageParserType.File:
                        {
                            if (clientMessage.Files == null)
                            {
                                clientMessage.Files = new List<Filevo>();
                            }
                            // The tag is written into Content, but the decoder reads the file from
                            // Files[0] rather than from this tag.
                            builder.AppendFormat("<file key=\"{0}\">", mesgData.FileVo.FileId);
                            clientMessage.Files.Add(mesgData.FileVo);
                        }
                        break;
                    case MessageParserType.ReceiveFile:
                        {
                            builder.Append(mesgData.Text);
                            isTextMessage = true;
                        }
                        break;
                    case MessageParserType.Shake:
                        {
                            builder.Append("<shake>");
                            // Shake overrides the message type through the ref parameter; the
                            // <shake> tag and the WindowShake type are set together because
                            // IsShake requires both.
                            chatType = ChatType.WindowShake;
                        }
                        break;
                    case MessageParserType.OnlineFileHandSake:
                        {
                            // An online-file handshake adds no text to Content; only the
                            // OnLineFile record is carried.
                            clientMessage.OnLineFile = mesgData.OnLineFile;
                        }
                        break;
                    case MessageParserType.WebMeeting:
                        {
                            // Meeting segments carry both their text and the Video record; segment
                            // types not listed in this switch add nothing to the payload.
                            builder.Append(mesgData.Text);
                            clientMessage.Video = mesgData.Video;
                        }
                        break;
                }
            }
            // The type is stored as its integer string; IsChatType accepts this form as well as
            // the enum name.
            clientMessage.MsgType = ((int)chatType).ToString();
            if (isTextMessage)//文本消息，发送样式
            {
                // Font style is sent only for messages that contain some text, taken from the
                // current font settings at the moment of encoding.
                clientMessage.Style = AppInitProxy.Instance.GetCurrentFontStyle();
            }
            clientMessage.Content = builder.ToString();
            return JsonConvert.SerializeObject(clientMessage);
        }

        /// <summary>
        /// Builds an attachment record from a file on disk: FileId and Key both get fid, Size is
        /// the byte length as text, and FileType and Status are stored as strings with defaults "0"
        /// and "100".
        /// </summary>
        public static Filevo EncodeFile(string filepath, string fid, string fname, string filetype = "0", int status = 100)
        {
            // FileInfo.Length throws FileNotFoundException when the path does not exist, so the
            // file must be present when the record is built.
            FileInfo fi = new FileInfo(filepath);
            return new Filevo()
            {
                FileId = fid,
                Name = fi.Name,
                Size = fi.Length.ToString(),
                FileType = filetype,
                Status = status.ToString(),
                Key = fid,
                SourcePath = filepath,
            };
        }

        /// <summary>
        /// 文件重发
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="isGroup"></param>
        public static void FileReSend(string targetId, string filePath, bool isGroup)
        {
            // The path overload sets IsNeedSendFile true and supplies no Filevo; the Filevo
            // overload below does the reverse, letting the receiver of the message tell the two
            // cases apart.
            FileReSendMessageParam param = new FileReSendMessageParam()
            {
                FilePath = filePath,
                TargetId = targetId,
                IsNeedSendFile = true,
            };
            FileReSend(isGroup, param);
        }

        /// <summary>
        /// 文件重发
        /// </summary>
        /// <param name="filevo"></param>
        /// <param name="isGroup"></param>
        public static void FileReSend(string targetId, Filevo filevo, bool isGroup)
        {
            FileReSendMessageParam param = new FileReSendMessageParam()
            {
                Filevo = filevo,
                TargetId = targetId,
                IsNeedSendFile = false,
            };
            FileReSend(isGroup, param);
        }
        /// <summary>
        /// 文件重发
        /// </summary>
        /// <param name="isGroup"></param>
        /// <param name="param"></param>
        static void FileReSend(bool isGroup, FileReSendMessageParam param)
        {
            // The chat window is opened first, then the resend request is published after a 500 ms
            // pause on a worker thread, so the caller is not blocked; with MvvmLight Messenger a
            // message sent while no recipient is registered for the FileReSend token reaches no
            // one.
            OpenWindow(isGroup, param.TargetId);
            Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(500);
                Messenger.Default.Send(param,
                   MessengerTokenEnum.FileReSend);
                bool isResendResult = param.IsResendResult;
            });
        }

        /// <summary>
        /// 打开消息发送窗口
        /// </summary>
        /// <param name="isGroup"></param>
        /// <param name="targetId"></param>
        public static void OpenWindow(bool isGroup, string targetId)
        {
            // Private chats use the fixed notification key; group chats get a key from
            // GroupFactory for the target, and in both cases the target id is the notification
            // body.
            string key = "OpenChatWindow";
            if (isGroup)
            {
                key = GroupFactory.GetOpenWindowKey(targetId);
            }
            WelriLix.facd.AppFacde.GetInstance().SendNotification(key,
                    targetId);//打开窗口
        }

        /// <summary>
        /// Builds an auto-reply payload with Content taken as is (not split into segments), no
        /// sender number, and MsgType set to AutoReply so IsAutoReply recognises it.
        /// </summary>
        public static string EncodeAutoReplyMessage(string message, string fname, FontStyleInfo styleInfo = null)
        {
            ClientMessageData clientMessage = new ClientMessageData()
            {
                SendName = fname,
                MsgType = ((int)ChatType.AutoReply).ToString(),
                Content = message,
            };
            // Without an explicit style the current application font settings are copied field by
            // field into a new FontStyleInfo.
            if (styleInfo == null)
            {
                styleInfo = new FontStyleInfo();
                var appProxys = AppInitProxy.Instance;
                styleInfo.FontSize = appProxys.FontSize;
                styleInfo.Foreground = appProxys.Foreground;
                styleInfo.FontFamily = appProxys.FontFamily;
                styleInfo.IsBold = appProxys.IsBold;
                styleInfo.IsItalic = appProxys.IsItalic;
                styleInfo.IsUnderline = appProxys.IsUnderline;
            }
            clientMessage.Style = styleInfo;
            return JsonConvert.SerializeObject(clientMessage);
        }

        /// <summary>
        /// 解析消息并返回对应的控件组
        /// </summary>
        /// <param name="str"></param>
        /// <param name="viewMessageTxtbox"></param>
        /// <param name="alignment">水平对齐方式</param>
        /// <returns></returns>
        public static object DecodeStr(string str, RichTextBox viewMessageTxtbox, TextAlignment alignment = TextAlignment.Center)
        {
            // The decoder has an empty sender number and takes the box's current ActualWidth,
            // which in WPF is 0 until the box has been laid out.
            RichTextboxDecoder decoder = new RichTextboxDecoder(string.Empty, viewMessageTxtbox.ActualWidth);
            decoder.TextAlignment = alignment;
            Paragraph p = decoder.CreateContentParagraph();
            decoder.Blocks.Add(p);
            // The string is appended as one text run with no style, without JSON parsing; the
            // returned object is the same decoder already added to the document.
            decoder.AppendText(p, str, null);
            viewMessageTxtbox.Document.Blocks.Add(decoder);
            return decoder;
        }



        /// <summary>
        /// 解析消息并返回对应的控件组
        /// </summary>
        /// <param name="message"></param>
        /// <param name="view"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public static object DecodeSystemMessage(string message, RichTextBox view, ResponseStatus? status)
        {
            // System messages are left-aligned and rendered through AppendSystemMessage with the
            // given status, which may be null.
            RichTextboxDecoder decoder = new RichTextboxDecoder(string.Empty, view.ActualWidth);
            decoder.TextAlignment = TextAlignment.Left;
            Paragraph p = decoder.CreateContentParagraph();
            decoder.Blocks.Add(p);
            decoder.AppendSystemMessage(p, message, status);
            view.Document.Blocks.Add(decoder);
            return decoder;
        }

        /// <summary>
        /// 解析消息并返回对应的控件组
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="sendTime"></param>
        /// <param name="sendNo"></param>
        /// <param name="action"></param>
        /// <param name="sendName"></param>
        /// <returns></returns>
        public static RichTextboxDecoder Decode(IEnumerable<MessageParserData> datas,
           RichTextBox viewMessageTxtbox,
            FontStyleInfo styleInfo,
            string sendTime, string sendNo,
            ChatMesType action, string sendName,
            string targetId, bool isSending, string fileReceiveKey, bool isPcSend,
            bool isGroup, bool isRevoke)
        {
            // An empty segment list returns null and leaves the document untouched; datas is
            // enumerated twice, so it must be re-enumerable.
            if (!datas.Any())
            {
                return null;
            }
            //如果是自己发送的消息，气泡消息不需要显示发送者
            bool isSelfSend = action == ChatMesType.Send;
            // A known user's directory name overrides the sendName passed in; unknown senders keep
            // the given name.
            var user = UserProxy.Instance.GetUserBy(sendNo);
            if (user != null)
            {
                sendName = user.UserName;
            }
            double width = viewMessageTxtbox.ActualWidth;
            RichTextboxDecoder blockUIContainer = new RichTextboxDecoder(sendNo, width);
            blockUIContainer.SendName = sendName;


            // A revoked message shows only the revoke notice: no header, no content, and the
            // segments are ignored.
            if (isRevoke)
            {
                blockUIContainer.AppendRevokeMessage();
                viewMessageTxtbox.Document.Blocks.Add(blockUIContainer);
                return blockUIContainer;
            }
            // The header with name and time comes first; isSelfSend lets the decoder lay out the
            // sender's own messages differently.
            var header = blockUIContainer.SetHeader(sendName, sendTime, isSelfSend);
            blockUIContainer.Blocks.Add(header);
            bool showContent = true;
            var p = blockUIContainer.CreateContentParagraph();
            blockUIContainer.Blocks.Add(p);
            foreach (var item in datas)
            {
                switch (item.MessageParserType)
                {
                    case MessageParserType.Face:
                        {
                            blockUIContainer.AppendFace(p, item.FaceCode);
                        }
                        break;
                    case MessageParserType.File:
                        {
                            blockUIContainer.AppendFile(p, item.FileVo, sendTime, isSelfSend, sendNo, targetId, fileReceiveKey, isPcSend, isGroup);
                        }
                        break;
                    case MessageParserType.ReceiveFile:
                        {
                            // A file-receipt message drops the header; the sender's own receipt
                            // hides the whole block, while a received one is shown as a success
                            // system message.
                            blockUIContainer.Blocks.Remove(header);
                            if (!isSelfSend)
                            {
                                blockUIContainer.AppendSystemMessage(p, item.Text, ResponseStatus.Success);
                            }
                            else
                            {
                                showContent = false;
                            }
                        }
                        break;
                    case MessageParserType.OnlineFileHandSake:
                        {
                            blockUIContainer.AppendOnLineFile(p, item.OnLineFile, sendTime, isSelfSend, targetId, fileReceiveKey, isGroup);
                        }
                        break;
                    case MessageParserType.Image:
                        {
                            // Images use the static image and thumbnail directories, which are
                            // read but not set by this class.
                            blockUIContainer.AppendImage1(p, ImageSaveDir, item.Imagevo, SmallImageDir, sendTime, isSelfSend, isSending, targetId, sendNo);
                        }
                        break;
                    case MessageParserType.Newline:
                        {
                            blockUIContainer.AppendNewLine(p);
                        }
                        break;
                    case MessageParserType.Shake:
                        {
                            blockUIContainer.AppendShake(p, sendNo, targetId, isSelfSend);
                        }
                        break;
                    case MessageParserType.Text:
                        {
                            blockUIContainer.AppendText(p, item.Text, styleInfo);
                        }
                        break;
                    case MessageParserType.Url:
                        {
                            blockUIContainer.AppendUrl(p, item.Text, item.Url);
                        }
                        break;
                    case MessageParserType.Audio:
                        {
                            // Voice segments use the static VoiceSaveDir in the same way.
                            blockUIContainer.AppendVoice(p, VoiceSaveDir, item.Voice, isSelfSend);
                        }
                        break;
                    case MessageParserType.WebMeeting:
                        {
                            // Meeting segments suppress the whole block in the chat view.
                            showContent = false;
                        }
                        break;
                    default:
                        {
                        }
                        break;
                }
            }
            // Hidden messages are not added to the document, yet the decoder is still returned;
            // the GIF monitor is registered only when the block contains images.
            if (showContent)
            {
                blockUIContainer.Blocks.Add(p);
                viewMessageTxtbox.Document.Blocks.Add(blockUIContainer);
                if (blockUIContainer.GetAllImages().Any())
                {
                    RichtextboxGifImageHelper.AddMonitor(viewMessageTxtbox, blockUIContainer);
                }
            }
            return blockUIContainer;
        }

        /// <summary>
        /// 解析消息并返回对应的控件组
        /// </summary>
        /// <param name="message"></param>
        /// <param name="viewMessageTxtbox"></param>
        /// <returns></returns>
        public static RichTextboxDecoder Decode(string message, RichTextBox viewMessageTxtbox, string sendtime, string sendNo,
            ChatMesType action, string senderName, string targetId, bool isNotice, string fileReceiveKey,
            bool isGroup, bool isRevoke)
        {
            if (string.IsNullOrEmpty(message))
            {
                return null;
            }
            if (string.IsNullOrEmpty(sendtime))
            {
                // A missing send time is replaced by the current local time in
                // DateTimeUtil.DateFormatAll format.
                sendtime = DateTime.Now.ToString(DateTimeUtil.DateFormatAll);
            }
            FontStyleInfo styleInfo = null;
            List<MessageParserData> datas = null;
            bool isPcSend = true;//标记是否为Pc发送的消息
            // Notices are rendered from the given text as a single plain segment with no JSON
            // parsing, no style, and isPcSend left true.
            if (isNotice)
            {
                datas = new List<MessageParserData>();
                datas.Add(GetTextMessageData(message, message));
            }
            else
            {
                ClientMessageData objdata = null;
                datas = DecodeMessage(message, out objdata);
                // For non-notices a string that is not a JSON payload returns null here, even
                // though DecodeMessage produced a text segment for it.
                if (objdata == null)
                {
                    return null;
                }
                // isPcSend is true only when Resource is exactly "Msg_PC"; the sender name is then
                // taken from the payload, replacing the passed value.
                isPcSend = objdata.Resource == "Msg_PC";
                styleInfo = objdata.Style;
                senderName = objdata.SendName;
            }
            // isSending is always false on this path, so only callers of the segment overload can
            // mark a message as still being sent.
            return Decode(datas, viewMessageTxtbox, styleInfo, sendtime, sendNo, action, senderName, targetId, false, fileReceiveKey, isPcSend,
                isGroup, isRevoke);
        }

        /// <summary>
        /// 解析消息并返回对应的控件组
        /// </summary>
        /// <param name="messages"></param>
        /// <param name="viewMessageTxtbox"></param>
        /// <param name="fileReceivekey"></param>
        /// <returns></returns>
        public static IEnumerable<RichTextboxDecoder> Decode(List<IChatMessageModel> messages, RichTextBox viewMessageTxtbox, string fileReceivekey)
        {
            // This is a lazy iterator: each message is decoded and its block added to the box only
            // as the sequence is enumerated, and enumerating it twice adds every block twice.
            foreach (var item in messages)
            {
                var fdoc = Decode(item, viewMessageTxtbox, fileReceivekey);
                yield return fdoc;
            }
        }

        /// <summary>
        /// 解析消息并返回对应的控件组
        /// </summary>
        /// <param name="messages"></param>
        /// <param name="viewMessageTxtbox"></param>
        /// <param name="fileReceiveKey"></param>
        /// <returns></returns>
        public static RichTextboxDecoder Decode(IChatMessageModel messages, RichTextBox viewMessageTxtbox, string fileReceiveKey)
        {
            string message = messages.Message;
            // Notice and group messages are told apart by their runtime model type.
            bool isNotice = messages is noticeMessageModel;
            RichTextboxDecoder fs2 = null;
            bool isGroup = (messages is groupMessageModel);
            bool isRevoke = messages.IsRevoke;
            if (isNotice)
            {
                // For a notice the subject is displayed, while sender number and name come from
                // the JSON payload, falling back to FromUserNo when the payload has no sender
                // number.
                message = (messages as noticeMessageModel).Subject;
                var content = GetMessageData(messages.Message);
                string fromUserNo = content.SendNo;
                if (string.IsNullOrEmpty(fromUserNo))
                {
                    fromUserNo = messages.FromUserNo;
                }
                fs2 = Decode(message, viewMessageTxtbox, messages.Mtime, fromUserNo, messages.MessageType, content.SendName, messages.TargetId,
                        isNotice, fileReceiveKey, isGroup, isRevoke);
            }
            else
            {
                fs2 = Decode(message, viewMessageTxtbox, messages.Mtime, messages.FromUserNo, messages.MessageType, null, messages.TargetId,
                    isNotice, fileReceiveKey, isGroup, isRevoke);
            }
            if (fs2 == null)
            {
                return null;
            }
            // The source model is attached to the block so later handlers can reach the message it
            // shows.
            fs2.Model = messages;
            if (isNotice)
            {
                // Double-clicking a notice block (ClickCount of 2 or more) sends
                // OpenReceiveNoticeWindow with the model as its body.
                fs2.MouseLeftButtonDown += (sender, e) =>
                {
                    if (e.ClickCount >= 2)
                    {
                        facd.AppFacde.GetInstance().SendNotification("OpenReceiveNoticeWindow",
                            messages);
                    }
                };
            }
            return fs2;
        }

        /// <summary>
        /// 解析消息并返回标题
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isRevoke"></param>
        /// <returns></returns>
        public static string Decode(string message, bool isRevoke)
        {
            if (string.IsNullOrEmpty(message))
            {
                return message;
            }
            ClientMessageData clientMessage = GetMessageData(message);
            // The revoke check runs before the null check, so even an unparsable revoked message
            // yields the revoke line, with an empty name in that case.
            if (isRevoke)
            {
                return string.Format("{0}撤回了一条消息", clientMessage == null ? "" : clientMessage.SendName);
            }
            if (clientMessage == null)
            {
                // Text that is not a JSON payload is returned unchanged as its own summary.
                return message;
            }
            StringBuilder builder = new StringBuilder();
            // Broadcast, personal and announcement messages are prefixed with "SendName:"; other
            // types get no prefix.
            if (IsChatType(clientMessage.MsgType, ChatType.BroadcastMessage, ChatType.BroadcastAudio,
                ChatType.PersonalMessage, ChatType.PersonalAudio, ChatType.AnnouncementMessage))
            {
                builder.Append(clientMessage.SendName).Append(":");
            }
            // Each segment maps to a text or a bracketed placeholder: text "hi" followed by a face
            // and an image gives "hi[表情][图片]"; segment types not listed add nothing.
            var messageDataList = DecodeMessage(message);
            foreach (var item in messageDataList)
            {
                switch (item.MessageParserType)
                {
                    case MessageParserType.Audio:
                        {
                            builder.Append("[语音]");
                        }
                        break;
                    case MessageParserType.File:
                    case MessageParserType.OnlineFileHandSake:
                        {
                            builder.Append("[文件]");
                        }
                        break;
                    case MessageParserType.Face:
                        {
                            builder.Append("[表情]");
                        }
                        break;
                    case MessageParserType.Image:
                        {
                            builder.Append("[图片]");
                        }
                        break;
                    case MessageParserType.Shake:
                        {
                            builder.Append("[窗口抖动]");
                        }
                        break;
                    case MessageParserType.Text:
                    case MessageParserType.Url:
                        {
                            builder.Append(item.Text);
                        }
                        break;
                    case MessageParserType.ReceiveFile:
                        {
                            builder.Append("[文件已接收]");
                        }
                        break;
                    case MessageParserType.Newline:
                        {
                            builder.Append("[回车]");
                        }
                        break;
                    case MessageParserType.WebMeeting:
                        {
                            builder.Append("[直播会议]");
                        }
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// 判断聊天类型
        /// </summary>
        /// <param name="value"></param>
        /// <param name="chatTypes"></param>
        /// <returns></returns>
        static bool IsChatType(string value, params ChatType[] chatTypes)
        {
            // A value matches when it equals the type's integer as a string or its enum name,
            // compared case-sensitively; a null value or an empty type list never matches.
            bool isRight = false;
            foreach (var item in chatTypes)
            {
                if (value == ((int)item).ToString())
                {
                    isRight = true;
                    break;
                }
                if (value == item.ToString())
                {
                    isRight = true;
                    break;
                }
            }
            return isRight;
        }

        /// <summary>
        /// 获取Okr文件下载地址
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static string GetProjectFileLoadURL(string pid)
        {
            // The format string from GetFileURL receives ThirdUrl, Token and the project id as
            // arguments 0, 1 and 2.
            return string.Format(GetFileURL.GetProjectFileUrl(), V8Service.Instance.ThirdUrl, V8Service.Instance.Token, pid);

        }

        /// <summary>
        /// SM-eSIS项目页URL
        /// </summary>
        /// <param name="targetId"></param>
        public static void GetSMEsisProjectWebURL(string targetId)
        {
            string url = string.Empty;
            // An unknown group ends the call without opening anything.
            GroupInfoModelBase groupModel = GroupFactory.GetGroupModel(targetId);
            if (groupModel == null)
            {
                return;
            }
            var pmUserNo = GroupFactory.GetUserNo(groupModel.Members.FirstOrDefault
                                        (M => M.UserRole == GroupUserRole.PM));
            // The PM's user number is split on '_' and its first part is passed as both user
            // arguments below; the URL also uses the second '_'-separated part of GroupName, so
            // the group name needs at least one underscore.
            string[] usernos= pmUserNo.Split('_');
            var createBy = GroupFactory.GetUserNo(groupModel.Members.FirstOrDefault
                                        (M => M.UserRole == GroupUserRole.PM));
            string[] createNos = createBy.Split('_');

            if (usernos==null || usernos.Count() <= 0 || createNos == null || createNos.Count() <= 0)
            {
                LogHelper.WriteLog(typeof(ChatProcess2), "【获取进入SMEsisWebURL】字符串分割异常！");
                return;
            }
            //封装URl加密格式
            url = GetFileURL.GetSMEsisProjectURLStr(groupModel.GroupName.Split('_')[1], groupModel.NodeName, usernos[0], usernos[0]);

            // The page is opened through V8Service under the third-party user number with the PC
            // terminal type.
            V8Service.Instance.OpenPage(url, UserProxy.Instance.ThirdUserNo, SourceTerminalType.PC);
        }


        /// <summary>
        /// 打开项目的指派任务的地址对应的方法
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="usernos"></param>
        public static string OpenSMEsisProjectTask(string targetId, List<string> usernos)
        {
            string url = string.Empty;
            // A null list returns an empty URL and opens nothing.
            if (usernos != null)
            {
                string stateUserNo = UserProxy.Instance.CurrentUserNo;
                List<string> uservers = new List<string>();
                string stateStr;
                for (int i = 0; i < usernos.Count; i++)
                {
                    // Entries equal to the current user are removed from the caller's own list,
                    // and i is stepped back to recheck the shifted index. For ["u1_a","me","u2_b"]
                    // with current user "me" the list becomes ["u1_a","u2_b"] and the joined
                    // string is "u1,u2".
                    if (usernos[i].Equals(stateUserNo))
                    {
                        usernos.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        // Only the part before the first '_' of each remaining entry is kept.
                        string uno = usernos[i].Split('_')[0];
                        uservers.Add(uno);
                    }
                }
                stateStr = string.Join(",", uservers);
                // The task URL combines target id, third-party user number and the joined user
                // list; it is opened and also returned to the caller.
                url = GetFileURL.GetSMEsisProjectTaskURLStr(targetId, UserProxy.Instance.ThirdUserNo, stateStr);
                V8Service.Instance.OpenPage(url, UserProxy.Instance.ThirdUserNo, SourceTerminalType.PC);
            }
            return url;
        }



        /// <summary>
        /// 解析全局消息并返回对应的控件组
        /// </summary>
        /// <param name="inputRichtxtbox"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static void DecodeBoradcast(RichTextBox inputRichtxtbox, string content, bool isThird = false, SourceTerminalType sourceTerminalType = SourceTerminalType.PC)
        {
            // isThird selects anchor-only parsing; the segments are rendered into the box's own
            // document.
            List<MessageParserData> parserDatas = DecodeMessage(content, isThird);
            DecodeBoradcast(inputRichtxtbox.Document, parserDatas, sourceTerminalType);
        }

        /// <summary>
        /// 解析全局消息并返回对应的控件组
        /// </summary>
        /// <param name="document"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static void DecodeBoradcast(FlowDocument document, IEnumerable<MessageParserData> datas, SourceTerminalType sourceTerminalType = SourceTerminalType.PC)
        {
            // Uses plain WPF inlines in one new paragraph instead of RichTextboxDecoder, so faces,
            // images and other segments fall to the default case and show their source text.
            Paragraph p = new Paragraph();
            foreach (var item in datas)
            {
                switch (item.MessageParserType)
                {
                    case MessageParserType.Text:
                        {
                            Run run = new Run();
                            run.Text = item.Text;
                            p.Inlines.Add(run);
                        }
                        break;
                    case MessageParserType.Newline:
                        {
                            LineBreak line = new LineBreak();
                            p.Inlines.Add(line);
                        }
                        break;
                    case MessageParserType.Url:
                        {
                            Run text = new Run();
                            Hyperlink h = new Hyperlink(text);
                            text.Text = item.Text;
                            // The URL is stored as a relative-or-absolute Uri; the handler below
                            // makes it absolute before opening it.
                            h.NavigateUri = new Uri(item.Url, UriKind.RelativeOrAbsolute);
                            h.RequestNavigate += (sender, e) =>
                            {
                                // Only http, https and ftp links open, with the system's default
                                // handler; a link without a scheme is taken as http.
                                Uri target = e.Uri;
                                if ((target.IsAbsoluteUri || Uri.TryCreate("http://" + target.OriginalString, UriKind.Absolute, out target))
                                    && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps || target.Scheme == Uri.UriSchemeFtp))
                                    System.Diagnostics.Process.Start(target.AbsoluteUri);
                            };
                            p.Inlines.Add(h);
                        }
                        break;
                    case MessageParserType.AMark:
                        {
                            Run text = new Run();
                            Hyperlink h = new Hyperlink(text);
                            text.Text = item.Text;
                            h.NavigateUri = new Uri(item.Url, UriKind.RelativeOrAbsolute);
                            h.RequestNavigate += (sender, e) =>
                            {
                                // Anchor links are opened through V8Service under the third-party
                                // user number and the caller's terminal type, not by the system
                                // browser.
                                V8Service.Instance.OpenPage(e.Uri.ToString(), UserProxy.Instance.ThirdUserNo, sourceTerminalType);
                            };
                            p.Inlines.Add(h);
                        }
                        break;
                    default:
                        {
                            Run run = new Run();
                            // Unhandled segment types show their Source text, or nothing when
                            // Source is null.
                            run.Text = item.Source ?? string.Empty;
                            p.Inlines.Add(run);
                        }
                        break;
                }
            }
            // The paragraph is appended at the end of the document, after any existing content.
            document.Blocks.Add(p);
        }

        /// <summary>
        /// 解析消息并返回对应的控件组
        /// </summary>
        /// <param name="inputRichtxtbox"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static RichTextboxDecoder DecodeBoradcast(RichTextBox inputRichtxtbox, noticeMessageModel content)
        {
            // Notice rendering reuses the model-based Decode with an empty file receive key.
            return Decode(content, inputRichtxtbox, string.Empty);
        }

        /// <summary>
        /// 获取是否显示视频会议了（通过协议获取）
        /// </summary>
        /// <param name="liveStatusType"></param>
        /// <returns></returns>
        public static bool GetCanOpenLiveWindow(WelriLix.PlainObject.Meeting.MeetingStatus? liveStatusType)
        {
            // No status means the window may open; only FAIL and END block it.
            if (liveStatusType.HasValue)
            {
                switch (liveStatusType.Value)
                {
                    case MeetingStatus.FAIL:
                    case MeetingStatus.END:
                        {
                            return false;
                        }
                }
            }
            return true;
        }

        /// <summary>
        /// 获取是否显示视频会议了（通过协议获取）
        /// </summary>
        /// <param name="liveStatusType"></param>
        /// <returns></returns>
        public static bool GetCanOpenLiveWindow(WelriLix.PlainObject.Meeting.MeetingStatus? liveStatusType, ref string errorStr)
        {
            // errorStr is assigned only when opening is refused; otherwise the caller's value is
            // left as it was.
            bool isOpen = GetCanOpenLiveWindow(liveStatusType);
            if (!isOpen)
            {
                errorStr = GetErrorOpenLiveWindowStr(liveStatusType);
            }
            return isOpen;
        }

        /// <summary>
        /// 获取打开会议窗口的错误提示协议
        /// </summary>
        /// <param name="liveStatusType"></param>
        /// <returns></returns>
        public static string GetErrorOpenLiveWindowStr(WelriLix.PlainObject.Meeting.MeetingStatus? liveStatusType)
        {
            // FAIL maps to the meeting-cancelled text and END to the meeting-ended text; a null or
            // any other status gives an empty string.
            if (liveStatusType.HasValue)
            {
                switch (liveStatusType.Value)
                {

                    case MeetingStatus.FAIL:
                        {
                            return "会议已取消";
                        }
                    case MeetingStatus.END:
                        {
                            return "会议已结束";
                        }
                }
            }
            return string.Empty;
        }
    }
}
