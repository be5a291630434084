/*
 * Shows one file or folder upload as a WPF control. The constructor copies settings from a
 * backWorkerArgs and displays the path's icon and name. StartUpload then hands the path, a fresh
 * GUID, the JSON payload and the URL to an HttpUploadHelper. Progress events from that helper are
 * queued onto the UI thread to move the bar and update the text. The completion event fills the
 * shared uploadArgs struct, maps the helper's status to an UploadType, raises uploadHandler with a
 * copy and then disposes the control. CancelUpload only raises the helper's cancel flag, so it has
 * an effect only after StartUpload has created the helper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WelriLix.Common;
using System.IO;
using System.Web;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using WelriLix.Common.Http;
using Newtonsoft.Json;
using System.Timers;
using WelriLix.PlainObject.File;
using System.Text;
using WelriLix.Ui.Controls;
using GalaSoft.MvvmLight.Messaging;


namespace WelriLix
{
    /// <summary>
    /// 文件发送控制器
    /// </summary>
    public partial class UploadControl : UserControl, IDisposable
    {
        
        /// <summary>
        /// Stream holding the icon bitmap that the BitmapImage from getImage reads; it is kept as a
        /// field so removeControl and Dispose can close it.
        /// </summary>
        private  System.IO.MemoryStream ms;

        public string currentFilePath;

        /// <summary>
        /// A single struct reused for the completion report; the completion handler fills its
        /// fields and passes it by value, so subscribers get a copy and their changes do not flow
        /// back.
        /// </summary>
        private  UploadEventArgs uploadArgs;

        public delegate void UploadHandler(object sender, UploadEventArgs e);

        /// <summary>
        /// Raised from the completion handler on the UI thread; Dispose clears it.
        /// </summary>
        public event UploadHandler uploadHandler;


        #region 上传类属性
        public string UploadControlName { get; set; }

        /// <summary>
        /// 服务器响应的json
        /// </summary>
        public string responseJsonValue { get; set; }

        /// <summary>
        /// 客户端上传成功后，服务器返回的默认跳转Url
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// 加密过的  传入到服务器的json
        /// </summary>
        public string jsonValue { get; set; }
        /// <summary>
        /// 显示进度条
        /// </summary>
        public bool ShowProgress { get; set; }


        /// <summary>
        /// 上传后响应的json
        /// </summary>
        public string jsonReturnHtml { get; set; }
        /// <summary>
        /// 上传文件目录
        /// </summary>
        public string fileName { get; set; }
        /// <summary>
        /// 参数分割符
        /// </summary>
        public string boundary { get; set;}
        /// <summary>
        /// 请求头部信息
        /// </summary>
        public byte[] headerData { get; set;}
        /// <summary>
        /// 请求尾部数据 远大于头部请求
        /// </summary>
        public byte[] footerData { get; set; }
        /// <summary>
        /// 请求长度
        /// </summary>
        public long totalLength { get; set; }
        /// <summary>
        /// 文件目录长度
        /// </summary>
        public long fileLength { get; set; }
        #endregion

        #region 上传控件属性

        public ProgressBar bar { get; set;}

        public string isConsole { get; set; }

        /// <summary>
        /// 滚动条进度
        /// </summary>
        public TextBlock tbspeedData { get; set; }
        /// <summary>
        /// 上传进度
        /// </summary>
        public TextBlock tbsendData { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public TextBlock tbfileNameData { get; set; }
      
        #endregion

        #region 传入参数对象

        /// <summary>
        /// Replaced by the constructor argument, so this instance is only used until construction
        /// assigns the caller's object.
        /// </summary>
        public backWorkerArgs args=new backWorkerArgs();

        /// <summary>
        /// Fallback icon used by getImage when the path has no associated icon or icon extraction
        /// throws.
        /// </summary>
        private string iconPath=AppDomain.CurrentDomain.BaseDirectory.Trim()+ @"Images\SysImage\Defaultfile.png";

        private string defaultLanguage = "zh-CN";//  样式资源字典

        private Encoding defaultEncoding = Encoding.UTF8;//默认编码

        #endregion

        #region  初始化构造器

        public UploadControl(backWorkerArgs _args)
        {
            this.InitializeComponent();

            // The tick count makes the name differ between controls created at different moments;
            // it is copied into the completion report so listeners can tell controls apart.
            UploadControlName = "UploadControl" + DateTime.Now.Ticks.ToString();

            // This is the caller's own object, so the element assignments below are also visible
            // to the caller through _args.
            args = _args;

            currentFilePath = _args.fileName;

            // Pushes this control's named elements into args, so ConstructMyBacksWorker finds them
            // non-null and uses them instead of creating detached ones.
            args.tbspeedData = tbSpeed;
            args.tbsendData = tbProgressData;

            args.bar = pbbar;
            args.tbfileNameData = tbFileName;
            args.IsConsole = "false";
            args.sendNumber = _args.sendNumber;
            args.receiveNumber = _args.receiveNumber;
            BitmapImage bitmap = getImage(currentFilePath);

            //设置控件进度条和显示文件名
            imgFileName.Source = bitmap;

            // Copies the display elements and upload settings from args into this control's
            // properties; it must run after the element assignments above.
            ConstructMyBacksWorker(ref args);

        }

        private void ConstructMyBacksWorker(ref backWorkerArgs args)
        {
                   
            // Each element falls back to a new, unattached instance when args lacks one, so later
            // updates still have a target but show nothing on screen.
            if (args.bar != null)
            {
                bar = args.bar;
            }
            else
            {
                bar = new ProgressBar();
            }
            if (args.tbspeedData != null)
            {
                tbspeedData = args.tbspeedData;
            }
            else
            {
                tbspeedData = new TextBlock();
            }
            if (args.tbsendData != null)
            {
                tbsendData = args.tbsendData;
            }
            else
            {
                tbsendData = new TextBlock();
            }
            if (args.tbfileNameData != null)
            {
                tbfileNameData = args.tbfileNameData;
                // The dictionary has at most one entry ("file" or "directory") holding the text
                // after the last backslash, e.g. "C:\docs\a.txt" gives "a.txt". If the path is
                // neither an existing file nor an existing directory, the dictionary is empty and
                // the text stays unchanged.
                Dictionary<string, string> result = getFileNameOrDirectoryName(args.fileName.Trim());
                foreach (string value in result.Values)
                {
                    tbfileNameData.Text = value.Trim();
                }
            }
            else
            {
                tbfileNameData = new TextBlock();
            }

                      
            // URL, fileName and jsonValue must be non-null here, because Trim is called on each of
            // them.
            URL = args.URL.Trim();
            fileName = args.fileName.Trim();
            jsonValue = args.jsonValue.Trim();
            ShowProgress = args.ShowProgress;
            isConsole = args.IsConsole;
        }

        #endregion

        #region 对外部方法


      
        /// <summary>
        /// The work is asynchronous; results arrive later through the helper's progress and
        /// completion events.
        /// </summary>
        public void StartUpload()
        {
           
          Init();
         
        }


        private void Init()
        {
            // The bar uses a 0–100 scale so the progress handler can assign UploadPercent
            // directly.
            bar.Minimum = 0;
            bar.Maximum = 100;
            bar.Value = 0;
            // The helper and its two subscriptions are created only once, so calling StartUpload
            // again reuses them without adding duplicate handlers.
            if (httpUpload == null)
            {
                httpUpload=new HttpUploadHelper();
                httpUpload.UploadCompleted +=new HttpUploadHelper.UploadCompletedHandel(HttpUploadOnUploadCompleted);
                httpUpload.UploadProgress +=new HttpUploadHelper.UploadProgressHandel(HttpUploadOnUploadProgress);
            }
          
            JsonFileSendInfo info = new JsonFileSendInfo();
         
             
            // A new GUID is generated for every start, so each attempt carries a distinct
            // identifier.
            httpUpload.StartUpload(fileName,Guid.NewGuid().ToString(),jsonValue,URL);
        }


        #endregion

        #region 新的上传方式

        private HttpUploadHelper httpUpload;

        /// <summary>
        /// Raised by the helper; BeginInvoke queues the update onto the control's dispatcher and
        /// returns immediately.
        /// </summary>
        private void HttpUploadOnUploadProgress(object sender, UploadProgressEventArgs arg)
        {

            try
            {
                Dispatcher.BeginInvoke(new Action(delegate()
                {
                    // Exceptions are swallowed, so an update that arrives after Dispose has nulled
                    // bar and the text blocks is dropped instead of failing on the dispatcher.
                    try
                    {
                        // The cancel button appears only once the first progress report arrives.
                        btConsoleSend.Visibility = Visibility.Visible;
                        bar.Value = arg.UploadPercent;
                        tbspeedData.Text = arg.UploadSpeed;
                        // Shows uploaded and total size as "(sent/total)", using the helper's
                        // preformatted strings.
                        tbsendData.Text = string.Format("({0}/{1})", arg.UploadSizeStr, arg.FileSizeStr);
                    }
                    catch (Exception ex) { }
                }));
            }
            catch { }


        }


        /// <summary>
        /// Also queued onto the UI thread. It fills uploadArgs, picks an UploadType from
        /// arg.Status, notifies subscribers and finally disposes the control, so it reports at most
        /// once per control.
        /// </summary>
        private void HttpUploadOnUploadCompleted(object sender, UploadCompletedEventArgs arg)
        {
            Dispatcher.BeginInvoke(new Action(delegate()
            {

                //由于是异步调用是在后台线程完成了，需要通过线程方式将异步调用放到前台线程上，从而可以操纵Gui控制线程
                //工作后台线程完成后发生

                uploadArgs.UploadControlName = UploadControlName.Trim();
                uploadArgs.fileName = fileName;
                uploadArgs.sendNumber = args.sendNumber;
                uploadArgs.receiveNumber = args.receiveNumber;
                // The "s" format gives the sortable pattern yyyy-MM-ddTHH:mm:ss in local time.
                uploadArgs.messageTime = DateTime.Now.ToString("s");

                switch (arg.Status)
                {
                    // A user cancel is reported as UploadType.Console, with an empty JSON object
                    // and the size taken from fileLength.
                    case UploadStatus.CancelUpload://手动取消上传**

                        uploadArgs.uploadT = UploadType.Console;
                        uploadArgs.jsonReturn = "{}";
                        uploadArgs.totalLength = fileLength.ToString();
                         
                        if (uploadHandler != null)
                        {
                            uploadHandler(this, uploadArgs);
                        }
                        break;
                    // On Success the server reply in Hint becomes jsonReturn; uploadT is set only
                    // when that reply is empty, otherwise it keeps the value already in the
                    // struct.
                    case UploadStatus.Success://上传完成可能返回成功或者是失败，获取其返回的Json值
                             //文件上传成功
                        uploadArgs.jsonReturn = arg.Hint;
                        if (string.IsNullOrEmpty(uploadArgs.jsonReturn))//传回空值得情况
                        {
                            uploadArgs.uploadT = UploadType.Fail;//任务终止**
                            uploadArgs.jsonReturn = "{}";
                            LogHelper.SaveLogInfo(this.GetType(), fileName + " ，文件上传失败，#400# 服务器未响应！#");
                        }
                        // Success reports the helper's FileSize, while the other branches report
                        // fileLength.
                        uploadArgs.totalLength = arg.FileSize.ToString();
                        if (uploadHandler != null)
                        {
                            // A successful upload is logged only when someone is subscribed.
                            LogHelper.SaveLogInfo(this.GetType(), fileName + " ，上传成功，#406# 服务器响应->#" + arg.Hint);

                            uploadHandler(this, uploadArgs);
                        }
                        break;
                    // A locked file is the only branch that sets UploadHint.
                    case UploadStatus.Occupy://文件被占用
                        uploadArgs.uploadT = UploadType.Occupy;
                        uploadArgs.UploadHint = "上传失败，文件被占用";
                        uploadArgs.jsonReturn = "{}";
                        uploadArgs.totalLength = fileLength.ToString();
                         
                        if (uploadHandler != null)
                        {
                            uploadHandler(this, uploadArgs);
                        }
                        break;

                    // Any other status counts as a failure and is logged whether or not anyone is
                    // subscribed.
                    default:
                        uploadArgs.uploadT = UploadType.Fail;//任务终止**
                        uploadArgs.jsonReturn = "{}";
                        uploadArgs.totalLength = fileLength.ToString();
                        LogHelper.SaveLogInfo(this.GetType(), fileName + ",文件上传失败#415#"); 
  
                        if (uploadHandler != null)
                        {
                            uploadHandler(this, uploadArgs);
                        }
                        break;
                }

                // Runs after the switch for every status, so the control releases its elements and
                // subscribers once it has reported.
                this.Dispose();
            }));

        }

        /// <summary>
        /// 获取文件名称或者目录名称
        /// </summary>
        /// <param name="path"></param>
        /// <returns>此处返回字典一个Key为file，另外一个key为directory.其有且只有一个Key对应的值
        /// 如果Key为文件，其直接返回文件名，如果Key为目录，其直接返回目录名</returns>
        private Dictionary<string, string> getFileNameOrDirectoryName(string path)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // LastIndexOf returns -1 when there is no backslash, so Substring(0) keeps the whole
            // path.
            int length = path.LastIndexOf('\\');
            string folderOrFile = path.Substring(length + 1);
            // The file check runs before the directory check, so at most one key is added.
            if (File.Exists(path))
            {
                result.Add("file", folderOrFile);
            }
            else if (Directory.Exists(path.Trim()))
            {
                result.Add("directory", folderOrFile);
            }
            return result;
        }
        #endregion
        private  void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
          
        }
        /// <summary>
        /// Has an effect only after StartUpload has created the helper; it sets the helper's cancel
        /// flag and marks args as cancelled.
        /// </summary>
        public void CancelUpload()
        {
            if (httpUpload != null)
            {
                httpUpload.IsCancelUpload = true;
                args.IsConsole = "true";
            }
        }

        private void btConsoleSend_Click(object sender, RoutedEventArgs e)
        {
            CancelUpload();
        }
        /// <summary>
        /// 根据文件路径获取要上传的图片或者文件夹对应的图标。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private BitmapImage getImage(string filePath)
        {
            string key = string.Empty;//存储类型
            Icon ico = null;//存储图标

            // Uses IoHelper's version of the lookup; key ends up as the last key enumerated and
            // stays empty when there is none.
            Dictionary<string, string> result = IoHelper.getFileNameOrDirectoryName(filePath);
            foreach (string K in result.Keys)
            {
                key = K;
            }
            foreach (string value in result.Values)
            {
            }               
            try
            {

                // A file and a directory both take the icon associated with the path; any other
                // key, or an exception, leaves ico null.
                if (key == "file")
                {
                    ico = Icon.ExtractAssociatedIcon(filePath);
                }
                else if (key == "directory")
                {
                    ico = Icon.ExtractAssociatedIcon(filePath);
                }
            }
            catch
            {
                ico = null;
            }
            BitmapImage sourceForPicture = new BitmapImage();
            // A null icon falls back to the default image under the application folder.
            if (ico == null)
            {
                ico = System.Drawing.Icon.ExtractAssociatedIcon(iconPath);
            }
            this.ms = new System.IO.MemoryStream();
            System.Drawing.Size s = ico.Size;
            // The icon is saved as BMP into ms and rewound, so the BitmapImage reads it from the
            // start.
            ico.ToBitmap().Save(this.ms, System.Drawing.Imaging.ImageFormat.Bmp);
            this.ms.Position = 0;
            sourceForPicture.BeginInit();
            sourceForPicture.StreamSource = this.ms;
            sourceForPicture.EndInit();
            return sourceForPicture;

        }


        /// <summary>
        /// 取消发送一个文件
        /// </summary>
        public void removeControl()
        {
            // Clears both images, closes ms and collapses the progress panel; the control itself
            // stays in its parent.
            imgFileName.Source = null;
            imgUpload.Source = null;
            if (ms != null)
            {
                ms.Close();
                ms.Dispose();
            }
            this.spBarPanel.Visibility = Visibility.Collapsed;

        }
        /// <summary>
        /// 释放相关资源
        /// </summary>
        public void Dispose()
        {
            // Nulls the element references, so progress updates that arrive later fail inside
            // their try block and are ignored.
            bar = null;
            tbspeedData = null;
            tbsendData = null;
            tbfileNameData = null;

            if (ms != null)
            {
              ms.Close();
              ms.Dispose();
            }

            // Dropping the subscribers stops any further uploadHandler notifications from this
            // control.
            if(uploadHandler!=null)
            {
                uploadHandler = null;
            }

            GC.Collect();
            GC.SuppressFinalize(this);
            GC.Collect();
        }

        #region 用来返回的数据结构


        /// <summary>
        /// Completion payload passed to uploadHandler; sizes and counts are carried as strings.
        /// </summary>
        public struct UploadEventArgs
        {
            public string UploadControlName;
            public string fileName;
            //返回文件目录的Json值
            public string jsonReturn;
            public string bytesSent;
            public string totalLength;
            public string sendSpeed;
            public string uTime;
            public string sendNumber;
            public string receiveNumber;
            public UploadType uploadT;
            private string uploadHint;
            public string UploadHint
            {
                set { uploadHint = value; }
                get { return uploadHint; }
            }

            public string messageBody;//消息内容
            public string messageTime;//消息发送时间


        }
        /// <summary>
        /// Console marks a user cancel. Success is the first member, so it is the default value in
        /// a new struct.
        /// </summary>
        public enum UploadType
        {
            Success ,
            Console ,
            Fail ,
            Occupy,
        }


        #endregion

    }
}
