using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// 上传控件传入参数
    /// </summary>
    public class backWorkerArgs
    {
        /// <summary>
        /// 显示进度条
        /// </summary>
        public bool ShowProgress { get; set; }

        /// <summary>
        /// 是否取消上传
        /// </summary>
        public string IsConsole { get; set; }

        /// <summary>
        /// The UploadControl constructor overwrites these with its own controls, so any value a
        /// caller sets here is replaced.
        /// </summary>
        public ProgressBar bar { get; set; }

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

        /// <summary>
        /// 上传地址
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// 上传文件目录
        /// </summary>
        public string fileName { get; set; }

        /// <summary>
        /// 传入到服务器的json
        /// </summary>
        public string jsonValue { get; set; }

        /// <summary>
        /// The upload does not read this or receiveNumber; both are copied unchanged into the
        /// completion result.
        /// </summary>
        public string sendNumber { get; set; }

        public string receiveNumber { get; set; }
    }
}
