/*
 * A WPF user control that shows and drives the upload of one file or folder. The constructor
 * points the passed backWorkerArgs at this control's own progress bar and text blocks, loads an
 * icon for the path, then copies URL, file name and JSON out of the args. StartUpload resets the
 * bar and hands the file to an HttpUploadHelper that is created on first use. The helper's
 * progress and completion events are queued onto the UI thread. On completion the status is mapped
 * to an UploadType, packed into an UploadEventArgs and raised through uploadHandler, and then the
 * control drops its references.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using WelriLix.Common;

using WelriLix.Common.Http;

namespace WelriLix
{
    /// <summary>
    /// 上传控件
    /// </summary>
    public partial class UploadControl : UserControl, IDisposable
    {
        public UploadControl(backWorkerArgs _args)
        {
            InitializeComponent();
            
            // Ticks make the name differ between controls created at different instants. The name
            // is copied into every UploadEventArgs so a listener can tell which control raised it.
            UploadControlName = "UploadControl" + DateTime.Now.Ticks.ToString();
            
            args = _args;
            
            currentFilePath = _args.fileName;
            
            // The args object is pointed at this control's XAML elements before
            // ConstructMyBacksWorker runs, so that method's non-null checks pick these elements
            // rather than the detached fallbacks.
            args.tbspeedData = tbSpeed;
            args.tbsendData = tbProgressData;
            args.bar = pbbar;
            args.tbfileNameData = tbFileName;
            // Cancel state is kept as the string "false" or "true". CancelUpload later writes
            // "true" into args.
            args.IsConsole = "false";
            args.sendNumber = _args.sendNumber;
            args.receiveNumber = _args.receiveNumber;
            
            BitmapImage bt = this.getImage(currentFilePath);
            imgFileName.Source = bt;
            // Must run after the assignments above. It trims args.URL, args.fileName and
            // args.jsonValue, so a null in any of them throws here.
            ConstructMyBacksWorker(ref args);
        }
        /// <summary>
        /// 上传控件名称
        /// </summary>
        public string UploadControlName { get; set; }
        /// <summary>
        /// 进度条
        /// </summary>
        public ProgressBar bar { get; set; }
        /// <summary>
        /// 是否为取消上传
        /// </summary>
        public string isConsole { get; set; }
        /// <summary>
        /// 上传速度
        /// </summary>
        public TextBlock tbspeedData { get; set; }
        /// <summary>
        /// 上传进度
        /// </summary>
        public TextBlock tbsendData { get; set; }
        /// <summary>
        /// 上传的文件名
        /// </summary>
        public TextBlock tbfileNameData { get; set; }
        /// <summary>
        /// 响应json的数据
        /// </summary>
        public string responseJsonValue { get; set; }
        /// <summary>
        /// 服务器的地址
        /// </summary>
        public string URL { get; set; }
        /// <summary>
        /// 上传的文件的属性
        /// </summary>
        public string jsonValue { get; set; }
        /// <summary>
        /// 服务器返回的json字符串
        /// </summary>
        public string jsonReturnHtml { get; set; }
        /// <summary>
        /// 文件的名称
        /// </summary>
        public string fileName { get; set; }
        /// <summary>
        /// 边界
        /// </summary>
        public string boundary { get; set; }
        /// <summary>
        /// 文件头
        /// </summary>
        public byte[] headerData { get; set; }
        /// <summary>
        /// 文件尾
        /// </summary>
        public byte[] footerData { get; set; }
        /// <summary>
        /// 文件总长度
        /// </summary>
        public long totalLength { get; set; }
        /// <summary>
        /// 文件的长度
        /// </summary>
        public long fileLength { get; set; }
        /// <summary>
        /// 是否显示进度条
        /// </summary>
        public bool ShowProgress { get; set; }

        /// <summary>
        /// Backs the icon BitmapImage through StreamSource, which is why removeControl and Dispose
        /// are the places that close it.
        /// </summary>
        MemoryStream ms = null;
        public backWorkerArgs args = new backWorkerArgs();
        /// <summary>
        /// Fallback icon, used when no system icon can be obtained for the path.
        /// </summary>
        string iconPath = AppDomain.CurrentDomain.BaseDirectory.Trim() + "Images\\SysImage\\Defaultfile.png";
        private string defaultLanguage = "zh-CN";
        private Encoding defaultEncoding = Encoding.UTF8;

        /// <summary>
        /// 获得当前要上传的文件地址
        /// </summary>
        public string currentFilePath;




        /// <summary>
        /// 上传消息
        /// </summary>
        public event UploadHandler uploadHandler;
        /// <summary>
        /// A value-type field filled in place on the UI thread. Handlers receive a copy, so changes
        /// they make do not flow back into it.
        /// </summary>
        private UploadEventArgs uploadArgs;

        /// <summary>
        /// 消息类型
        /// </summary>
        public enum UploadType
        {
            /// <summary>
            /// Value 0, so an UploadEventArgs whose uploadT was never set reports Success.
            /// </summary>
            Success,
            /// <summary>
            /// Raised when the helper reports UploadStatus.Abort.
            /// </summary>
            Console,
            Fail,
            /// <summary>
            /// Raised for UploadStatus.False, together with a hint that the file is in use.
            /// </summary>
            Occupy,
        }
        /// <summary>
        ///  上传消息委托
        /// </summary>
        public delegate void UploadHandler(object sender, UploadEventArgs e);
        /// <summary>
        /// 委托的参数
        /// </summary>
        public struct UploadEventArgs
        {
            public string UploadControlName;
            public string fileName;
            public string jsonReturn;
            public string bytesSent;
            public string totalLength;
            public string sendSpeed;
            public string uTime;
            public string sendNumber;
            public string receiveNumber;
            public UploadType uploadT;
            private string uploadHint;
            public string UploadHint { get { return uploadHint; }  set { uploadHint = value; } }
            public string messageBody;
            public string messageTime;
        }

        /// <summary>
        /// 获得当前上传的文件名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private Dictionary<string, string> getFileNameOrDirectoryName(string path)
        {
            Dictionary<string, string> res = new Dictionary<string, string>();
            // Splits on the last backslash only. For "C:\a\b.txt" the result is "b.txt"; with no
            // backslash, LastIndexOf gives -1 and Substring(0) returns the whole path.
            int sa = path.LastIndexOf('\\');
            string result = path.Substring(sa + 1);
            // A path that is neither an existing file nor an existing directory gives an empty
            // dictionary.
            if (File.Exists(path))
            {
                res.Add("file", result);
            }
            else if (Directory.Exists(path.Trim()))
            {
                res.Add("directory",result);
            }
            return res;
        }
        /// <summary>
        /// 初始化上传参数
        /// </summary>
        /// <param name="args">上传参数</param>
        private void ConstructMyBacksWorker(ref backWorkerArgs args)
        {
            // Each of the four UI references falls back to a new, detached element when args has
            // none. Later updates then still have a target, although nothing is shown on screen.
            if (args.bar != null)
            {
                this.bar = args.bar;
            }
            else
            {
                this.bar = new ProgressBar();
            }
             
            if (args.tbspeedData != null)
            {
                this.tbspeedData = args.tbspeedData;
            }
            else
            {
                this.tbspeedData = new TextBlock();
            }
            
            if (args.tbsendData != null)
            {
                this.tbsendData = args.tbsendData;
            }
            else
            {
                this.tbsendData = new TextBlock();
            }
            
            if (args.tbfileNameData != null)
            {
                this.tbfileNameData = args.tbfileNameData;
                Dictionary<string,string> res = getFileNameOrDirectoryName(args.fileName.Trim());
                // The dictionary holds at most one entry, so this sets the text once, or not at
                // all for a missing path.
                foreach (string dircv in res.Values)
                {
                    this.tbfileNameData.Text = dircv.Trim();
                }
            }
            else
            {
                this.tbfileNameData = new TextBlock();
            }
            this.URL = args.URL.Trim();
            this.fileName = args.fileName.Trim();
            this.jsonValue = args.jsonValue.Trim();
            this.ShowProgress = args.ShowProgress;
            // Only a snapshot: CancelUpload later updates args.IsConsole but not this property.
            this.isConsole = args.IsConsole;
        }
        /// <summary>
        /// 开始上传
        /// </summary>
        public void StartUpload()
        {
            Init();
        }
        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Init()
        {
            // Value is later set straight from UploadPercent, so the bar is set up for a 0–100
            // figure.
            bar.Minimum = 0;
            bar.Maximum = 100;
            bar.Value = 0;

            // The helper is created and subscribed only once. A repeated StartUpload reuses it and
            // does not attach the handlers twice.
            if (httpUpload == null)
            {
                httpUpload = new HttpUploadHelper();
                httpUpload.UploadCompleted += HttpUploadOnUploadCompleted;
                httpUpload.UploadProgress += HttpUploadOnUploadProgress;
            }


            PlainObject.File.JsonFileSendInfo json = new PlainObject.File.JsonFileSendInfo();
            // A new GUID is generated on every start.
            httpUpload.StartUpload(fileName, Guid.NewGuid().ToString(), jsonValue, URL);

        }



        /// <summary>
        /// Stays null until the first Init, and CancelUpload does nothing while it is null.
        /// </summary>
        HttpUploadHelper httpUpload;
        /// <summary>
        /// 文件上传进度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void HttpUploadOnUploadProgress(object sender, UploadProgressEventArgs arg)
        {
            try
            {
                // BeginInvoke queues the update on the UI thread and returns without waiting. The
                // outer catch covers failures to queue; the inner one covers failures while
                // updating the elements.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    // 设置按钮可见
                    try
                    {
                        // The cancel button becomes visible on the first progress report.
                        btConsoleSend.Visibility = Visibility.Visible;

                        (bar).Value = arg.UploadPercent;

                        tbspeedData.Text = arg.UploadSpeed;

                        // Shows uploaded size over total size in parentheses, for example "(3/10)"
                        // for the strings "3" and "10".
                        tbsendData.Text = string.Format("({0}/{1})", arg.UploadSizeStr, arg.FileSizeStr);

                    }
                    catch
                    {
                        //页面换了，指针不在了，故更新进度会报错
                    }
                }));
            }
            catch
            {

            }
        }

        /// <summary>
        /// 文件上传处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void HttpUploadOnUploadCompleted(object sender, UploadCompletedEventArgs arg)
        {
  
            // Everything runs on the UI thread, so the subscribers and the Dispose at the end
            // touch fields and elements from that one thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                uploadArgs.UploadControlName = this.UploadControlName.Trim();
                
                uploadArgs.fileName = fileName;
                uploadArgs.sendNumber = args.sendNumber;
                uploadArgs.receiveNumber = args.receiveNumber;
                // The "s" format gives a sortable yyyy-MM-ddTHH:mm:ss timestamp.
                uploadArgs.messageTime = DateTime.Now.ToString("s");

            switch (arg.Status)
            {
                // A cancelled upload is reported as Console with an empty JSON object "{}".
                case UploadStatus.Abort:
                    uploadArgs.uploadT = UploadType.Console;
                         uploadArgs.jsonReturn = "{}";
                        uploadArgs.totalLength = fileLength.ToString();
                        if (uploadHandler != null)
                        {
                            uploadHandler(this, uploadArgs);
                        }
                    
                    break;
                case UploadStatus.Connect失败:
                    // The helper's Hint is passed through as the server's reply.
                    uploadArgs.jsonReturn = arg.Hint;

                    // With a non-empty Hint, uploadT keeps whatever value the field already holds,
                    // which for a fresh struct is Success (0). Only an empty Hint is turned into
                    // Fail with "{}".
                    if (String.IsNullOrEmpty(uploadArgs.jsonReturn))
                    {
                        uploadArgs.uploadT = UploadType.Fail;
                        uploadArgs.jsonReturn = "{}";
                        LogHelper.SaveLogInfo(this.GetType(), fileName + " ，文件上传失败，#400# 服务器未响应！#", LogHelper.LogLevel.ERROR);
                    }
                     
                      
                        // This branch alone takes the size from the event; the other branches use
                        // the fileLength property.
                        uploadArgs.totalLength = arg.FileSize.ToString();
                        if (uploadHandler != null)
                        {
                            LogHelper.SaveLogInfo(this.GetType(), fileName + " ，上传成功，#406# 服务器响应->#" + arg.Hint, LogHelper.LogLevel.ERROR);
                            uploadHandler(this, uploadArgs);
                        }

                    break;
                case UploadStatus.False:
                    // Also sets UploadHint, which no other branch writes.
                    uploadArgs.uploadT = UploadType.Occupy;
                    uploadArgs.UploadHint = "上传失败，文件被占用";
                        uploadArgs.jsonReturn = "{}";
                        uploadArgs.totalLength = fileLength.ToString();
                        if (uploadHandler != null)
                        {
                            uploadHandler(this, uploadArgs);
                        }

                    break;
                // Any other status is logged and reported as Fail.
                default:
                    uploadArgs.uploadT = UploadType.Fail;
                        uploadArgs.jsonReturn = "{}";
                        uploadArgs.totalLength = fileLength.ToString();
                        LogHelper.SaveLogInfo(this.GetType(), fileName + ",文件上传失败#415#", LogHelper.LogLevel.ERROR);
                        if (uploadHandler != null)
                        {
                            uploadHandler(this, uploadArgs);
                        }

                    break;
            }

                // Runs after the handler has been raised. It clears the UI references and removes
                // all subscribers, so this control raises no further notifications.
                Dispose();
            }));
        }

        /// <summary>
        /// 窗体加载的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// 取消上传文件
        /// </summary>
        public void CancelUpload()
        {
            // Only sets the flag on the helper and records the cancel in args. Before StartUpload
            // nothing happens, because httpUpload is still null.
            if (httpUpload != null)
            {
                httpUpload.IsCancelUpload = true;
                args.IsConsole = "true";
            }
        }

        /// <summary>
        /// 取消上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btConsoleSend_Click(object sender, RoutedEventArgs e)
        {
            CancelUpload();
        }


        /// <summary>
        /// 获得图片
        /// </summary>
        /// <returns></returns>
        private BitmapImage getImage(string filePath)
        {
            WelriLix.Common.GetSysicon geticon = new GetSysicon();
            string filetype = "";
            System.Drawing.Icon ic = null;
            // The key "file" or "directory" from this lookup chooses which kind of system icon is
            // requested.
            Dictionary<string, string> type = WelriLix.Common.IoHelper.getFileNameOrDirectoryName(filePath);
            // Keeps the last key. With no entry, filetype stays empty and no system icon is
            // requested, so the fallback below is used.
            foreach (string t in type.Keys)
            {
                filetype = t;
            }
            foreach (string cv in type.Values)
            { }
            // Any failure while getting the system icon is swallowed and leaves ic null, which
            // selects the fallback.
            try
            {

                if (filetype == "file")
                {
                    ic = geticon.GetSysIcon(filePath, false);
                }
                else if (filetype == "directory")
                {
                    ic = geticon.GetSysIcon(filePath, true);
                }
            }
            catch
            {
                ic = null;
            }



            BitmapImage image = new BitmapImage();

            if (ic == null)
            {
                // Loads the Defaultfile.png icon under the application base directory.
                ic = System.Drawing.Icon.ExtractAssociatedIcon(iconPath);

            }


            // The icon is converted to BMP in memory and rewound to position 0 so BitmapImage
            // reads from the start. The stream is kept in ms rather than closed here, because a
            // BitmapImage with the default cache option can still read its StreamSource after
            // EndInit.
            ms = new MemoryStream();
            System.Drawing.Size size = ic.Size;
            ic.ToBitmap().Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            ms.Position = 0;
            image.BeginInit();
            image.StreamSource = ms;
            image.EndInit();

            return image;


        }
        /// <summary>
        /// 去除上传控件对象
        /// </summary>
        public void removeControl()
        {
            // Both images are released before ms is closed, so no image still depends on the
            // stream. The progress panel is then collapsed.
            imgFileName.Source = null;
            imgUpload.Source = null;
            if (ms != null)
            {
                ms.Close();
                ms.Dispose();
            }
            spBarPanel.Visibility = System.Windows.Visibility.Collapsed;

        }


        public void Dispose()
        {
            // Drops the UI references and closes the icon stream. Setting uploadHandler to null
            // removes every subscriber at once.
            bar = null;
            tbspeedData = null;
            tbsendData = null;
            tbfileNameData = null;
            if (ms != null)
            {
                ms.Close();
                ms.Dispose();
            }

            if (uploadHandler != null)
            {
                uploadHandler = null;
            }


        }
    }
}
