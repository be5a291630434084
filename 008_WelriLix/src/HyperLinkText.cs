/*
 * Finds web, FTP and UNC share addresses inside a message and adds the message to a paragraph as
 * styled runs. SetHyperText cuts the text into alternating plain and link pieces, and each link
 * run stores its own text in Tag. ToLink reads that Tag when the run is clicked and opens it, but
 * only when it is a recognised web or FTP address or an existing shared folder.
 */
using System.Windows.Documents;
using WelriLix.Common;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System;
using System.Collections.Generic;
namespace WelriLix
{
    /// <summary>
    /// 将消息中出现的格式为 http|https|ftp|ftps
    /// </summary>
    class HyperLinkText
    {
        #region 将消息中出现的格式为 http|https|ftp|ftps
        public static void SetHyperText(string text, Paragraph tb, FontClass fontclass)
        {
            string regex = @"(((ftps?|https?|)://|www\.|\\\\)[0-9a-zA-Z_\-\.&\?/=%]+)";
            Regex reg = new Regex(regex, RegexOptions.IgnoreCase);
            MatchCollection matches = reg.Matches(text);
            if (matches.Count > 0)
            {
                List<string> splitStr = new List<string>();
                List<bool> hyperTexts = new List<bool>();
                splitStr.Add(text.Substring(0, matches[0].Index));
                hyperTexts.Add(false);
                splitStr.Add(text.Substring(matches[0].Index, matches[0].Length));
                hyperTexts.Add(true);
                for (int i = 1; i < matches.Count; i++)
                {
                    // The gap between the end of the previous match and the start of this one is
                    // the plain text between two links.
                    int prevEnd = matches[i - 1].Index + matches[i - 1].Length;
                    int nextStart = matches[i].Index;
                    splitStr.Add(text.Substring(prevEnd, nextStart - prevEnd));
                    hyperTexts.Add(false);
                    splitStr.Add(text.Substring(matches[i].Index, matches[i].Length));
                    hyperTexts.Add(true);
                }
                splitStr.Add(text.Substring(matches[matches.Count - 1].Index + matches[matches.Count - 1].Length));
                hyperTexts.Add(false);
                for (int i = 0; i < splitStr.Count; i++)
                {
                    Run r = new Run();
                    // Tag keeps the raw link text so that ToLink can rebuild the address from the
                    // clicked run.
                    r.Tag = splitStr[i];
                    r.Text = splitStr[i];
                    if (hyperTexts[i])
                    {
                        r.Foreground = Brushes.Blue;
                        r.Cursor = Cursors.Hand;
                        r.TextDecorations = TextDecorations.Underline;
                        r.MouseLeftButtonDown += new MouseButtonEventHandler(ToLink);
                        // The font helper runs after the link styling and its result replaces r,
                        // so the run it returns is the one added.
                        r = SetFont.SetRunFont(r, fontclass);
                    }
                    else
                    {
                        r = SetFont.SetRunFontEx(r, fontclass);
                    }
                    tb.Inlines.Add(r);
                }
            }
            else
            {
                // Text with no link becomes one Run, and it gets no Tag.
                Run r = new Run();
                r.Text = text;
                r = SetFont.SetRunFontEx(r, fontclass);
                tb.Inlines.Add(r);
            }
        }
        #endregion

        #region 转向链接值
        /// <summary>
        /// Click handler for link runs. The Tag text is made absolute, checked against the allowed
        /// kinds and passed to the shell. It does nothing when the text does not parse as an
        /// absolute URI.
        /// </summary>
        public static void ToLink(Object sender, MouseButtonEventArgs e)
        {
            string str = (sender as Run).Tag as string;
            if (str == null)
                return;
            if (str.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
                str = "http://" + str;
            Uri uri;
            if (!Uri.TryCreate(str, UriKind.Absolute, out uri))
                return;
            // A shared folder opens in Explorer; a file on a share is not started.
            bool isShareFolder = uri.IsUnc && System.IO.Directory.Exists(uri.LocalPath);
            if (!isShareFolder && uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps
                    && uri.Scheme != Uri.UriSchemeFtp && uri.Scheme != "ftps")
                return;
            try
            {
                // Any exception from starting the target is swallowed, so a failed open does
                // nothing visible.
                Process.Start(isShareFolder ? uri.LocalPath : uri.AbsoluteUri);
            }
            catch
            {

            }
        }
        #endregion

    }


}
