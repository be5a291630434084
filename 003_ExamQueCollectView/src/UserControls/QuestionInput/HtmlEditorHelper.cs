/*
 * Splits editor or Word-converted HTML into separate question items and moves their images into
 * local folders. GetiMulticTitleItems first swaps each outermost table for a GUID placeholder. It
 * then walks the p and h1–h6 blocks and starts a new item at each block whose text opens with a
 * question number, as judged by GetTextIndex and GetIsStartIndex, before putting the tables back.
 * GetItemParam copies each item's local file images into a directory keyed by a fresh question id.
 * GetHtmlImagePath sends an image source to a file copy, a base64 decode or an HTTP download. The
 * remaining helpers strip or rewrite markup, guess a text file's encoding from its bytes, and list
 * font families and sizes.
 */
using Newtonsoft.Json;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Model;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.Extension;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace ExamQueCollect.View.UserControls.QuestionInput
{
    /// <summary>
    /// Static helpers that keep no state between calls; generated file names and table placeholders
    /// are all new GUIDs.
    /// </summary>
    internal class HtmlEditorHelper
    {
        /// <summary>
        /// 获取题目选择数据（不去掉表格）
        /// </summary>
        public static IEnumerable<QuestionCollectParam> GetAllItemsParams(string htmlText)
        {
            GetRemoveTableHtmlText(ref htmlText);
            yield break;
        }

        /// <summary>
        /// 获取选择题选择数据
        /// </summary>
        public static IEnumerable<QuestionCollectItemParam> GetMulticItemsParams(string htmlText)
        {
            // Both steps are lazy, so each enumeration of the result splits the HTML again and
            // copies the images again under new question ids.
            return GetiMulticTitleItems(htmlText).Select(GetItemParam);
        }

        /// <summary>
        /// 获取一个条目是选择
        /// </summary>
        private static QuestionCollectItemParam GetItemParam(string title)
        {
            var newTitle = title;
            // The id is created here so that the image directory and the returned item share it.
            var questionId = Guid.NewGuid().ToString();
            var imgDir = CommonConst.GetImageLocalDir(questionId);
            //处理图片
            var regex = new Regex("<img.+?src=\"file:///(?<filePath>.+?)\".*?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            foreach (Match item in regex.Matches(title))
            {
                var filePath = item.Groups["filePath"].Value;
                // Missing files are skipped, so their src keeps pointing at the old path.
                if (File.Exists(filePath))
                {
                    var extent = Path.GetExtension(filePath);
                    // Each copy gets a fresh GUID name with the source's extension, e.g.
                    // C:/tmp/a.png becomes <imgDir>/<guid>.png, so File.Copy without overwrite
                    // never meets an existing file.
                    var newPath = Path.Combine(imgDir, Guid.NewGuid().ToString());
                    newPath += extent;
                    // The directory is created only when an image actually needs copying, so items
                    // without images leave no empty folder.
                    CreateImageDir(imgDir);
                    File.Copy(filePath, newPath);
                    var key = string.Format("(?<=<img.+?src=\"file:///){0}(?=\".*?>)", Regex.Escape(filePath));
                    newTitle = Regex.Replace(newTitle, key, newPath, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                }
            }
            return new QuestionCollectItemParam
            {
                QuestionId = questionId,
                Title = newTitle
            };
        }

        /// <summary>
        /// 建立文件夹
        /// </summary>
        private static void CreateImageDir(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// 移除标记
        /// </summary>
        private static string RemoveSpanMark(string htmlText)
        {
            // Keeps only the text between each opening span tag and the nearest following </span>.
            var key = "<span.*?>(?<str>.*?)</span>";
            return Regex.Replace(htmlText, key, "${str}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// 获取选择题的文本（不包括图片标记）
        /// </summary>
        public static IEnumerable<string> GetiMulticTitleItems(string htmlText)
        {
            // Works on a copy so the table placeholders never reach the caller's string; the
            // single-block fallback below yields the untouched input.
            string str = htmlText;
            var tableDic = GetRemoveTableHtmlText(ref str);
            //按p标签分割
            var regex = new Regex(@"(<p.*?>(?<str>.*?)</p>)|(<(h[1-6])\s*>(?<str>.*?)</\3\s*>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // With zero or one block there is nothing to split, so the whole input becomes one
            // item.
            if (regex.Matches(str).Count > 1)
            {
                List<string> pList = new List<string>();
                // srcIndex marks the end of the previous block, so text between blocks (line
                // breaks, loose markup, table placeholders) is carried into the current item
                // rather than lost.
                int srcIndex = 0;
                string pStr = string.Empty;
                StringBuilder stb = new StringBuilder();
                foreach (Match match in regex.Matches(str))
                {
                    string pTextContent = match.Groups["str"].Value;
                    int mathhIndex = match.Index;
                    int mathLength = match.Length;
                    var textIndex = GetTextIndex(pTextContent);
                    stb.Append(str.Substring(srcIndex, match.Index - srcIndex));
                    // A numbered block closes the item collected so far and starts a new one.
                    // Example: <p>1. A</p><p>B</p><p>2. C</p> yields <p>A</p><p>B</p> and
                    // <p>C</p>, with the numbers and their separators removed.
                    if (textIndex.IsIndex)
                    {
                        pStr = stb.ToString();
                        // Blank buffers are dropped, which covers the empty buffer at the first
                        // numbered block; any text before the first number becomes an item of its
                        // own.
                        if (IsValidHtmlText(pStr))
                        {
                            pList.Add(pStr);
                        }
                        stb.Clear();
                        // Replacing SrcText, the block's full inner text, with Text drops the
                        // number; a block that holds only a number adds nothing to the new item.
                        if (!string.IsNullOrEmpty(textIndex.Text))
                        {
                            stb.Append(match.Value.Replace(textIndex.SrcText, textIndex.Text));
                        }
                    }
                    else
                    {
                        stb.Append(match.Value);
                    }
                    srcIndex = mathhIndex + mathLength;
                }
                // The tail after the last block belongs to the last item.
                stb.Append(str.Substring(srcIndex));
                pStr = stb.ToString();
                if (IsValidHtmlText(pStr))
                {
                    pList.Add(pStr);
                }
                foreach (var pHtmlText in pList)
                {
                    var itemText = pHtmlText;
                    //还原表格
                    if (tableDic.Any())
                    {
                        foreach (var table in tableDic)
                        {
                            // Each placeholder is unique, so it is found only where its table was
                            // cut out and is restored there.
                            itemText = itemText.Replace(table.Key, table.Value);
                        }
                    }
                    yield return itemText;
                }
            }
            else
            {
                yield return htmlText;
            }
        }

        /// <summary>
        /// 是否有效HTML段落文本
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static bool IsValidHtmlText(string text)
        {
            // Text made only of whitespace or line breaks is not an item; &nbsp; entities and
            // empty tags still count as content.
            return !string.IsNullOrWhiteSpace(text) && !string.IsNullOrWhiteSpace(text.Trim().Replace("\r\n", ""));
        }

        /// <summary>
        /// 移除表格型HTML
        /// </summary>
        /// <param name="htmlText"></param>
        private static Dictionary<string, string> GetRemoveTableHtmlText(ref string htmlText)
        {
            var tableDic = new Dictionary<string, string>();
            // This is a .NET balancing-group pattern. Each inner <table pushes onto open, each
            // </table> pops it, and (?(open)(?!)) fails while any push is left, so a match spans a
            // whole outermost table, nested tables included.
            string pattern = @"<table.*?>((?<open><table.*?>)|(?<-open></table>)|.*?)*?(?(open)(?!))</table>";
            MatchCollection mCollcection = Regex.Matches(htmlText, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (mCollcection.Count > 0)
            {
                StringBuilder stb = new StringBuilder();
                int lastMatchIndex = 0;
                foreach (Match item in mCollcection)
                {
                    var tablehtml = item.Value;
                    var key = "table_" + Guid.NewGuid().ToString();//避免出现拿表格中的序列文本作为个条目的开头
                    tableDic.Add(key, tablehtml);
                    // Copies the text between tables and puts the key in place of the table, e.g.
                    // x<table>…</table>y becomes xtable_<guid>y, with the dictionary mapping the
                    // key back to the table.
                    stb.Append(htmlText.Substring(lastMatchIndex, item.Index - lastMatchIndex));
                    stb.Append(key);
                    lastMatchIndex = item.Index + item.Length;
                }
                stb.Append(htmlText.Substring(lastMatchIndex));
                // The ref parameter is rewritten only when a table was found; otherwise the string
                // is left alone and the dictionary is empty.
                htmlText = stb.ToString();
            }
            return tableDic;
        }

        /// <summary>
        /// 是否文本型题号
        /// </summary>
        private static TextIndexValue IsTextIndex(string text)
        {
            var result = new TextIndexValue();
            result.SrcText = text;
            // Strips leading spaces and &nbsp; entities before looking for the number.
            var newText = Regex.Replace(text, "^(&nbsp;|\\s)+(?<value>.*)", "${value}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            //长度为零不是题号
            if (newText.Length > 0)
            {
                Match match = Regex.Match(newText, @"^(?<index>\d{1,6})(?<value>.*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (match.Success)
                {
                    string indexText = match.Groups["index"].Value;
                    //排除：如科目中的页数、分类号、统一的学位、授课时间2012-2013
                    if (Int32.Parse(indexText) < CommonConst.QuestionIndexMaxValue)
                    {
                        newText = match.Groups["value"].Value;
                        //移除起始  、 . ，,空格
                        newText = Regex.Replace(newText, "^(&nbsp;|\\s|,|、|\\.)*(?<value>.*)", "${value}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        result.IsIndex = true;
                        result.Text = newText;
                        result.IndexType = GetIndexType(indexText);
                        return result;
                    }
                }
            }
            result.IsIndex = false;
            return result;
        }

        /// <summary>
        /// 是否文本型题号
        /// </summary>
        private static TextIndexValue GetTextIndex(string text)
        {
            var result = new TextIndexValue();
            result.SrcText = text;
            result.IsIndex = false;
            if (string.IsNullOrWhiteSpace(text))
            {
                return result;
            }
            // Leading spaces and &nbsp; are removed only for the checks; SrcText keeps the
            // original so the caller can replace the whole inner text.
            var newText = Regex.Replace(text, "^(&nbsp;|\\s)+(?<value>.*)", "${value}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (string.IsNullOrWhiteSpace(newText))
            {
                return result;
            }
            string validStr;
            TextIndexType indexType;
            //移除整个题目开头的span标记
            Match spanMatch = Regex.Match(newText, @"^<span.*?>(?<str>.*?)</span>(?<endStr>.*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (spanMatch.Success)
            {
                string spanStr = spanMatch.Groups["str"].Value;
                // This is the position of the span's content inside newText; the rebuilt text
                // keeps everything before it, including the opening span tag.
                int index = spanMatch.Groups["str"].Index;
                if (!GetIsStartIndex(spanStr.Trim(), out validStr, out indexType))
                {
                    return result;
                }
                string endText = spanMatch.Groups["endStr"].Value;
                //避免157 (选择题) 试题难易度：凡例1 这类文本
                if (string.IsNullOrEmpty(validStr.Trim()))
                {
                    result.Text = endText;
                }
                else
                {
                    // Otherwise the text before the span's content is kept, followed by the span
                    // text minus its number, then the tail.
                    result.Text = newText.Substring(0, index) + validStr + endText;
                }
                result.IsIndex = true;
                result.IndexType = indexType;
                return result;
            }
            //不带span标记的题目
            if (GetIsStartIndex(newText, out validStr, out indexType))
            {
                result.Text = validStr;
                result.IsIndex = true;
                result.IndexType = indexType;
            }
            return result;
        }

        /// <summary>
        /// 是否符合题号形式
        /// </summary>
        private static bool GetIsStartIndex(string str, out string validStr, out TextIndexType indexType)
        {
            validStr = null;
            indexType = TextIndexType.Arabia;
            // In .NET, \d also matches full-width digits, which Convert.ToInt32 rejects, so ToDBC
            // turns them into ASCII first. At most six leading digits are taken, e.g. 1234567
            // gives index 123456 and value 7.
            Match match = Regex.Match(str, @"^(?<index>\d{1,6})(?<value>.*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                return false;
            }
            var indexStr = match.Groups["index"].Value;
            indexStr = ToDBC(indexStr);
            //排除：如科目中的页数、分类号、统一的学位、授课时间2012-2013
            if (Convert.ToInt32(indexStr) >= CommonConst.QuestionIndexMaxValue)
            {
                return false;
            }
            var tempStr = match.Groups["value"].Value;
            //移除起始  、 . ，,空格
            tempStr = Regex.Replace(tempStr, "^(&nbsp;|\\s|,|、|\\.)*(?<value>.*)", "${value}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            validStr = tempStr;
            indexType = GetIndexType(indexStr);
            return true;
        }

        /// <summary>
        /// 是否数字索引
        /// </summary>
        private static TextIndexType GetIndexType(string index)
        {
            // Callers here pass digits already matched by \d{1,6}, so they get Arabia.
            if (Regex.IsMatch(index, "^\\d+$"))
            {
                return TextIndexType.Arabia;
            }
            return TextIndexType.Other;
        }

        /// <summary>
        ///  转换全角的数字为半角 
        /// </summary>
        public static string ToDBC(string inputString)
        {
            // Works on a char array so each position is rewritten in place; the result has the
            // input's length.
            char[] c = inputString.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // 12288 is U+3000, the ideographic space, which becomes an ASCII space.
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                // 65281–65374 is U+FF01–U+FF5E, the full-width forms of ASCII 33–126; subtracting
                // 65248 gives the ASCII code, e.g. full-width 1 (65297) becomes 49, '1'.
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// 获取图片路径（用于识别图片）
        /// </summary>
        public static string GetHtmlImagePath(string filePath, string dirFile, ref bool isTrue)
        {
            isTrue = true;
            if (filePath.StartsWith("file:///"))
            {
                filePath = filePath.Replace("file:///", "");
                //异常情况，用以复制问题
                if (Path.GetDirectoryName(filePath) == dirFile)
                {
                    isTrue = false;
                    return filePath;
                }
                string newFilePath = Path.Combine(dirFile, string.Format("{0}{1}", Guid.NewGuid().ToString(), Path.GetExtension(filePath)));
                CreateImageDir(dirFile);
                // Overwrite is allowed, though the GUID name is new each time; a missing source
                // file makes File.Copy throw to the caller.
                File.Copy(filePath, newFilePath, true);
                return newFilePath;
            }
            else if (filePath.StartsWith("data:image"))
            {
                return ConvertImageDataToFile(filePath, dirFile);
            }
            else if (filePath.StartsWith("http"))
            {
                // Any source beginning with http, https included, is downloaded; a failed download
                // returns an empty string while isTrue stays true.
                return DownloadUrlImage(filePath, dirFile);
            }
            isTrue = false;
            return filePath;
        }

        /// <summary>
        /// 下载网络图片
        /// </summary>
        public static string DownloadUrlImage(string url, string dirFile)
        {
            try
            {
                // This sets the process-wide connection limit per host, which affects every later
                // request, not just this one.
                ServicePointManager.DefaultConnectionLimit = 512;
                HttpWebRequest hr = (HttpWebRequest)WebRequest.Create(url);
                hr.Method = "GET";
                hr.KeepAlive = false;
                hr.Proxy = null;
                // Timeout (120 s) bounds getting the response; ReadWriteTimeout (300 s) bounds
                // each stream read below.
                hr.Timeout = 120000;
                hr.ReadWriteTimeout = 300000;
                HttpWebResponse hs = (HttpWebResponse)hr.GetResponse();
                // The extension comes from the Content-Type header, e.g. image/jpeg becomes jpeg
                // and then jpg.
                string mimeType = hs.ContentType.ToLower();
                mimeType = mimeType.Replace("image/", "");
                string path = string.Format("{0}.{1}", Guid.NewGuid(), GetImageExtent(mimeType));
                CreateImageDir(dirFile);
                path = Path.Combine(dirFile, path);
                FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                Stream stream = hs.GetResponseStream();
                int HaveRead = 0;
                byte[] byteContent = new byte[1024 * 10];
                // Copies the body in 10 KB chunks until Read returns 0 at the end of the stream.
                while (true)
                {
                    HaveRead = stream.Read(byteContent, 0, byteContent.Length);
                    if (HaveRead == 0)//已经读完了，跳出循环
                    {
                        break;
                    }
                    fs.Write(byteContent, 0, HaveRead);
                    fs.Flush();
                    System.Threading.Thread.Sleep(1);
                }
                stream.Close();
                fs.Close();
                hs.Close();
                return path;
            }
            catch(Exception ex)
            {
                // Any failure, from the request to the file write, is logged and reported as an
                // empty string rather than thrown.
                LogHelper.Error("下载网络图片失败", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 将图片数据转换为文件
        /// </summary>  
        public static string ConvertImageDataToFile(string imgData, string dirFile)
        {
            // Expects data:image/<type>;<params>,<payload>, e.g. data:image/png;base64,… gives
            // extent png, and the data is everything after the first comma that follows the
            // semicolon.
            Regex regex = new Regex("data:image/(?<extent>.+?);.+?,(?<data>.+)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Match match = regex.Match(imgData);
            var extent = match.Groups["extent"].Value;
            var data=match.Groups["data"].Value;
            string path = string.Format("{0}.{1}", Guid.NewGuid(), GetImageExtent(extent));
            CreateImageDir(dirFile);
            path = Path.Combine(dirFile, path);
            // The payload must be base64; decode and image-load errors are not caught and reach
            // the caller.
            var base64Data = Convert.FromBase64String(data);
            var img = Image.FromStream(new MemoryStream(base64Data));
            img.Save(path);
            img.Dispose();
            return path;
        }

        /// <summary>
        /// Maps a MIME subtype to a file extension: jpeg to jpg, x-icon to ico, and anything else,
        /// png and gif included, unchanged.
        /// </summary>
        public static string GetImageExtent(string extent)
        {
            switch (extent)
            {
                case "jpeg":
                    return "jpg";
                case "x-icon":
                    return "ico";
                case "png":
                case "gif":
                default:
                    return extent;
            }
        }

        /// <summary>
        /// 替换word转为Html中的a标记，后面的LUnixImg标记
        /// </summary>
        public static string ReplaceAmark(string wordHtmlText)
        {
            // Removes each a tag and keeps its inner content, e.g. <a name=x>Text</a> becomes
            // Text.
            var key = "<a.+?>(?<aContent>.*?)</a>";
            return Regex.Replace(wordHtmlText, key, "${aContent}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// 去掉宽度的空span替换为nbsp
        /// </summary>
        public static string ReplaceEmptySpanToSpace(string htmlText)
        {
            // Only this exact style string is matched; the width may have up to three integer
            // digits and an optional two-digit fraction.
            var regex = new Regex("<span style=\"width:(?<width>([0-9]{1,3}(.[0-9]{1,2})?)?)pt; text-indent:0pt; display:inline-block\"></span>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            StringBuilder stb = new StringBuilder();
            int preIndex = 0;
            foreach (Match item in regex.Matches(htmlText))
            {
                var width = item.Groups["width"].Value;
                var index = item.Index;
                var length = item.Length;
                // Copies the text since the previous match and then the replacement, so unmatched
                // HTML passes through unchanged.
                stb.Append(htmlText.Substring(preIndex, index - preIndex));
                // Converts the width in points to one &nbsp; per 8pt, roughly rounded up. For
                // example, 20pt gives 27.99 / 8 = 3.49, which becomes 3 spaces, and 17pt gives 3.
                double num = (double.Parse(width) + 7.99) / 8;
                if (num > 0)
                {
                    var spaceValue = string.Empty;
                    for (int i = 0; i < (int)num; i++)
                    {
                        spaceValue += "&nbsp;";
                    }
                    // The fixed-width span becomes a plain span of &nbsp; entities that keeps the
                    // zero indent.
                    stb.AppendFormat("<span style=\"text-indent:0pt;\">{0}</span>", spaceValue);
                    preIndex = index + length;
                } 
            }
            stb.Append(htmlText.Substring(preIndex));
            return stb.ToString();
        }

        /// <summary>
        /// 获取文件编码
        /// </summary>
        public static Encoding GetFileEncoding(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    // Any error while sniffing, such as the exception IsUTF8Bytes throws on a
                    // truncated multi-byte sequence, falls back to Encoding.Default.
                    return GetType(fs);
                }
                catch (Exception ex)
                {
                    ExamQueCollect.Common.Log.LogHelper.Error(ex);
                    return Encoding.Default;
                }
            }
        }

        /// <summary>
        /// 获取文件编码
        /// </summary>
        private static System.Text.Encoding GetType(FileStream fs)
        {
            System.Text.Encoding reVal = Encoding.Default;
            using (BinaryReader r = new BinaryReader(fs, Encoding.Default))
            {
                int i;
                // Reads the whole file; a length beyond int range leaves i at 0, so nothing is
                // read and, as with an empty file, IsUTF8Bytes passes and the result is UTF-8.
                int.TryParse(fs.Length.ToString(), out i);
                byte[] ss = r.ReadBytes(i);
                // UTF-8 validity is tested before any BOM, so pure ASCII text also reports UTF-8,
                // while UTF-16 BOM bytes fail that test and fall through. A one-byte non-UTF-8
                // file can index past its end, and GetFileEncoding turns that exception into
                // Encoding.Default.
                if (IsUTF8Bytes(ss) || (ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF))
                {
                    reVal = Encoding.UTF8;
                }
                else if (ss[0] == 0xFE && ss[1] == 0xFF)
                {
                    reVal = Encoding.BigEndianUnicode;
                }
                else if (ss[0] == 0xFF && ss[1] == 0xFE)
                {
                    reVal = Encoding.Unicode;
                }
            }
            return reVal;
        }

        /// <summary>
        /// 是否utf8字节
        /// </summary>
        private static bool IsUTF8Bytes(byte[] data)
        {
            // Tracks how many bytes the current character still expects, counting the lead byte; 1
            // means the next byte must start a new character.
            int charByteCounter = 1;  //计算当前正分析的字符应还有的字节数
            byte curByte; //当前分析的字节.
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        //判断当前
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X　
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此时第一位必须为1
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            // Data that ends inside a multi-byte character throws instead of returning false.
            if (charByteCounter > 1)
            {
                throw new Exception("非预期的byte格式");
            }
            return true;
        }

        /// <summary>
        /// Result of the number checks: SrcText is the block's original inner text and serves as
        /// the replace target; Text (what remains after the number) and IndexType are filled only
        /// when IsIndex is true.
        /// </summary>
        private class TextIndexValue
        {
            public string SrcText { get; set; }
            public string Text { get; set; }
            public bool IsIndex { get; set; }
            public TextIndexType IndexType { get; set; }
        }
    }

    /// <summary>
    /// 字体Model
    /// </summary>
    public class FontFamilyModel
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public System.Drawing.FontFamily Family { get; set; }

        /// <summary>
        /// Yields one model per installed font family, using the family name as both Id and Name.
        /// </summary>
        public static IEnumerable<FontFamilyModel> GetModels()
        {
            foreach (var item in System.Drawing.FontFamily.Families)
            {
                yield return new FontFamilyModel { Id = item.Name, Name = item.Name, Family = item }; ;
            }
        }
    }


    /// <summary>
    /// 字体大小
    /// </summary>
    public class FontSizeModel
    {
        /// <summary>
        /// 获取或设置字号代码
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// 获取或设置包含字号描述的文本
        /// </summary>
        public string Name { get; set; }

        public FontSizeModel(int size, string name)
        {
            Size = size;
            Name = name;
        }

        /// <summary>
        /// Pairs the size codes 1 to 7 with point labels from 8 pt up to 36 pt, in ascending order.
        /// </summary>
        public static IEnumerable<FontSizeModel> GetModels()
        {
            yield return new FontSizeModel(1, "8 pt");
            yield return new FontSizeModel(2, "10 pt");
            yield return new FontSizeModel(3, "12 pt");
            yield return new FontSizeModel(4, "14 pt");
            yield return new FontSizeModel(5, "18 pt");
            yield return new FontSizeModel(6, "24 pt");
            yield return new FontSizeModel(7, "36 pt");
        }
    }
}
