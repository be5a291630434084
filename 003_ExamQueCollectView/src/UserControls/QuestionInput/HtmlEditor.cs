using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms.Integration;
using ExamQueCollect.Common.Log;
using ExamQueCollect.View.UserControls.QuestionInput.Aldedor.COM;
using ExamQueCollect.View.UserControls.QuestionInput.Aldedor.COM.IOleCommandTarget;

namespace ExamQueCollect.View.UserControls.QuestionInput
{
    /// <summary>
    /// HTML编辑器：Windows Forms的WebBrowser（MSHTML）在设计模式下编辑正文
    /// </summary>
    public class HtmlEditor : WindowsFormsHost
    {
        private readonly System.Windows.Forms.WebBrowser browser;
        private bool isReady;
        private string bodyHtml = string.Empty;

        public HtmlEditor()
        {
            browser = new System.Windows.Forms.WebBrowser
            {
                ScriptErrorsSuppressed = true,
                AllowWebBrowserDrop = false,
                WebBrowserShortcutsEnabled = true
            };
            browser.DocumentCompleted += BrowserOnDocumentCompleted;
            Child = browser;
            // The meta tag asks MSHTML for its newest document mode; the page loads later, so
            // nothing can be written to the body here.
            browser.DocumentText = "<html><head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" /></head><body></body></html>";
        }

        /// <summary>
        /// 插入的图片复制到的目录
        /// </summary>
        public string TestFolder { get; set; }

        /// <summary>
        /// 正文的HTML（在其他线程上读取时经编辑器的Dispatcher）
        /// </summary>
        public string BodyHtml
        {
            get
            {
                if (!CheckAccess())
                {
                    // The WinForms control may only be used on its own thread, so calls from other
                    // threads re-enter through a blocking Dispatcher.Invoke.
                    return Dispatcher.Invoke(() => BodyHtml);
                }
                if (!isReady || browser.Document == null || browser.Document.Body == null)
                {
                    return bodyHtml;
                }
                // Once ready, edits live only in the DOM, so the body is read rather than the
                // field.
                return browser.Document.Body.InnerHtml ?? string.Empty;
            }
            set
            {
                // The field is always updated, so a value set before loading survives until the
                // completion handler replays it.
                bodyHtml = value ?? string.Empty;
                if (isReady && browser.Document != null && browser.Document.Body != null)
                {
                    browser.Document.Body.InnerHtml = bodyHtml;
                }
            }
        }

        private void BrowserOnDocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            // Setup runs only on the first completion; later ones are ignored.
            if (isReady)
            {
                return;
            }
            var document = browser.Document.DomDocument;
            document.GetType().InvokeMember("designMode", BindingFlags.SetProperty, null, document, new object[] { "On" });
            ExecCommand(document, CommandId.IDM_NOFIXUPURLSONPASTE);
            ExecCommand(document, CommandId.IDM_NOACTIVATENORMALOLECONTROLS);
            ExecCommand(document, CommandId.IDM_NOACTIVATEJAVAAPPLETS);
            isReady = true;
            // Runs after isReady is set, so the setter writes the cached HTML into the body.
            BodyHtml = bodyHtml;
        }

        private static void ExecCommand(object document, CommandId commandId)
        {
            var target = document as IOleCommandTarget;
            if (target == null)
            {
                return;
            }
            var group = CommandGroup.CGID_MSHTML;
            object input = true;
            object output = null;
            // Each option is sent in the MSHTML command group with input true and without
            // prompting the user; documents that lack IOleCommandTarget are skipped.
            target.Exec(ref group, (uint)commandId, (uint)CommandOption.OLECMDEXECOPT_DONTPROMPTUSER, ref input, ref output);
        }

        /// <summary>
        /// 在光标处插入HTML（替换选中的内容）
        /// </summary>
        public void PasteIntoSelection(string html)
        {
            if (!isReady)
            {
                // Before loading there is no selection, so the HTML goes to the end of the cached
                // body.
                BodyHtml = bodyHtml + html;
                return;
            }
            browser.Document.Focus();
            var document = browser.Document.DomDocument;
            var selection = (IHTMLSelectionObject)document.GetType().InvokeMember("selection", BindingFlags.GetProperty, null, document, null);
            var range = selection.createRange();
            // pasteHTML replaces the selected content, or inserts at the caret when nothing is
            // selected.
            range.GetType().InvokeMember("pasteHTML", BindingFlags.InvokeMethod, null, range, new object[] { html });
        }

        /// <summary>
        /// 把图片复制到TestFolder后插入到光标处
        /// </summary>
        public void InsertImageAndCopy(string filePath)
        {
            try
            {
                // Without a TestFolder, the copy lands beside the source file.
                var dir = string.IsNullOrEmpty(TestFolder) ? Path.GetDirectoryName(filePath) : TestFolder;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // A GUID name keeps the extension, so copies don't clash: a.png becomes
                // <guid>.png.
                var newPath = Path.Combine(dir, Guid.NewGuid().ToString() + Path.GetExtension(filePath));
                File.Copy(filePath, newPath, true);
                PasteIntoSelection(string.Format("<img src=\"file:///{0}\" />", newPath.Replace('\\', '/')));
            }
            catch (Exception ex)
            {
                // Copy or paste errors are logged, not rethrown.
                LogHelper.Error("插入图片失败", ex);
            }
        }

        /// <summary>
        /// 导入Word转换后的HTML：取body中的内容，去掉超链接标记
        /// </summary>
        public void SetWordBodyHtml(string htmlText)
        {
            htmlText = htmlText ?? string.Empty;
            // The match is Singleline and greedy, so it takes everything from the first body tag
            // to the last </body>; without a body tag the whole text is used.
            var match = Regex.Match(htmlText, "<body[^>]*>(?<body>.*)</body>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (match.Success)
            {
                htmlText = match.Groups["body"].Value;
            }
            BodyHtml = HtmlEditorHelper.ReplaceAmark(htmlText);
        }
    }
}
