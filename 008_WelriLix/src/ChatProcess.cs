/*
 * Converts between WPF rich text and the chat protocol string, and builds the visual pieces of the
 * chat view. MessageFormatChange, CheckOut and GetCopyContent all work through the static
 * ProtocolFactory. Each clears it, feeds it runs, images and EnterCode in document order, then
 * reads ContentProtocol back, so calls to them must not overlap. ParseMessage and
 * CheckMessageIsAutoReply read protocol text back, splitting records on '♂' and fields on '|'. The
 * other methods build header rows, system notices and notice text as WPF elements and add them to
 * a Grid, Paragraph, WrapPanel or RichTextBox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelriLix.Common;
using WelriLix.DataAccess.Sqlite;
using WelriLix.PlainObject;

namespace WelriLix
{
    public class ChatProcess
    {
        /// <summary>
        /// Hex colour strings in the form that ColorConverter and BrushConverter accept, which is
        /// the form the header methods take for their colour argument.
        /// </summary>
        public const string ME_MSG_COLOR = "#2d9453";

        public const string CHAT_MSG_COLOR = "#586ee6";

        /// <summary>
        /// 消息格式转换
        /// </summary>
        public static string MessageFormatChange(string message, string foreground, string fontFamily, int fontSize, bool isUnderline, bool isBold, bool isItalic, bool isAutoReply)
        {
            // Wraps the whole message in one styled Run so ProtocolFactory can encode the text and
            // its formatting together. A foreground string that ColorConverter cannot parse makes
            // the conversion throw before any encoding happens.
            Run run = new Run(message);
            run.FontFamily = new FontFamily(fontFamily);
            run.FontSize = fontSize;
            run.FontWeight = (isBold ? FontWeights.Bold : FontWeights.Normal);
            Brush foreground2 = new SolidColorBrush((Color)ColorConverter.ConvertFromString(foreground));
            run.Foreground = foreground2;
            run.TextDecorations = (isUnderline ? TextDecorations.Underline : null);
            run.FontStyle = (isItalic ? FontStyles.Italic : FontStyles.Normal);
            // Clearing before and after keeps this call from picking up or leaving behind text in
            // the shared ProtocolFactory state. No RichTextBox is passed here, only the auto-reply
            // flag.
            ProtocolFactory.Clear();
            ProtocolFactory.GetTextProtocol(run, null, isAutoReply);
            string result = ProtocolFactory.ContentProtocol;
            ProtocolFactory.Clear();
            return result;
        }

        /// <summary>
        /// Encodes the whole input box. Runs become text protocol, ImageExpender or Image children
        /// become picture protocol, and each LineBreak and each paragraph end adds EnterCode.
        /// rawContent is taken from ProtocolFactory.StrContent after the walk, and the factory is
        /// not cleared afterwards.
        /// </summary>
        public static string CheckOut(RichTextBox TalkMessage, out string rawContent)
        {
            ProtocolFactory.Clear();
            IEnumerable children = LogicalTreeHelper.GetChildren(TalkMessage.Document);
            string enterCode = ProtocolFactory.EnterCode;
            // Only paragraphs are read; other block types, such as a BlockUIContainer, are skipped.
            foreach (Paragraph item in children.OfType<Paragraph>())
            {
                IEnumerator enumerator = item.Inlines.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Inline inline = (Inline)enumerator.Current;
                    if (inline is Run)
                    {
                        // The box is passed along with the run. An InlineUIContainer holding any
                        // control other than the two image types adds nothing.
                        ProtocolFactory.GetTextProtocol(inline as Run, TalkMessage);
                    }
                    else if (inline is InlineUIContainer)
                    {
                        InlineUIContainer inlineUIContainer = inline as InlineUIContainer;
                        if (inlineUIContainer.Child is ImageExpender)
                        {
                            ProtocolFactory.GetPictureProtocol(inlineUIContainer.Child as ImageExpender);
                        }
                        else if(inlineUIContainer.Child is Image)
                        {
                            ProtocolFactory.GetPictureProtocol(inlineUIContainer.Child as Image);
                        }
                    }
                    else if (inline is LineBreak)
                    {
                        ProtocolFactory.ContentProtocol += enterCode;
                    }
                }
                ProtocolFactory.ContentProtocol += enterCode;
            }
            int length = enterCode.Length;
            // Every paragraph ends with EnterCode, so the last one is cut off. With code E and
            // paragraphs "a" and "b", "aEbE" has its last E at index 3 and becomes "aEb". An index
            // of 0 is left alone and handled next.
            int num = ProtocolFactory.ContentProtocol.LastIndexOf(enterCode);
            if (num > 0)
            {
                ProtocolFactory.ContentProtocol = ProtocolFactory.ContentProtocol.Substring(0, num);
            }
            // A single empty paragraph leaves exactly one EnterCode, which is turned into an empty
            // message.
            if (string.Compare(ProtocolFactory.ContentProtocol, enterCode) == 0)
            {
                ProtocolFactory.ContentProtocol = "";
            }
            string result = ProtocolFactory.ContentProtocol.Trim();
            rawContent = ProtocolFactory.StrContent.Trim();
            return result;
        }

        /// <summary>
        /// 信息复制
        /// </summary>
        public static string GetCopyContent(RichTextBox rtb, TextRange textRange)
        {
            // Same walk and trimming as CheckOut, but only content inside textRange is encoded.
            // Every paragraph still adds EnterCode, whether or not any of it is selected.
            ProtocolFactory.Clear();
            IEnumerable children = LogicalTreeHelper.GetChildren(rtb.Document);
            string enterCode = ProtocolFactory.EnterCode;
            foreach (Paragraph item in children.OfType<Paragraph>())
            {
                TextPointer textPointer;
                IEnumerator enumerator = item.Inlines.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Inline inline = (Inline)enumerator.Current;

                    if (inline is Run)
                    {
                        textPointer = inline.ContentStart;
                        // Only the part of the run that lies inside the selection is copied; a
                        // partly selected run is copied as a new run with the same formatting.
                        TextPointer selStart = textRange.Start.CompareTo(inline.ContentStart) > 0 ? textRange.Start : inline.ContentStart;
                        // selStart is the later of the two starts and selEnd the earlier of the
                        // two ends, so the pair marks where run and selection overlap. For a run
                        // spanning offsets 10 to 20 and a selection from 15 to 30, the copy covers
                        // 15 to 20; an empty overlap copies nothing.
                        TextPointer selEnd = textRange.End.CompareTo(inline.ContentEnd) < 0 ? textRange.End : inline.ContentEnd;
                        if (selStart.CompareTo(selEnd) < 0)
                        {
                            Console.WriteLine("已经复制了选择的文字");
                            Run run = inline as Run;
                            string selectedText = new TextRange(selStart, selEnd).Text;
                            // Comparing the text decides whether the original run can be encoded
                            // as it is.
                            if (selectedText == run.Text)
                            {
                                ProtocolFactory.GetTextProtocol(run, rtb);
                            }
                            else
                            {
                                Run part = new Run(selectedText);
                                part.FontFamily = run.FontFamily;
                                part.FontSize = run.FontSize;
                                part.FontWeight = run.FontWeight;
                                part.Foreground = run.Foreground;
                                part.TextDecorations = run.TextDecorations;
                                part.FontStyle = run.FontStyle;
                                ProtocolFactory.GetTextProtocol(part, rtb);
                            }
                        }
                    }
                    else if (inline is InlineUIContainer)
                    {

                        InlineUIContainer inlineUIContainer = inline as InlineUIContainer;
                        if (inlineUIContainer.Child is ImageExpender)
                        {
                            textPointer = inline.ContentStart;
                            // An image counts as selected when its start position lies inside the
                            // range. The same test applies to line breaks below.
                            if (textRange.Contains(textPointer))
                            {
                                Console.WriteLine("已经复制了选择的ImageExpender图片");
                                ProtocolFactory.GetPictureProtocol(inlineUIContainer.Child as ImageExpender);
                            }
                        }
                        else if (inlineUIContainer.Child is Image)
                        {
                            textPointer = inline.ContentStart;
                            if (textRange.Contains(textPointer))
                            {
                                Console.WriteLine("已经复制了选择的Image图片");

                                ProtocolFactory.GetPictureProtocol(inlineUIContainer.Child as Image);
                            }
                        }

                    }
                    else if (inline is LineBreak)
                    {
                        textPointer = inline.ContentStart;
                        if (textRange.Contains(textPointer))
                        {
                            Console.WriteLine("已经复制了选择的回车.....");
                            ProtocolFactory.ContentProtocol += enterCode;
                        }
                    }
                }
                ProtocolFactory.ContentProtocol += enterCode;
            }
            int length = enterCode.Length;
            int index = ProtocolFactory.ContentProtocol.LastIndexOf(enterCode);
            if (index > 0)
            {
                ProtocolFactory.ContentProtocol = ProtocolFactory.ContentProtocol.Substring(0, index);
            }
            if (string.Compare(ProtocolFactory.ContentProtocol, enterCode) == 0)
            {
                ProtocolFactory.ContentProtocol = "";
            }
            string result = ProtocolFactory.ContentProtocol.Trim();
            return result;
        }

        /// <summary>
        /// 验证消息是否是自动回复的消息
        /// </summary>
        public static bool CheckMessageIsAutoReply(string message)
        {
            bool result = false;
            try
            {
                // Only the first '♂' record is checked. Field 0 gives the kind, and for a Msg
                // record a field 8 equal to "1" marks an auto-reply. A null message, a record with
                // fewer than nine fields, or any throw from the conversion ends in the catch and
                // gives false.
                string[] array = message.Split(new char[] { '♂' })[0].Split(new char[] { '|' });
                if(MesKindConvert.ToEnum(array[0])==MesKind.Msg)
                result = array[8] == "1";
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Adds a horizontal row with "name(number)" and the send time, both in HeaderColor, to row
        /// 0 of the grid. A null sendtime is replaced by the current local time, formatted with the
        /// current culture.
        /// </summary>
        public static Grid AppendMyHeader(Grid Total_Grid, string HeaderColor, string currentUserNo, string currentUserName, string sendtime)
        {
            BrushConverter brushConverter = new BrushConverter();
            Brush foreground = (Brush)brushConverter.ConvertFromString(HeaderColor);
            TextBlock textBlock = new TextBlock();
            string text = currentUserName + "(" + currentUserNo + ")  ";
            textBlock.Text = text;
            textBlock.Margin = new Thickness(3.0, 5.0, 0.0, 5.0);
            textBlock.Foreground = foreground;
            TextBlock textBlock2 = new TextBlock();
            if (sendtime == null)
            {
                sendtime = DateTime.Now.ToString();
            }
            textBlock2.Text = sendtime;
            textBlock2.Foreground = foreground;
            textBlock2.Margin = new Thickness(3.0, 5.0, 0.0, 5.0);
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;
            stackPanel.Children.Add(textBlock);
            stackPanel.Children.Add(textBlock2);
            Total_Grid.Children.Add(stackPanel);
            Grid.SetRow(stackPanel, 0);
            return Total_Grid;
        }

        /// <summary>
        /// Paragraph version of the header. The label reads "number(name)", the panel is added as
        /// an inline element, and a LineBreak follows so the message text starts on a new line.
        /// </summary>
        public static Paragraph AppendMyHeader(Paragraph p, string HeaderColor, string currentUserNo, string currentUserName, string sendtime)
        {
            BrushConverter brushConverter = new BrushConverter();
            Brush foreground = (Brush)brushConverter.ConvertFromString(HeaderColor);
            TextBlock textBlock = new TextBlock();
            string text = currentUserNo + "(" + currentUserName + ")  ";
            textBlock.Text = text;
            textBlock.Margin = new Thickness(3.0, 5.0, 0.0, 5.0);
            textBlock.Foreground = foreground;
            TextBlock textBlock2 = new TextBlock();
            if (sendtime == null)
            {
                sendtime = DateTime.Now.ToString();
            }
            textBlock2.Text = sendtime;
            textBlock2.Foreground = foreground;
            textBlock2.Margin = new Thickness(3.0, 5.0, 0.0, 5.0);
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;
            stackPanel.Children.Add(textBlock);
            stackPanel.Children.Add(textBlock2);
            p.Inlines.Add(stackPanel);
            p.Inlines.Add(new LineBreak());
            return p;
        }

        /// <summary>
        /// 加入系统元素
        /// </summary>
        public static void AppendSystemMessage(string msg, string time, ResponseStatus status, RichTextBox ViewMessageBox)
        {
            //构建消息区,添加警告图和text
            Grid grid = new Grid();
            // Row 0 holds the status icon with the time, and row 1 holds the message text indented
            // 20 units.
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.Margin = new Thickness(3.0, 3.0, 3.0, 3.0);

            TextBlock textBlock = new TextBlock();
            textBlock.Foreground = Brushes.Gray;
            textBlock.Text = msg;
            textBlock.Margin = new Thickness(20.0, 0.0, 0.0, 0.0);
            grid.Children.Add(textBlock);
            Grid.SetRow(textBlock, 1);
            BitmapImage bitmapImage = null;
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory.Trim();
            string uriString = null;
            // Icon files are looked up under Images\SysImage in the application base directory. A
            // status outside these four cases leaves uriString null, so the URI is the base
            // directory alone.
            switch (status)
            {
                case ResponseStatus.正常:
                    uriString = "Images\\SysImage\\nt.png";
                    break;
                case ResponseStatus.失败:
                    uriString = "Images\\SysImage\\Right.png";
                    break;
                case ResponseStatus.警告:
                    uriString = "Images\\SysImage\\jingao.png";
                    break;
                case ResponseStatus.错误:
                    uriString = "Images\\SysImage\\error.png";
                    break;
            }
            bitmapImage = new BitmapImage(new Uri(baseDirectory + uriString));
            Image image = new Image();
            image.Height = 16.0;
            image.Stretch = Stretch.Fill;
            image.Source = bitmapImage;
            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = time;
            textBlock2.Foreground = Brushes.Gray;
            textBlock2.Margin = new Thickness(3.0, 5.0, 0.0, 5.0);
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;
            stackPanel.Children.Add(image);
            stackPanel.Children.Add(textBlock2);
            grid.Children.Add(stackPanel);
            Grid.SetRow(stackPanel, 0);

            // Added as a BlockUIContainer rather than a Paragraph, then scrolled to the end so the
            // newest entry is visible.
            BlockUIContainer blockUIContainer2 = new BlockUIContainer(grid);
            ViewMessageBox.Document.Blocks.Add(blockUIContainer2);
            ViewMessageBox.ScrollToEnd();
        }

        /// <summary>
        /// 添加公告内容
        /// </summary>
        public static string LoadNoticeMessage(string noticeSubject, string noticeData, RichTextBox viewMessageBox)
        {
            // Replaces the whole document of viewMessageBox with one paragraph holding noticeData
            // as plain text, and returns noticeData unchanged.
            string content = string.Empty;

            //构建RichtextBox元素
            FlowDocument flowDoc = new FlowDocument();

            Paragraph p1 = new Paragraph();
            p1 = new Paragraph();
            p1.Inlines.Add(noticeData);
            flowDoc.Blocks.Add(p1);
            viewMessageBox.Document = flowDoc;
            return noticeData;
        }

        /// <summary>
        /// 增加消息在viewmessageBox
        /// </summary>
        public static string AppendMessage(string TalkMessage, string sendtime, RichTextBox ViewMessageBox, string userno, string userName, ChatMesType action)
        {
            // Defaults to not showing file text and to scrolling to the end.
            return AppendMessage(TalkMessage, sendtime, ViewMessageBox, userno, userName, action, false, true);
        }

        public static string AppendMessage(string TalkMessage, string sendtime, RichTextBox ViewMessageBox, string userno, string userName, ChatMesType action, bool isShowFileText, bool isScrollEnd)
        {
            return null;
        }
        public static void appendNewLine(WrapPanel wp, double height)
        {
            // Adds a 500-wide TextBlock of the given height that holds only a line break, taking
            // up vertical space in the WrapPanel.
            TextBlock textBlock = new TextBlock();
            textBlock.TextWrapping = TextWrapping.WrapWithOverflow;
            textBlock.HorizontalAlignment = HorizontalAlignment.Left;
            textBlock.VerticalAlignment = VerticalAlignment.Top;
            textBlock.Height = height;
            textBlock.Width = 500.0;
            textBlock.Inlines.Add(new LineBreak());
            wp.Children.Add(textBlock);
        }


        public static string ParseMessage(string Talkmesg)
        {
            string text = "";
            // Builds a plain-text preview from a protocol string. Records are split on '♂' and
            // fields on '|', with field 0 giving the kind. Empty records, such as the one after a
            // trailing '♂', are skipped.
            string[] array = Talkmesg.Split(new char[] { '♂' });
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] != "")
                {
                    if (array[i].Contains("\n"))
                    {
                        // A record that contains a newline anywhere has its first character
                        // removed before its fields are split.
                        array[i] = array[i].Substring(1);
                    }
                    string[] array2 = array[i].Split(new char[] { '|' });
                    switch (MesKindConvert.ToEnum(array2[0]))
                    {
                        case MesKind.Msg:
                            // Field 7 holds the text with '|', '/', '\', braces, brackets and '♂'
                            // written as escape tokens, because '|' and '♂' are separators. The
                            // tokens are restored, then HTML entities are decoded. Img records add
                            // [表情] and File records add [图片]; other kinds add nothing.
                            text += HttpUtility.HtmlDecode(array2[7].Replace("(*Split*)", "|").Replace("(*Slash*)", "/").Replace("*(youxiegang)*", "\\").Replace("*(youdakuohao)*", "}").Replace("*(zuodakuohao)*", "{").Replace("*(zuozhongkuohao)*", "[").Replace("*(youzhongkuohao)*", "]").Replace("*(xiangshangyuanjiantou)*", "♂"));
                            break;
                        case MesKind.Img:
                            text += "[表情]";
                            break;
                        case MesKind.File:
                            text += "[图片]";
                            break;
                    }
                }
            }
            return text;
        }

        private static bool isFontUnderline(RichTextBox MyMessageBox)
        {
            // Looks at the first Run of each paragraph. The break leaves only the inner loop, so
            // the flag reflects the last paragraph that has a Run. If the first paragraph starts
            // with an underlined run and the second with a plain one, the result is false.
            bool flag = false;
            foreach (Block item in MyMessageBox.Document.Blocks)
            {
                if (item is Paragraph)
                {
                    foreach (Inline inline in (item as Paragraph).Inlines)
                    {
                        if (inline is Run)
                        {
                            flag = (inline as Run).TextDecorations == TextDecorations.Underline;
                            break;
                        }
                    }
                }
            }
            return flag;
        }
    }
}
