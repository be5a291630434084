/*
 * Reduces an HTML fragment to a single line of plain text.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace ExamQueCollect.Common.Common
{
    public class HtmlHelper
    {
        /// <summary>
        /// 去掉html标签，得到纯文本（脚本和样式的内容一并去掉，实体解码，空白合并）
        /// </summary>
        public static string NoHTML(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            // Script and style blocks are removed first, with their content; the plain tag pass
            // alone would leave that code as text.
            var text = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>", string.Empty,
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            // Decoding happens before collapsing, so "<p>a&amp;b</p>\n<p>c</p>" gives "a&b c".
            text = Regex.Replace(text, @"\s+", " ");
            return text.Trim();
        }
    }
}
