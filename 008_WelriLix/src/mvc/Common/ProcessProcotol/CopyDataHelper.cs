/*
 * Moves rich content between a WPF RichTextBox, the clipboard and lists of MessageParserData
 * items. Copying walks the document's blocks to the paragraphs that hold the selection and
 * flattens their inlines. It turns each inline into a Text, NewLine, Face, Image or None item. It
 * puts the items on the clipboard as JSON under a private format, together with plain text, XAML
 * and RTF, or together with the picture when the selection is one image or face. Pasting checks
 * the clipboard formats in a fixed order, rebuilds items and inserts them at the caret after
 * clearing the selection. The static factories build the items for sent and received messages, and
 * the send path copies pasted images into the chat image folder and shrinks large ones. The two
 * selection flags are instance state that every level of the recursive block walk reads and sets,
 * and they are reset at the start of each walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Drawing;
using System.IO;
using WelriLix.PlainObject.Enum;
using Newtonsoft.Json;
using System.Windows.Media;
using AgsXmpp;
using WelriLix.PlainObject.MvcModel.Message;
using System.Collections;
using WelriLix.Common.Common;
using WelriLix.Common;
using DCSoft.RTF;
using WelriLix.Ui.Controls.WPF.Controls;
using System.Drawing.Imaging;
using WelriLix.Services;
using Image = System.Drawing.Image;

namespace WelriLix.mvc.Common.ProcessProcotol
{
    /// <summary>
    /// 拷贝和粘贴富文本框数据
    /// </summary>
    public class CopyDataHelper
    {
        /// <summary>
        /// 复制粘贴时，识别数据类型
        /// </summary>
        public const string CopyFormat = "MessengerCopy";

        /// <summary>
        /// 富文本从中选出数据时，开始检索
        /// </summary>
        bool isStart = false;

        /// <summary>
        /// 富文本从中选出数据时，结束检索
        /// </summary>
        bool isEnd = false;

        /// <summary>
        /// 剪切选中的富文本框数据
        /// </summary>
        /// <param name="rtb"></param>
        /// <returns></returns>
        public bool CutSelectData(RichTextBox rtb)
        {
            // A null box counts as success and nothing is copied or removed.
            if (rtb == null)
            {
                return true;
            }
            // The copy runs first so the selection is still whole when it is read. ClearSection
            // then deletes the same range and leaves the caret where the selection was. The
            // returned flag reflects only the copy, so the text is removed even when the copy
            // reported false.
            bool isSuccess = CopySelectData(rtb);
            //数据复制后，删除对应选中部分的富文本框
            ClearSection(rtb);
            return isSuccess;
        }

        /// <summary>
        /// 复制选中的富文本框数据
        /// </summary>
        /// <param name="rtb"></param>
        /// <returns></returns>
        public bool CopySelectData(RichTextBox rtb)
        {
            // A null box counts as success, with the clipboard left as it was.
            if (rtb == null)
            {
                return true;
            }
            try
            {


                //获取此时富文本框选中的数据
                List<MessageParserData> parserDatas = GetSelectionData(rtb.Document, rtb.Selection);
                // An empty list (no paragraph matched the selection bounds, or no inline fell
                // inside them) leaves the clipboard unchanged and still reports success.
                if (!parserDatas.Any())
                {
                    return true;
                }

                string copyData = string.Empty;
                // IsImageOnly sets copyData to a file path only when the selection is exactly one
                // Face or Image item. That path then becomes the clipboard picture.
                bool isImage = IsImageOnly(parserDatas, ref copyData);

                //使用JSON将数据保存起来
                string strCopyData = JsonConvert.SerializeObject(parserDatas);

                //将只有图片的表情单独复制
                if (isImage)
                {
                    //只有图片的
                    SetImageCopyData(copyData, strCopyData);
                }
                else
                {
                    // The private format carries the JSON of the items, so a paste into this
                    // application can rebuild faces and images exactly. The Text, XAML and RTF
                    // formats let other programs take the same selection.
                    DataObject data = new DataObject();
                    data.SetData(CopyFormat, strCopyData);

                    //复制文字为文本
                    MemoryStream stream = new MemoryStream();
                    // The selection is saved as plain text into memory, and the bytes are then
                    // read back as UTF-8 text for the Text format.
                    rtb.Selection.Save(stream, DataFormats.Text);
                    byte[] bytes = stream.ToArray();
                    string strText = Encoding.UTF8.GetString(bytes);
                    data.SetData(DataFormats.Text, strText);


                    //复制文本与样式
                    System.IO.Stream stream2 = new MemoryStream();
                    // The XAML form keeps the text together with its formatting. The stream
                    // itself, not a string, is put on the data object.
                    rtb.Selection.Save(stream2, DataFormats.Xaml);
                    data.SetData(DataFormats.Xaml, stream2);

                    //复制rtf
                    string copyRtf = GetCopyRtf(parserDatas);
                    // GetCopyRtf returns an empty string only for an empty list, which is already
                    // excluded above. Any non-empty RTF is offered alongside the other formats.
                    if (!string.IsNullOrEmpty(copyRtf))
                    {
                        data.SetData(DataFormats.Rtf, copyRtf);
                    }

                    //复制文字带表情
                    System.Windows.Forms.Clipboard.SetDataObject(data, true);
                }
                // Success is reported on the image-only path too, even when SetImageCopyData
                // returned early because the file was missing and nothing reached the clipboard.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception while reading the selection, serializing or calling the clipboard
                // is logged, and the copy reports false.
                LogHelper.WriteLog(this.GetType(), "RichtextBox复制出错：" + ex);
                return false;
            }
        }

        /// <summary>
        /// 是否只有图片类型
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        bool IsImageOnly(IEnumerable<MessageParserData> datas,ref string filePath)
        {
            // Count() enumerates the whole sequence, and any list with more than one item is not
            // image-only. The caller checks that the list is not empty, because First() below
            // needs at least one item.
            if (datas.Count() > 1)
            {
                return false;
            }
            MessageParserData firstData = datas.First();

            bool isImage = false;
            switch (firstData.MessageParserType)
            {
                // A face gets its file path from the face table. When the code is unknown the path
                // is empty but isImage is still true, so SetImageCopyData then returns without
                // touching the clipboard.
                case MessageParserType.Face:
                    //获取大表情的全路径
                    filePath = GetFaceFileName(firstData.FaceCode);
                    isImage = true;
                    break;
                // An image uses the file it was loaded from. Any other single item, such as one
                // Text run, goes through the multi-format branch instead.
                case MessageParserType.Image:
                    filePath = firstData.Imagevo.ImageLocation;
                    isImage = true;
                    break;
                default:
                    isImage = false;
                    break;
            }

            // Example: one Text item gives false, and copyData stays empty.
            return isImage;
        }

        /// <summary>
        /// 生成复制时剪切板的rtf
        /// </summary>
        /// <returns></returns>
        string GetCopyRtf(IEnumerable<MessageParserData> datas)
        {
            // With no items, an empty string is returned and no RTF writer is created.
            string rtfText = string.Empty;
            if (!datas.Any())
            {
                return rtfText;
            }

            // The RTF is written into a StringWriter, and its text is taken only after the
            // document has been closed below.
            StringWriter sw = new StringWriter();
            RTFDocumentWriter writer = new RTFDocumentWriter(sw);
            //复制字体
            Font font = System.Drawing.SystemFonts.DefaultFont;
            // The default system font is written first and reused for every text run. Pasted text
            // in other programs therefore takes this font rather than the box's own styling.
            writer.WriteFont(font);

            DocumentFormatInfo textInfo = new DocumentFormatInfo();
            textInfo.Font = font;
            textInfo.Align = DCSoft.RTF.RTFAlignment.Left;//左对齐

            writer.CollectionInfo = false;
            // The document, group and paragraph are opened in this order here and closed in
            // reverse order after the loop. The whole copy is one RTF paragraph.
            writer.WriteStartDocument();
            writer.WriteStartGroup();
            writer.WriteStartParagraph();

            // Each item is written inside its own try. An item that throws is logged and skipped,
            // and the remaining items are still written.
            foreach (MessageParserData parserData in datas)
            {
                try
                {
                    switch (parserData.MessageParserType)
                    {
                        case MessageParserType.Text:
                            //必须使用\r，否则会连续换行
                            string textValues = parserData.Text.Replace("\r\n", "\r");
                            // Example: the text "a\r\nb" is written as "a\rb".
                            writer.WriteString(textValues, textInfo);
                            break;
                        // A NewLine item, whether from a paragraph boundary or a LineBreak,
                        // becomes a line break inside the single paragraph.
                        case MessageParserType.NewLine:
                            writer.WriteLineBreak();
                            break;
                        // Images and faces are embedded from their files. A null, empty or missing
                        // path adds nothing for that item.
                        case MessageParserType.Image:
                            SetImageCopyData(parserData.Imagevo.ImageLocation,writer);
                            break;
                        case MessageParserType.Face:
                            //获取大表情的全路径
                            string faceFileName = GetFaceFileName(parserData.FaceCode);
                            SetImageCopyData(faceFileName, writer);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(this.GetType(), "复制时转换rtf出错：" + ex);
                }
            }
            writer.WriteEndParagraph();
            writer.WriteEndGroup();
            writer.WriteEndDocument();
            // The RTF text is read before the writer is closed.
            rtfText = sw.ToString();
            writer.Close();
            return rtfText;
        }

        /// <summary>
        /// 只复制图片
        /// </summary>
        /// <param name="imagePath"></param>
        void SetImageCopyData(string imagePath, string strCopyData)
        {
            // A null or empty path, or a file that does not exist, returns at once and leaves the
            // clipboard as it was.
            if (string.IsNullOrEmpty(imagePath))
            {
                return;
            }
            if (!File.Exists(imagePath))
            {
                return;
            }
            // The data object is built around the picture, so programs that accept images can
            // paste it, and the JSON is added under the private format. SetDataObject with true
            // keeps the data on the clipboard after the application exits, and the image is
            // disposed only after that call.
            using (Image image = Image.FromFile(imagePath))
            {
                DataObject data = new DataObject(image);
                data.SetData(CopyFormat, strCopyData);
                System.Windows.Forms.Clipboard.SetDataObject(data, true);
            }
        }


        void SetImageCopyData(string imagePath, RTFDocumentWriter writer)
        {
            // The same path checks as the clipboard overload apply, so a missing face or image
            // file is silently left out of the RTF.
            if (string.IsNullOrEmpty(imagePath))
            {
                return;
            }
            if (!File.Exists(imagePath))
            {
                return;
            }
            using (Image image = Image.FromFile(imagePath))
            {
                // The picture goes into the RTF at its own pixel width and height.
                writer.WriteImage(image, image.Width, image.Height, new byte[1]);
            }
        }

        #region 数据转换

        /// <summary>
        /// 获取富文本框中选择区域的富文本数据
        /// </summary>
        List<MessageParserData> GetSelectionData(FlowDocument docu,TextSelection selection)
        {
            // Paragraph is null when a selection end is not inside a paragraph. No block then
            // equals it, so the walk finds nothing and the copy yields an empty list.
            Paragraph startPara = selection.Start.Paragraph;
            Paragraph endPara = selection.End.Paragraph;
            IEnumerable<Paragraph> selectedInlines = GetInlinesFromDocument(docu, startPara, endPara);
            // The paragraphs are put into a list because GetSelectionInline works by index, first
            // and last position. The lazy walk reads the shared flags, and this forces it to
            // finish at this point.
            List<Paragraph> lstPara = selectedInlines.ToList();

            IEnumerable<MessageParserData> datas = GetSelectionInline(lstPara, selection);
            // ToList runs the whole lazy chain now, while the selection is still the one being
            // copied.
            return datas.ToList();
        }

        /// <summary>
        /// 获取富文本框中选择区域的段落
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="startPara"></param>
        /// <param name="endPara"></param>
        /// <returns></returns>
        IEnumerable<Paragraph> GetInlinesFromDocument(FlowDocument doc,
            Paragraph startPara,
            Paragraph endPara)
        {
            // The flags live on the instance and keep their values between copies. A stale isStart
            // would make the walk yield from the document's first paragraph, and a stale isEnd
            // would stop a Section early.
            this.isStart = false;
            this.isEnd = false;
            return GetInlinesFromBlock(doc.Blocks, startPara, endPara);
        }

        /// <summary>
        /// 从段落block中获取选择的段落
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="startPara"></param>
        /// <param name="endPara"></param>
        /// <returns></returns>
        IEnumerable<Paragraph> GetInlinesFromBlock(BlockCollection collection,
            Paragraph startPara,
            Paragraph endPara)
        {
            // A null or empty collection yields nothing. Otherwise the walk is depth-first.
            // Paragraphs before startPara are skipped, every paragraph from startPara through
            // endPara is yielded, and Sections are searched recursively. Other block types are
            // neither yielded nor searched, so a selection bound inside a List or Table never
            // matches.
            if(collection==null||!collection.Any())
            {
                yield break;
            }
            foreach (Block block in collection)
            {
                //段落
                if (block is Paragraph)
                {
                    Paragraph para = block as Paragraph;
                    if (!this.isStart)
                    {
                        // Paragraph equality here is object identity, so only the very paragraph
                        // holding the selection start begins the run.
                        if (!para.Equals(startPara))
                        {
                            continue;
                        }
                        else
                        {
                            this.isStart = true;
                        }
                    }

                    // End is tested after start. When start and end are the same paragraph, that
                    // paragraph alone is yielded. Example: blocks P1, P2, P3 with both bounds in
                    // P2 yield only P2. If endPara is never found, every paragraph after the start
                    // is yielded up to the end of the document.
                    if (para.Equals(endPara))
                    {
                        this.isEnd = true;
                        yield return para;
                        // The break only ends this level's loop. Enclosing levels learn of the end
                        // through the shared isEnd flag.
                        break;
                    }
                    else
                    {
                        yield return para;
                    }
                }

                //节点
                else if (block is Section)
                {
                    // The Section's paragraphs are walked with the same flags, so a start found
                    // inside one Section carries over into the blocks that follow it.
                    Section sect = block as Section;
                    IEnumerable<Paragraph> paras = GetInlinesFromBlock(sect.Blocks, 
                        startPara, endPara);
                    foreach (Paragraph para in paras)
                    {
                        yield return para;
                    }
                    // Because isEnd is shared across recursion levels, an end found inside a
                    // nested Section also stops the parent loop.
                    if (this.isEnd)
                    {
                        break;
                    }
                }
            }

        }


        /// <summary>
        /// 获取选择部分的内容
        /// </summary>
        /// <param name="lstPara"></param>
        /// <param name="selection"></param>
        /// <returns></returns>
        IEnumerable<MessageParserData> GetSelectionInline(List<Paragraph> lstPara,
            TextSelection selection)
        {
            // No paragraphs means no items.
            if (!lstPara.Any())
            {
                yield break;
            }
            // startPos is always 0, so the branches below split into four cases. Paragraphs
            // strictly between the first and last are taken whole. A single paragraph is cut at
            // both ends. The first of several is cut at the start, and the last of several is cut
            // at the end.
            int startPos = 0;
            int endPos = lstPara.Count - 1;
            for (int i = 0; i <= endPos; i++)
            {
                Paragraph paragraph = lstPara[i];
                IEnumerable<Inline> inlines = GetInlinesFromInline(paragraph);

                //计算出开始与结尾
                if (i > startPos && i < endPos)
                {
                    // Middle paragraphs lie wholly inside the selection, so every flattened inline
                    // is converted in full.
                    foreach (Inline inline in inlines)
                    {
                        yield return ProcessSelectedInline(inline);
                    }
                }
                else if (startPos == endPos)
                {
                    // With a single paragraph, hasStart records whether the selection start has
                    // been passed. It picks whether an inline is cut at the start, at the end, at
                    // both, or not at all.
                    bool hasStart = false;
                    foreach (Inline inline in inlines)
                    {
                        if (!hasStart)
                        {
                            //此句要放在前面，如果放在if的后面，则下一行一开始就为true
                            if (inline.ContentEnd.CompareTo(selection.Start) <= 0)
                            {
                                // An inline that ends at or before the selection start lies wholly
                                // before it and is skipped.
                                continue;
                            }
                            // This is the first inline that reaches past the selection start.
                            hasStart = true;
                            // When the selection carries on past this inline, a Run keeps only the
                            // text from the selection start to the Run's end. Example: in a Run
                            // "hello" with the start after "he", the item text is "llo". A non-Run
                            // inline such as a picture is taken whole.
                            if (inline.ContentEnd.CompareTo(selection.End) < 0)
                            {
                                if (inline is Run)
                                {
                                    TextRange partial = new TextRange(selection.Start, inline.ContentEnd);
                                    yield return ProcessSelectedInline(inline, partial.Text);
                                }
                                else
                                {
                                    yield return ProcessSelectedInline(inline);
                                }
                            }
                            else
                            {
                                if (inline is Run)
                                {
                                    // This inline holds both bounds, so the whole selection text
                                    // is the item. Example: selecting "ell" inside the Run "hello"
                                    // gives "ell".
                                    string partial = selection.Text;
                                    yield return ProcessSelectedInline(inline, partial);
                                }
                                else
                                {
                                    yield return ProcessSelectedInline(inline);
                                }
                                // Nothing after the inline that holds the selection end can be
                                // selected.
                                break;
                            }
                        }
                        else
                        {
                            // After the start, inlines that end before the selection end are taken
                            // whole. The one that reaches the end is cut from its own start to the
                            // selection end.
                            if (inline.ContentEnd.CompareTo(selection.End) >= 0)
                            {
                                // An inline that begins after the selection end lies outside it,
                                // so it ends the loop without an item.
                                if (inline.ContentStart.CompareTo(selection.End) > 0)
                                {
                                    break;
                                }
                                if (inline is Run)
                                {
                                    TextRange partial = new TextRange(inline.ContentStart, selection.End);
                                    yield return ProcessSelectedInline(inline, partial.Text);
                                }
                                else
                                {
                                    yield return ProcessSelectedInline(inline);
                                }
                                break;
                            }
                            else
                            {
                                yield return ProcessSelectedInline(inline);
                            }
                        }


                    }
                }
                else if (i == startPos)
                {
                    // For the first of several paragraphs, inlines are skipped until one passes
                    // the selection start. That one is cut from the selection start to its end,
                    // and every later inline in the paragraph is taken whole.
                    bool hasStart = false;
                    foreach (Inline inline in inlines)
                    {
                        if (hasStart)
                        {
                            yield return ProcessSelectedInline(inline);
                        }
                        else
                        {
                            //此句要放在前面，如果放在if的后面，则下一行一开始就为true
                            if (inline.ContentEnd.CompareTo(selection.Start) <= 0)
                            {
                                continue;
                            }
                            // Example: Runs "ab" and "cd" with the start after "a" give "b" and
                            // then "cd".
                            hasStart = true;
                            if (inline is Run)
                            {
                                TextRange partial = new TextRange(selection.Start, inline.ContentEnd);
                                yield return ProcessSelectedInline(inline, partial.Text);
                            }
                            else
                            {
                                yield return ProcessSelectedInline(inline);
                            }
                        }
                    }
                }
                else if (i == endPos)
                {
                    // For the last of several paragraphs, inlines are taken whole until the one
                    // that reaches the selection end. That one is cut from its start to the
                    // selection end.
                    foreach (Inline inline in inlines)
                    {

                        if (inline.ContentEnd.CompareTo(selection.End) >= 0)
                        {
                            if (inline.ContentStart.CompareTo(selection.End) > 0)
                            {
                                // An inline that starts after the selection end is outside it, and
                                // nothing from it is emitted.
                                break;
                            }
                            if (inline is Run)
                            {
                                TextRange partial = new TextRange(inline.ContentStart, selection.End);
                                yield return ProcessSelectedInline(inline, partial.Text);
                            }
                            else
                            {
                                yield return ProcessSelectedInline(inline);
                            }
                            break;
                        }
                        else
                        {
                            yield return ProcessSelectedInline(inline);
                        }
                    }
                }

                //换行符
                if (i != endPos)
                {
                    // A NewLine item goes between consecutive paragraphs but not after the last
                    // one. Example: three paragraphs give P1 items, NewLine, P2 items, NewLine, P3
                    // items.
                    yield return GetNewLineDecode();
                }
            }
        }


        /// <summary>
        /// 从一行中，获取所有需要的inline
        /// </summary>
        /// <param name="para"></param>
        static IEnumerable<Inline> GetInlinesFromInline(Paragraph para)
        {
            // Each top-level inline of the paragraph goes through the Inline overload, which opens
            // a Span into its direct children. The result is the paragraph's inlines, one Span
            // level deep, in document order.
            foreach (Inline inline in para.Inlines)
            {
                IEnumerable<Inline> inlines = GetInlinesFromInline(inline);
                foreach (Inline childInline in inlines)
                {
                    yield return childInline;
                }
            }
        }

        /// <summary>
        /// 从一inline中，获取所有需要的inline
        /// </summary>
        /// <param name="inline"></param>
        static IEnumerable<Inline> GetInlinesFromInline(Inline inline)
        {
            // Only one level of Span is flattened. A Span's direct children are yielded as they
            // are, so a Span nested inside another Span reaches ProcessSelectedInline as a Span
            // and becomes None.
            if (inline is Span)
            {
                Span span = (Span)inline;
                foreach (Inline childInline in span.Inlines)
                {
                    yield return childInline;
                }
            }
            else
            {
                // Any non-Span inline is returned as it is.
                yield return inline;
            }
        }

        static MessageParserData ProcessSelectedInline(Inline inline, string partial = null)
        {
            //文字
            if (inline is Run)
            {
                // Only Runs use partial. Every other inline type ignores it and is always
                // converted whole.
                Run run = (Run)inline;

                string text = string.Empty;
                // A Run that is empty or a single space gives an empty Text item, even when a
                // partial text was passed in.
                if (string.IsNullOrEmpty(run.Text) || run.Text == " ")
                {
                    text = string.Empty;
                }
                else if (partial != null)
                {
                    // The partial text comes from the selection bounds and replaces the Run's full
                    // text.
                    text = partial;
                }
                else
                {
                    // With no partial, the whole Run text is used. Example: a Run "hi" in a middle
                    // paragraph gives Text "hi".
                    text = run.Text;
                }
                return GetTextDecode(text);
            }
            //换行符
            else if (inline is LineBreak)
            {
                // A LineBreak becomes the same NewLine item as a paragraph boundary, so the two
                // look the same once copied.
                return GetNewLineDecode();
            }
            //容器
            else if (inline is InlineUIContainer)
            {
                // Three container layouts are recognised: an ImageExtendControl wrapped in a
                // Border, a bare ImageExtendControl, and a SymbolFace. An ImageExtendControl whose
                // type is neither Face nor Image falls through to the None item below.
                InlineUIContainer container = inline as InlineUIContainer;

                //图片表情
                if (container.Child is Border)
                {
                    Border border = container.Child as Border;
                    if (border.Child is ImageExtendControl)
                    {
                        ImageExtendControl img = border.Child as ImageExtendControl;

                        //得到表情
                        switch (img.ImageExtendType)
                        {
                            case ImageExtendType.Face:
                                // A face is carried only by its code, and the file is looked up
                                // again from the face table when pasted or written to RTF.
                                return GetFaceDecode(img.FaceCode);
                            case ImageExtendType.Image:
                                // An image item is rebuilt from the file at the control's
                                // Location, with its ImageId kept as the small image id.
                                return GetImageDecode(img);
                        }
                    }
                }
                else if (container.Child is ImageExtendControl)
                {
                    ImageExtendControl img = container.Child as ImageExtendControl;

                    //得到表情
                    switch (img.ImageExtendType)
                    {
                        case ImageExtendType.Face:
                            return GetFaceDecode(img.FaceCode);
                        case ImageExtendType.Image:
                            return GetImageDecode(img);
                    }
                }
                else if (container.Child is SymbolFace)
                {
                    // A SymbolFace is carried as a Face item holding its code.
                    return GetFaceDecode((container.Child as SymbolFace).Code);
                }
            }
            // Anything that is not recognised still produces an item, typed None. The copy and
            // insert switches ignore it, so it never breaks the sequence.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.None,
            };
        }
        #endregion

        #region 选择的富文本框数据转换富文本Json
        /// <summary>
        /// 将富文本转换为强化text内容
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="collection"></param>
        /// <returns></returns>
        public static IEnumerable<MessageParserData> ParserRichtextData(string targetId,BlockCollection collection)
        {
            // The result is lazy, so nothing runs, file copies included, until it is enumerated,
            // and each enumeration repeats those copies. Paragraph items come from
            // ParserFirstRichtextData. Each Text item is handed to ChatProcess2.RegexTextValue,
            // and the items it returns are yielded in its place.
            IEnumerable<MessageParserData> parserDatas = ParserFirstRichtextData(collection);
            foreach (MessageParserData parserData in parserDatas)
            {
                switch (parserData.MessageParserType)
                {
                    case MessageParserType.Text:
                        //将某一行的文本拆分
                        IEnumerable<MessageParserData> datas = ChatProcess2.RegexTextValue(parserData.Text);
                        foreach (MessageParserData data in datas)
                        {
                            yield return data;
                        }
                        break;
                    case MessageParserType.Image:
                        // The picture file is copied into the chat image folder and the Imagevo is
                        // updated before the item is yielded. Consumers therefore see the send
                        // path and new file id, not the local path.
                        SetSendImagePara(targetId, parserData.Imagevo);
                        yield return parserData;
                        break;
                    default:
                        // NewLine, Face, None and any other item pass through unchanged.
                        yield return parserData;
                        break;
                }
            }
        }

        /// <summary>
        /// 修正发送数据，压缩过大的图片
        /// </summary>
        /// <param name="parserDatas"></param>
        /// <returns></returns>
        public static IEnumerable<MessageParserData> CorrectSendData(IEnumerable<MessageParserData> parserDatas)
        {
            // The result is lazy, like ParserRichtextData. Image items are compressed in place,
            // through their Imagevo, as they are enumerated, and every other item passes through
            // unchanged.
            foreach (MessageParserData data in parserDatas)
            {
                if (data.MessageParserType == MessageParserType.Image)
                {
                    CorrectImageData(data.Imagevo);
                    yield return data;
                }
                else
                {
                    yield return data;
                }
            }
        }
        #endregion

        /// <summary>
        /// 如果图片大小大于1024K，则将其压缩
        /// </summary>
        /// <param name="imagevo"></param>
        static void CorrectImageData(Imagevo imagevo)
        {
            try
            {
                // Size is read as a decimal byte count. Example: "2097152" with extension ".jpg"
                // exceeds 1048576 (1024 × 1024), so the file is compressed. "500000" is left
                // alone, and a ".gif" is never compressed whatever its size.
                string sourcePath = imagevo.SendImageLocation;

                string extName = Path.GetExtension(sourcePath);

                //在用户发送大表情时，SendImageLocation的扩展名会为gif
                if (long.Parse(imagevo.Size) <= 1048576L || extName == ".gif")
                {
                    return;
                }

                // The new name is TempSaveDir, a fresh GUID and the original extension, joined by
                // plain concatenation. This relies on TempSaveDir ending in a directory separator.
                string targetPath = string.Format("{0}{1}{2}", ChatProcess2.TempSaveDir,
                    Guid.NewGuid().ToString(), extName);
                ImageConvert.CompressionImage(sourcePath, targetPath, ChatProcess2.TempSaveDir);
                // The Imagevo now points to the compressed copy, and Size is refreshed from that
                // file's real length so the size sent matches the file.
                imagevo.SendImageLocation = targetPath;
                imagevo.Size = new FileInfo(targetPath).Length.ToString();
            }
            catch (Exception ex)
            {
                // If Size cannot be parsed or compression throws, the error is logged and the
                // image goes with its original path and size.
                LogHelper.WriteLog("压缩图片失败，将以原图发送文件", ex);
            }
        }

        static void SetSendImagePara(string targetId, Imagevo imagevo)
        {
            //新建图片
            string imageId = Guid.NewGuid().ToString("N");
            // The file id is a new GUID in its 32-digit "N" form. Example: with targetId "abc" and
            // ".png", the copy is ImageSaveDir\abc_<id>.png.
            string imagePath = imagevo.ImageLocation;
            string extension = Path.GetExtension(imagePath);
            string newImagePath = GetOriginalImageFileName(targetId, imageId, extension);

            // An existing file of that name is overwritten. A missing source throws here, and the
            // exception is not caught, so it surfaces in whoever enumerates ParserRichtextData.
            File.Copy(imagePath, newImagePath, true);

            imagevo.FileId = imageId;
            // After the copy the item no longer points to the local file. SendImageLocation holds
            // the copy, and the small image id is cleared.
            imagevo.ImageLocation = string.Empty;
            imagevo.SendImageLocation = newImagePath;
            imagevo.SamllImageId = string.Empty;//发送给对方的图片，无缩略图
        }

        /// <summary>
        /// 获取当前聊天图片保存路径
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public static string GetOriginalImageFileName(string targetId, string imageId,string extension)
        {
            // The name is target id, underscore, image id and extension, inside the chat image
            // folder. Example: "abc", "f00d", ".jpg" give ImageSaveDir\abc_f00d.jpg.
            return System.IO.Path.Combine(ChatProcess2.ImageSaveDir,
                            string.Format("{0}_{1}{2}", targetId, imageId, extension));
        }

        /// <summary>
        /// 获取当前聊天图片保存路径
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public static string GetOriginalImageFileName(string targetId, string imageId, string extension,
            string sendTime)
        {
            // This form puts the send time between the target id and the image id. Example: "abc",
            // "f00d", ".jpg", "1200" give abc_1200_f00d.jpg.
            return System.IO.Path.Combine(ChatProcess2.ImageSaveDir,
                            string.Format("{0}_{1}_{2}{3}", targetId,sendTime,imageId, extension));
        }

        /// <summary>
        /// 将富文本框的段落转换为解析数据
        /// </summary>
        /// <param name="collection"></param>
        /// <returns></returns>
        static IEnumerable<MessageParserData> ParserFirstRichtextData(BlockCollection collection)
        {
            if (collection != null && collection.Any())
            {
                // A NewLine goes before every paragraph but the first, so the parts never start or
                // end with a line break from paragraph boundaries. Blocks other than Paragraph,
                // Sections included, are skipped here.
                bool hasProcess = false;
                foreach (Block block in collection)
                {
                    if (block is Paragraph)
                    {
                        if (hasProcess)
                        {
                            yield return GetNewLineDecode();
                        }
                        // Every flattened inline gives exactly one item, None items included, in
                        // document order.
                        IEnumerable<Inline> lstInline = GetInlinesFromInline(block as Paragraph);
                        foreach (Inline inline in lstInline)
                        {
                            yield return ProcessSelectedInline(inline);
                        }
                        hasProcess = true;
                    }
                }
            }
        }

        #region 解析数据
        /// <summary>
        /// 发给服务器图片、表情等数据
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        public static MessageParserData GetImageDecode(ImageExtendControl img)
        {
            // The item is built from the file at the control's Location. The ImageId is added as
            // the small image id only when one is set.
            MessageParserData data = GetImageDecode(img.Location);
            if (!string.IsNullOrEmpty(img.ImageId))
            {
                data.Imagevo.SamllImageId = img.ImageId;
            }
            return data;
        }

        /// <summary>
        /// 发给服务器图片、表情等数据
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public static MessageParserData GetImageDecode(string imagePath)
        {
            // Name is the file name with extension, and Size is the file length in bytes as a
            // decimal string, the form CorrectImageData parses back. FileInfo.Length throws when
            // the file does not exist, so this needs an existing file.
            FileInfo fi = new FileInfo(imagePath);
            return GetImageDecode(
                new Imagevo()
            {
                Name=fi.Name,
                Size= fi.Length.ToString(),
                FileType="1",
                ImageLocation= imagePath
            });
        }

        /// <summary>
        /// 发给服务器图片、表情等数据
        /// </summary>
        /// <param name="imagevo"></param>
        /// <returns></returns>
        public static MessageParserData GetImageDecode(Imagevo imagevo,string content="")
        {
            // content is stored as Source, and the Imagevo instance is kept as given rather than
            // copied.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.Image,
                Imagevo = imagevo,
                Source=content
            };
        }

        /// <summary>
        /// 发给服务器大表情
        /// </summary>
        /// <param name="faceCode"></param>
        /// <returns></returns>
        public static MessageParserData GetFaceDecode(string faceCode, string content="")
        {
            // Only the face code is stored. The picture file is found later through the face
            // table.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.Face,
                FaceCode = faceCode,
                Source=content
            };
        }


        /// <summary>
        /// 发给服务器换行符
        /// </summary>
        /// <returns></returns>
        public static MessageParserData GetNewLineDecode(string content="")
        {
            // A NewLine item carries no text, and callers turn it into a line break or paragraph
            // break.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.NewLine,
                Source=content
            };
        }

        /// <summary>
        /// 发给服务器超级链接
        /// </summary>
        /// <param name="text"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static MessageParserData GetAmarkDecode(string text, string url,string content)
        {
            // An Amark item is a Url item with its type changed, so it carries the same text, url
            // and source.
            MessageParserData data = GetUrlDecode(text, url, content);
            data.MessageParserType = MessageParserType.Amark;
            return data;
        }

        /// <summary>
        /// 发给服务器网址
        /// </summary>
        /// <param name="text"></param>
        /// <param name="url"></param>
        public static MessageParserData GetUrlDecode(string text, string url,string content)
        {
            // Text is the shown text and Url is the link target, so the two can differ.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.Url,
                Text = text,
                Url = url,
                Source=content
            };
        }

        /// <summary>
        /// 发给服务器的文本
        /// </summary>
        /// <param name="text"></param>
        public static MessageParserData GetTextDecode(string text,string content="")
        {
            // content goes into Source and text into Text.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.Text,
                Text = text,
                Source=content
            };
        }

        /// <summary>
        /// 发给服务器的抖动
        /// </summary>
        /// <param name="content"></param>
        public static MessageParserData GetShakeDecode(string content="")
        {
            // A Shake item holds nothing but its type and source.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.Shake,
                Source=content
            };
        }

        /// <summary>
        /// 发给服务器的文件
        /// </summary>
        /// <param name="filevo"></param>
        public static MessageParserData GetFileDecode(Filevo filevo,string content="")
        {
            // The item carries the Filevo as its payload.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.File,
                FileVo = filevo
            };
        }


        /// <summary>
        /// 发给服务器的文件回执
        /// </summary>
        /// <param name="filevo"></param>
        public static MessageParserData GetFileReceiptDecode(Filevo filevo)
        {
            // The receipt text is built from the file's name and then stored as an ordinary
            // FileReceipt text item.
            return GetFileReceiptDecode(string.Format("对方已在电脑上成功接收文件：“{0}”", filevo.Name));
        }

        /// <summary>
        /// 发给服务器的文件回执
        /// </summary>
        /// <param name="text"></param>
        public static MessageParserData GetFileReceiptDecode(string text)
        {
            // The given text becomes the receipt item's Text.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.FileReceipt,
                Text = text
            };
        }
        #endregion

        #region 解析服务器数据

        /// <summary>
        /// 解析在线文件请求
        /// </summary>
        /// <param name="fileVo"></param>
        /// <returns></returns>
        public static MessageParserData GetOnLineFileHandShakeDecode(OnLineFileVo fileVo)
        {
            // The online file request is carried as the item's OnLineFile payload.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.OnLineFile,
                OnLineFile = fileVo
            };
        }

        /// <summary>
        /// 解析视频消息
        /// </summary>
        /// <param name="video"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static MessageParserData GetVideoDecode(VideoVo video,string content)
        {
            // Unlike the send factories, content goes into Text here, not Source.
            return new MessageParserData()
            {
                MessageParserType=MessageParserType.Video,
                Video=video,
                Text=content
            };
        }

        /// <summary>
        /// 解析语音消息
        /// </summary>
        /// <param name="voice"></param>
        /// <returns></returns>
        public static MessageParserData GetVoiceDecode(VoiceVo voice)
        {
            // The voice payload is stored as is.
            return new MessageParserData()
            {
                MessageParserType = MessageParserType.Voice,
                Voice=voice
            };
        }

        #endregion

        /// <summary>
        /// 获取剪切板中复制的文本信息
        /// </summary>
        /// <returns></returns>
        public static string GetCopyText()
        {
            // This reads through the WPF clipboard. With no data object, no Text format or any
            // error, the result is an empty string, so callers never get null from here.
            string copyText = string.Empty;
            try
            {
                IDataObject tmp_iDataObj = System.Windows.Clipboard.GetDataObject();
                if (tmp_iDataObj == null)
                {
                    return copyText;
                }

                // Only the Text format is read. Other formats such as pictures or the private JSON
                // give an empty string.
                if (tmp_iDataObj.GetFormats().Contains(DataFormats.Text))
                {
                    copyText = tmp_iDataObj.GetData(DataFormats.Text).ToString();
                }
            }
            catch(Exception ex)
            {
                // Clipboard errors are logged and turned into an empty result.
                LogHelper.WriteLog(typeof(CopyDataHelper), "获取复制的文本错误：" + ex);
                copyText = string.Empty;
            }
            return copyText;
        }

        /// <summary>
        /// 粘贴文本
        /// </summary>
        public static bool PastRichtextBoxTextOnly(System.Windows.Controls.RichTextBox rtb)
        {
            // A null box returns false here, while the other paste and insert entry points return
            // true for it.
            if (rtb == null)
            {
                return false;
            }
            try
            {
                //删除选中文本
                ClearSection(rtb);

                string copyText = string.Empty;

                //以系统剪贴板的数据为准
                IDataObject tmp_iDataObj = System.Windows.Clipboard.GetDataObject();
                if (tmp_iDataObj == null)
                {
                    return true;
                }

                // Only plain text is pasted. Faces, pictures and the private JSON are ignored.
                if (tmp_iDataObj.GetFormats().Contains(DataFormats.Text))
                {
                    copyText = tmp_iDataObj.GetData(DataFormats.Text).ToString();

                    // 插入文字
                    InsertText(rtb, copyText);
                }
                // Success is reported whether or not text was inserted.
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(CopyDataHelper), "粘贴文本错误：" + ex);
                return false;
            }
        }

        /// <summary>
        /// 粘贴富文本框
        /// </summary>
        /// <param name="rtb"></param>
        public static bool PasteRichtextBox(System.Windows.Controls.RichTextBox rtb)
        {
            // A null box counts as success with nothing pasted.
            if (rtb == null)
            {
                return true;
            }
            try
            {


                //以系统剪贴板的数据为准
                System.Windows.Forms.IDataObject tmp_iDataObj = System.Windows.Forms.Clipboard.GetDataObject();
                if (tmp_iDataObj == null)
                {
                    return true;
                }

                // The formats are tried in this order, and the first that applies wins: the
                // private JSON, RTF that holds a picture, non-empty plain text, a DIB, then a
                // bitmap or metafile. True is also returned when none of them applies.
                string[] formats = tmp_iDataObj.GetFormats();
                if (formats.Contains(CopyFormat))
                {
                    // JSON written by CopySelectData is rebuilt into the same items, so faces and
                    // images from this application paste back as faces and images, not as flat
                    // text.
                    List<MessageParserData> parserDatas =
                          JsonConvert.DeserializeObject<List<MessageParserData>>(
                              tmp_iDataObj.GetData(CopyFormat).ToString());
                    // 插入解析出来的富文本数据
                    InsertRichtextBox(rtb, parserDatas.ToArray());
                    return true;
                }
                else if (formats.Contains(DataFormats.Rtf))
                {
                    // Parsing the RTF writes each embedded picture to a temporary file. The parsed
                    // items are used only when at least one is an image, and otherwise the paste
                    // falls through to plain text. Example: RTF holding only text is pasted
                    // through the Text branch.
                    List<MessageParserData> parserDatas = ParagerRtf(tmp_iDataObj.GetData(DataFormats.Rtf).ToString());
                    //只有粘贴图片时，才单独解析
                    if (IsContailImage(parserDatas))
                    {
                        // 插入解析出来的富文本数据
                        InsertRichtextBox(rtb, parserDatas.ToArray());
                        return true;
                    }
                }


                string copyText = string.Empty;
                if (formats.Contains(DataFormats.Text))
                {
                    //字符串
                    copyText = System.Windows.Forms.Clipboard.GetText();
                    if (!string.IsNullOrEmpty(copyText))
                    {
                        // 插入文字
                        InsertRichtextBox(rtb, GetTextDecode(copyText));
                        return true;
                    }
                }

                //粘贴截图（基于位图）
                if (formats.Contains(DataFormats.Dib))
                {
                    // A DIB, such as a screenshot, is saved as a PNG under a fresh GUID name in
                    // the temporary folder. It is then inserted from that file like any other
                    // image.
                    using (Image image = System.Windows.Forms.Clipboard.GetImage())
                    {
                        string imagePath = Guid.NewGuid().ToString("N") + ".png";
                        imagePath = Path.Combine(ChatProcess2.TempSaveDir, imagePath);
                        image.Save(imagePath, ImageFormat.Png);
                        InsertRichtextBox(rtb, GetImageDecode(imagePath));
                    }
                    return true;
                }
                else if (formats.Contains(DataFormats.Bitmap)
                    || formats.Contains(System.Windows.Forms.DataFormats.MetafilePict))
                {
                    //粘贴图片表情
                    Bitmap originalImage = tmp_iDataObj.GetData(DataFormats.Bitmap) as Bitmap;
                    // When the data under the Bitmap format is not a Bitmap, as with a metafile
                    // only, nothing is inserted but the paste still reports success.
                    if (originalImage != null)
                    {
                        string imgName = Guid.NewGuid().ToString("N") + ".png";
                        imgName = Path.Combine(ChatProcess2.TempSaveDir, imgName);
                        originalImage.Save(imgName, ImageFormat.Png);
                        // The bitmap is disposed once saved, and the inserted image reads the PNG
                        // file instead.
                        originalImage.Dispose();

                        InsertRichtextBox(rtb, GetImageDecode(imgName));
                    }

                    return true;
                }

                // No usable format was found. Nothing changes and success is still reported.
                return true;
            }
            catch(Exception ex)
            {
                // Any failure while reading, parsing or inserting is logged and reported as false.
                // Items inserted before the failure stay in the box.
                LogHelper.WriteLog(typeof(CopyDataHelper), "粘贴数据出错：" + ex);
                return false;
            }
        }

        /// <summary>
        /// 粘贴时判断该数据中是否含有图片
        /// </summary>
        /// <param name="parserDatas"></param>
        /// <returns></returns>
        static bool IsContailImage(IEnumerable<MessageParserData> parserDatas)
        {
            // A null list has no image. Otherwise the result is true as soon as one item is an
            // Image.
            if (parserDatas==null)
            {
                return false;
            }
            MessageParserData image = parserDatas.FirstOrDefault(m => m.MessageParserType == MessageParserType.Image);
            return image != null;
        }

        /// <summary>
        /// 粘贴富文本框数据时，解析剪切板的RTF
        /// </summary>
        static List<MessageParserData> ParagerRtf(string rtf)
        {
            // The RTF is loaded into a DOM and flattened by the recursive overload.
            RTFDomDocument dom = new RTFDomDocument();
            dom.LoadRTFText(rtf);

            List<MessageParserData> parserDatas = ParagerRtf(dom.Elements).ToList();
            //去除最后一个换行符
            if (parserDatas.Count > 0)
            {
                // Every RTF paragraph ends with a NewLine item, so only the final one is dropped.
                // Example: one paragraph "hi" gives Text "hi" then NewLine, and becomes Text "hi"
                // alone.
                MessageParserData lastData = parserDatas.Last();
                if (lastData.MessageParserType == MessageParserType.NewLine)
                {
                    parserDatas.Remove(lastData);
                }
            }
            return parserDatas;
        }

        /// <summary>
        /// 获取剪贴板图片后缀
        /// </summary>
        static string GetImageExtent(RTFPicType picType)
        {
            // Windows metafile and enhanced metafile pictures keep those extensions. Any other
            // picture type gets ".png", and the bytes are written unchanged whatever their real
            // format.
            switch (picType)
            {
                case RTFPicType.Wmetafile:
                    return ".wmf";
                case RTFPicType.Emfblip:
                    return ".emf";
                default:
                    return ".png";
            }
        }

        /// <summary>
        /// 粘贴富文本框数据时，解析剪切板的RTF
        /// </summary>
        static IEnumerable<MessageParserData> ParagerRtf(RTFDomElementList elementList)
        {
            foreach (RTFDomElement element in elementList)
            {
                // Children are emitted before the element itself, so a paragraph's NewLine comes
                // after its text and images.
                IEnumerable<MessageParserData> lstParserData = ParagerRtf(element.Elements);
                foreach (MessageParserData data in lstParserData)
                {
                    yield return data;
                }

                // A paragraph adds its NewLine after its children, which marks where the paragraph
                // ends.
                if (element is RTFDomParagraph)
                {
                    yield return GetNewLineDecode();
                }
                else if (element is RTFDomImage)
                {
                    RTFDomImage img = element as RTFDomImage;
                    //图片
                    byte[] bytes = img.Data;
                    // Each picture is written to its own GUID-named file in the temporary folder,
                    // and the image item points at that file.
                    string imgPath = Guid.NewGuid().ToString("N") +  GetImageExtent(img.PicType);
                    imgPath = Path.Combine(ChatProcess2.TempSaveDir, imgPath);
                    using (FileStream fs = new FileStream(imgPath, FileMode.Create))
                    {
                        fs.Write(bytes, 0, bytes.Length);
                    }
                    yield return GetImageDecode(imgPath);
                }
                else if (element is RTFDomText)
                {
                    // A text element gives one Text item with its inner text.
                    yield return GetTextDecode(element.InnerText);
                }
                else if (element is RTFDomLineBreak)
                {
                    // A line break inside a paragraph also becomes a NewLine item, the same as a
                    // paragraph end.
                    yield return GetNewLineDecode();
                }
            }
        }

        /// <summary>
        /// 将粘贴的信息写入富文本框中
        /// </summary>
        /// <param name="rtb"></param>
        static void InsertRichtextBox(System.Windows.Controls.RichTextBox rtb,
            params MessageParserData[] datas)
        {
            // With no items the selection is left untouched.
            if(datas.Length==0)
            {
                return;
            }
            // 清理选中的文本
            ClearSection(rtb);
            // Each insert puts its content at the caret and moves the caret past it, so items
            // appear in list order.
            foreach (MessageParserData data in datas)
            {
                switch (data.MessageParserType)
                {
                    case MessageParserType.Image:
                        // An image is inserted from ImageLocation. A missing file adds nothing for
                        // that item.
                        InsertImage(rtb, data.Imagevo.ImageLocation);
                        break;
                    case MessageParserType.Face:
                        // A face is looked up by code in the face table. An unknown code or
                        // missing file adds nothing.
                        InsertFace(rtb, data.FaceCode);
                        break;
                    case MessageParserType.Text:
                        // Text replaces the current, already cleared, selection at the caret.
                        InsertText(rtb, data.Text);
                        break;
                    case MessageParserType.NewLine:
                        // A NewLine part is inserted as Environment.NewLine text, which the box
                        // turns into a paragraph break.
                        InsertText(rtb, Environment.NewLine);
                        break;
                }
            }
        }

        /// <summary>
        /// 清理富文本框选中的内容
        /// </summary>
        /// <param name="rtb"></param>
        static void ClearSection(System.Windows.Controls.RichTextBox rtb)
        {
            // Setting the range text to empty deletes the selection, and the caret moves to the
            // range end, which is now the point where the selection was. An empty selection
            // removes nothing, and the caret stays where it was.
            TextRange tr = new TextRange(rtb.Selection.Start, rtb.Selection.End);
            tr.Text = "";
            rtb.CaretPosition = tr.End;
        }

        /// <summary>
        /// 将图片插入富文本框
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="fileName"></param>
        public static bool InsertImageEx(System.Windows.Controls.RichTextBox rtb, string fileName)
        {
            // A null box counts as success with nothing inserted.
            if (rtb == null)
            {
                return true;
            }
            try
            {
                // The selection is cleared first, so the picture replaces it.
                ClearSection(rtb);
                //复制到临时文件夹
                string copyTargetFile = string.Format("{0}{1}", Guid.NewGuid().ToString("N"), 
                    System.IO.Path.GetExtension(fileName));
                //图片名称需加上新的guid
                copyTargetFile = Path.Combine(ChatProcess2.TempSaveDir, copyTargetFile);
                // The file is copied into the temporary folder under a new GUID name, overwriting
                // any file of that name. A missing source throws here, which is caught below, and
                // by then the selection has already been cleared.
                File.Copy(fileName, copyTargetFile, true);

                // The picture is inserted from the fileName passed in.
                InsertImage(rtb, fileName);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(CopyDataHelper), "插入图片时异常：" + ex);
                return false;
            }
        }

        /// <summary>
        /// 将图片插入富文本框
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="fileName"></param>
        static void InsertImage(System.Windows.Controls.RichTextBox rtb, string fileName)
        {
            // A missing file inserts nothing and raises nothing.
            if (!File.Exists(fileName))
            {
                return;
            }
            try
            {
                ImageExtendControl image = new ImageExtendControl()
                {
                    Stretch = Stretch.Uniform
                };

                string extension = System.IO.Path.GetExtension(fileName);

                // A fresh GUID names both the control's ImageId and the small copy,
                // "<id>_small<ext>", in the temporary folder.
                string imageId = Guid.NewGuid().ToString();
                image.ImageId = imageId;
                string copyTargetFile = Path.Combine(ChatProcess2.TempSaveDir,
                    string.Format("{0}_small{1}", imageId, extension));
                // The small copy's path is passed by ref, so CreateSmallImage may change it.
                // Whatever path comes back is what the control shows.
                RichTextboxDecoder.CreateSmallImage(fileName, ref copyTargetFile);
                image.GifSource = copyTargetFile;
                // Location keeps the full-size file, and GetImageDecode reads it back when the
                // picture is copied or sent.
                image.Location = fileName;
                
                // Passing the caret position to the InlineUIContainer constructor inserts the
                // container into the document at the caret. The caret is then moved past it so the
                // next item follows it.
                InlineUIContainer container = new InlineUIContainer(
                    image, rtb.CaretPosition);

                rtb.CaretPosition = container.ContentEnd;
            }
            catch(Exception ex)
            {
                // The file name and temporary folder are logged alongside the exception, and the
                // failure is not passed on to the caller.
                LogHelper.WriteLog("fileName:" + fileName);
                LogHelper.WriteLog("TempSaveDir:" + ChatProcess2.TempSaveDir);
                LogHelper.WriteLog(typeof(CopyDataHelper), ex);
            }
        }

        /// <summary>
        /// 将表情插入富文本框
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="faceCode"></param>
        /// <returns></returns>
        public static bool InsertFaceEx(System.Windows.Controls.RichTextBox rtb, string faceCode,string facePath)
        {
            // A null box counts as success with nothing inserted.
            if (rtb == null)
            {
                return true;
            }
            try
            {
                // The selection is cleared first so the face replaces it.
                ClearSection(rtb);
                InsertFace(rtb, faceCode, facePath);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(CopyDataHelper), "插入表情错误：" + ex);
                return false;
            }
        }

        /// <summary>
        /// 将表情插入富文本框
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="faceCode"></param>
        static void InsertFace(System.Windows.Controls.RichTextBox rtb, string faceCode,string facePath=null)
        {
            // A given facePath is used as is. Without one, the path comes from the face table, and
            // an unknown code inserts nothing.
            if (string.IsNullOrEmpty(facePath))
            {
                facePath = GetFaceFileName(faceCode);
                if (string.IsNullOrEmpty(facePath))
                {
                    return;
                }
            }
            // A path that does not exist inserts nothing.
            if (!File.Exists(facePath))
            {
                return;
            }
            // The face is shown at its natural size (Stretch.None). Its FaceCode is kept on the
            // control, so a later copy yields a Face item with that code.
            InlineUIContainer container = new InlineUIContainer(
                new ImageExtendControl()
                {
                    ImageExtendType = ImageExtendType.Face,
                    FaceCode = faceCode,
                    Stretch = System.Windows.Media.Stretch.None,
                    GifSource = facePath
                }, rtb.CaretPosition);
            // The caret moves past the face so the next insert lands after it.
            rtb.CaretPosition = container.ContentEnd;
        }

        /// <summary>
        /// 获取表情存放路径
        /// </summary>
        /// <returns></returns>
        static string GetFaceFileName(string faceCode)
        {
            // The face list comes from the shared LoadFace instance. A null list gives an empty
            // path.
            List<ImageClass> imageNames = LoadFace.GetInstance().LoadFaceImage();
            if (imageNames == null)
            {
                return string.Empty;
            }
            // Faces are matched by Id equal to the code. With duplicate ids the first one wins,
            // and no match gives an empty path.
            ImageClass face = imageNames.FirstOrDefault(m => m.Id == faceCode);
            if (face == null)
            {
                return string.Empty;
            }
            return face.FacePath ;
        }

        /// <summary>
        /// 将文字插入富文本框
        /// </summary>
        /// <param name="rtb"></param>
        /// <param name="text"></param>
        static void InsertText(System.Windows.Controls.RichTextBox rtb, string text)
        {
            // The current selection is replaced by text, and the caret is moved to the end of the
            // inserted text. Example: with an empty selection, inserting "ab" puts it at the caret
            // and leaves the caret after "b".
            TextRange tr = new TextRange(rtb.Selection.Start, rtb.Selection.End);
            tr.Text = text;
            rtb.CaretPosition = tr.End;
        }
    }
}
