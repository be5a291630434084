/*
 * Code-behind for the batch entry view. The user types or imports a block of HTML into an editor.
 * On collect, the HTML is split into items and sent with the chosen question type to the view
 * model over the MvvmLight messenger. The control also answers messenger requests to get or set
 * the editor's title HTML, shows bubble tips meant for the batch view, and collapses or restores
 * the property row. Word and text imports are converted on a worker task into files in the user
 * temp directory and then posted back to the UI thread. The first SetBatchTitle hooks the window's
 * Closed event so the editor HTML is saved on close.
 */
using ExamQueCollect.Extension;
using ExamQueCollect.View.UserControls.QuestionInput;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Linq;
using ExamQueCollect.ViewModel.CommonModels;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// 批量录入
    /// </summary>
    public partial class BatchCollectControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BatchCollectControl()
        {
            InitializeComponent();

            Messenger.Default.Register<bool>(this, MessageTokenEnum.ShowBatchPropertyControl, ShowBatchProperty);
            Messenger.Default.Register<ShowBubbleTipParam>(this, MessageTokenEnum.ShowBubbleTip, ShowErrorMessage);
            Messenger.Default.Register<BatchTitleParam>(this, MessageTokenEnum.SetBatchTitle, SetBatchTitle);
            // GetBatchTitle works as request and reply: the sender passes a BatchTitleParam and
            // reads its Title after Send returns, because the messenger calls registered actions
            // synchronously.
            Messenger.Default.Register<BatchTitleParam>(this, MessageTokenEnum.GetBatchTitle, GetBatchTitle);
            // Opening the control makes its view model load the batch questions and the autosaved text.
            Loaded += (sender, args) => Messenger.Default.Send(true, MessageTokenEnum.批量采集用户控件打开);
        }

        /// <summary>
        /// Forwards the list box's selected item to the view model command; if DataContext is not a
        /// BatchCollectControlModel, the selection is ignored.
        /// </summary>
        private void QuestionList_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var model = DataContext as ExamQueCollect.ViewModel.UserControlsModels.BatchCollectControlModel;
            if (model != null)
            {
                model.QuestionListSelectionChangedCommand.Execute(((System.Windows.Controls.ListBox)sender).SelectedItem);
            }
        }

        /// <summary>
        /// 按题号把录入的内容拆分为试题，交给批量采集视图模型保存
        /// </summary>
        private void CollectButton_OnClick(object sender, RoutedEventArgs e)
        {
            // With no question type selected, the param falls back to QuestionType.Single.
            var typeModel = CollectTypeComboBox.SelectedItem as QuestionTypeModel;
            // HtmlEditorHelper splits the editor HTML into item params, and ToList materializes
            // them before the message is sent.
            var param = new QuestionCollectParam
            {
                Items = HtmlEditorHelper.GetMulticItemsParams(Editor.BodyHtml).ToList(),
                QuestionType = typeModel == null ? QuestionType.Single : typeModel.QuestionType
            };
            Messenger.Default.Send(param, MessageTokenEnum.批量采集题目);
        }

        /// <summary>
        /// 获取批量录入的标题
        /// </summary>
        /// <param name="param"></param>
        private void GetBatchTitle(BatchTitleParam param)
        {
            // Fills the caller's param in place; this is the reply half of the GetBatchTitle
            // message.
            param.Title = Editor.BodyHtml;
        }

        /// <summary>
        /// 设置批量录入的标题
        /// </summary>
        /// <param name="param"></param>
        private void SetBatchTitle(BatchTitleParam param)
        {
            Editor.BodyHtml = param.Title;
            // Every set reaches LoadWindowClosedEvent, but the _isLoad guard lets only the first
            // one do the setup.
            LoadWindowClosedEvent();
        }

        /// <summary>
        /// 订阅窗口关闭事件
        /// </summary>
        private void LoadWindowClosedEvent()
        {
            // The guard makes this run once per control, so repeated title sets do not attach more
            // Closed handlers, which would save several times.
            if (_isLoad)
                return;
            _isLoad = true;

            // Points the editor at the same temp directory that GetFileHtml writes converted files
            // into.
            Editor.TestFolder = CommonConst.UserTempDir;
            // Window.GetWindow needs the control to be inside a window; on close, the editor HTML
            // is published through SaveBatchTitle.
            Window.GetWindow(this).Closed += (sender, args) => SaveBatchTitle();
        }

        /// <summary>
        /// 导入word
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportWord_OnClick(object sender, RoutedEventArgs e)
        {
            // Only one .doc, .docx or .txt file can be chosen.
            var dialog = new OpenFileDialog {Multiselect = false, Filter = "word/text文档|*.doc;*.docx;*.txt"};
            var result = dialog.ShowDialog(Window.GetWindow(this));
            // ShowDialog returns a nullable bool; cancel gives false and returns with nothing
            // changed.
            if (!result.Value)
                return;


            var fileName = dialog.FileName;
            // The loading popup stays open until the continuation below closes it.
            LoadFilePopup.IsOpen = true;

            //获取SynchronizationContext对象
            var context = SynchronizationContext.Current;

            // The UI SynchronizationContext captured above posts the result back, because Editor
            // and the popup must be touched on the UI thread; task1.Result is passed as the post
            // state.
            GetFileHtml(fileName).ContinueWith((task1) => context.Post(state =>
            {
                var htmlText = (string)state;
                Editor.SetWordBodyHtml(htmlText);
                LoadFilePopup.IsOpen = false;
            }, task1.Result));
        }

        /// <summary>
        /// 转换word或txt文档为html
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private Task<string> GetFileHtml(string fileName)
        {
            // Runs the conversion on a thread-pool task; every path returns a string, which is
            // empty when Word conversion fails or an exception is logged.
            return Task<string>.Factory.StartNew(() =>
            {
                var resultHtml = string.Empty;
                try
                {
                    var extension = Path.GetExtension(fileName);
                    var dir = CommonConst.UserTempDir;
                    var resultText = string.Empty;
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    resultHtml = dir + Guid.NewGuid();

                    // Any extension other than exactly .txt goes through Word-to-HTML conversion
                    // into a new GUID-named .html file in the temp directory.
                    if (extension != ".txt")
                    {
                        resultHtml = Path.Combine(dir, Guid.NewGuid() + ".html");
                        var bool1 = ExamQueCollect.Common.ConvertHtml.OfficeToHtml.WordConvertToHtml(fileName, resultHtml);
                        if (!bool1)
                            return resultText;

                        // Reads the HTML with the encoding HtmlEditorHelper detects, then rewrites
                        // img src values to absolute file URLs under dir.
                        using (var fileStreamReader = new StreamReader(resultHtml, HtmlEditorHelper.GetFileEncoding(resultHtml)))
                            resultText = ReplaceImagePathForWord(dir, fileStreamReader.ReadToEnd());
                        //缩写替换为空格，防止上下标消失
                        resultText = HtmlEditorHelper.ReplaceEmptySpanToSpace(resultText);
                    }
                    else
                    {
                        // The text file is first copied under a GUID name, so the reader and the
                        // later cleanup work on the copy, not the user's file.
                        resultHtml = Path.Combine(dir, Guid.NewGuid() + ".txt");
                        File.Copy(fileName, resultHtml, true);

                        using (var fileStreamReader = new StreamReader(resultHtml, HtmlEditorHelper.GetFileEncoding(resultHtml)))
                        {
                            var builder = new StringBuilder();
                            var str = string.Empty;
                            // Each line becomes its own paragraph, e.g. "a < b" becomes
                            // <p><span>a&nbsp;&lt;&nbsp;b</span></p>.
                            while ((str = fileStreamReader.ReadLine()) != null)
                                builder.AppendFormat("<p><span>{0}</span></p>", GetReplaceEscapeString( str));
                            resultText = builder.ToString();
                        }
                    }

                    return resultText;
                }
                catch (Exception ex)
                {
                    // Failures are logged and yield an empty string, which the continuation still
                    // loads into the editor.
                    LogHelper.Error(ex);
                    return string.Empty;
                }
                finally
                {
                    // The finally runs on every path: the current editor HTML is published, and
                    // the temp directory is pruned, keeping files tied to resultHtml.
                    SaveBatchTitle();
                    DeleteOtherFiles(resultHtml);
                }
            });
        }

        /// <summary>
        /// 替换需要转译的字符串
        /// </summary>
        /// <returns></returns>
        private string GetReplaceEscapeString(string str)
        {
            // An empty line becomes &nbsp; so its paragraph keeps its height.
            if(string.IsNullOrEmpty(str))
                str = "&nbsp;";
            else
            {
                //<p><span>&amp;nbsp;&amp;nbsp; &lt;div&gt;&amp;nbsp; &quot;string&quot;&amp;nbsp; sfadd&amp;nbsp;</span></p>
                str = str.Replace("&", "&amp;");
                // Runs after the & escape, so the entities added from here on are not escaped
                // again; e.g. "a & <b>" becomes a&nbsp;&amp;&nbsp;&lt;b&gt;.
                str = str.Replace(" ", "&nbsp;");
                str = str.Replace("<", "&lt;");
                str = str.Replace(">", "&gt;");
                str = str.Replace("\"", "&quot;");
            }


            return str;
        }

        /// <summary>
        /// 删除其他文件
        /// </summary>
        /// <param name="curFileName"></param>
        private void DeleteOtherFiles(string curFileName)
        {
            // Only top-level files of the directory are listed. A file is kept when its path
            // contains curFileName's name without extension, or when it equals
            // CommonConst.UserMemoryFileName. E.g. for temp\abc.html, temp\abc.html is kept and
            // temp\old.html is deleted.
            try
            {
                // A null or empty name means there is nothing to prune.
                if (string.IsNullOrEmpty(curFileName))
                    return;
                var dir = Path.GetDirectoryName(curFileName);
                if (string.IsNullOrEmpty(dir))
                    return;
                var curFileNameWithoutExtension = Path.GetFileNameWithoutExtension(curFileName);
                var memoryFile = CommonConst.UserMemoryFileName;
                foreach (var file in Directory.GetFiles(dir))
                {
                    if (file.Contains(curFileNameWithoutExtension))
                        continue;
                    if (file.Equals(memoryFile))
                        continue;
                    try
                    {
                        // Each delete is caught on its own, so one locked file does not stop the
                        // loop.
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("删除记忆文件失败", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        /// <summary>
        /// 保存批量编辑的父级题目
        /// </summary>
        private void SaveBatchTitle()
        {
            // Publishes the editor HTML under SaveBatchRegionData to whatever receiver handles
            // that token.
            var html = Editor.BodyHtml;
            var param = new BatchTitleParam { Title = html };
            Messenger.Default.Send(param, MessageTokenEnum.SaveBatchRegionData);
        }

        /// <summary>
        /// 替换Word里的图片
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="wordHtmlText"></param>
        /// <returns></returns>
        private string ReplaceImagePathForWord(string dir, string wordHtmlText)
        {
            //<img width=619 height=473 src="730a90ed-1dd2-44e2-a9cd-f4cd9ecf0426.files/image001.png">
            const string pattern = "(?<=<img.+?src=\")(?<fileName>.+?)(?=\")";
            var result = Regex.Replace(wordHtmlText, pattern, "file:///" + dir + "\\${fileName}", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return result;
        }

        private void ShowErrorMessage(ShowBubbleTipParam obj)
        {
            // Shows only tips addressed to the batch control; a non-null Tag sends the message to
            // the title-area tip instead of the main one.
            if (obj.ViewControlType != ViewControlType.BatchControl)
                return;

            if (obj.Tag is null)
                BubbleTip.ShowMessage(obj.Message);
            else   //标题框
                BubbleTopTip.ShowMessage(obj.Message);
        }

        /// <summary>
        /// Holds the last applied state, so repeated messages with the same value do nothing.
        /// </summary>
        private bool isShow;
        private void ShowBatchProperty(bool isShow)
        {
            if (this.isShow == isShow)
                return;
            this.isShow = isShow;

            if (isShow)
            {
                // lastHeight stays 0 until the row has been hidden once, so the first show uses a
                // 6* proportional height and later shows restore the saved pixel height.
                if (lastHeight == 0)
                    PropertyRow.Height = new GridLength(6, GridUnitType.Star);
                else
                    PropertyRow.Height = new GridLength(lastHeight, GridUnitType.Pixel);
                PropertyRow.MinHeight = 300;
            }
            else
            {
                //保存高度
                lastHeight = PropertyRow.ActualHeight;
                PropertyRow.MinHeight = 0;
                // Hiding stores ActualHeight first and clears MinHeight, because a MinHeight of
                // 300 would keep the zero height from taking effect.
                PropertyRow.Height = new GridLength(0);
            }
        }

        #region 私有变量

        /// <summary>
        /// 是否加载
        /// </summary>
        private bool _isLoad;
        private bool isLoad;
        /// <summary>
        /// Pixel height of the property row when it was last hidden; 0 means it has never been
        /// hidden.
        /// </summary>
        private double lastHeight;

        #endregion






    }
}
