/*
 * Wraps an attachment record for the view, exposing its id, size and name and deciding whether it
 * may be uploaded. A file counts as an error when it is marked missing, is 500 MB or larger, or
 * has a .exe or .js extension; IsAllowFileType and ErrorHint are built from the same checks.
 * Opening a file does not happen here: the command sends the file name through the default
 * messenger under the OpenSourceFile token.
 */
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.IO;
using System.Windows.Input;

namespace ExamQueCollect.ViewModel.CommonModels
{
    /// <summary>
    /// 附件的扩展类
    /// </summary>
    public class AttachInfoModel : ViewModelBase
    {
        private bool isExist;
        private AttachInfo attachInfo;
        /// <summary>
        /// 打开文件的命令
        /// </summary>
        public ICommand OpenFileCommand { get; set; }
        /// <summary>
        /// 通过文件信息构造对象
        /// </summary>
        /// <param name="info"></param>
        public AttachInfoModel(AttachInfo info)
        {
            // Existence starts as true, so only setting IsExist to false marks the attachment
            // missing and turns IsError on.
            attachInfo = info;
            isExist = true;
            OpenFileCommand = new RelayCommand(OpenFile);
        }
        /// <summary>
        /// Sends the file name with the OpenSourceFile token, so only recipients registered on the
        /// default messenger with that token receive it; with none registered nothing happens.
        /// </summary>
        private void OpenFile()
        {
            //打开文件
            Messenger.Default.Send(FileName, MessageTokenEnum.OpenSourceFile);
        }
        /// <summary>
        /// 文件的信息
        /// </summary>
        public AttachInfo AttachInfo
        {
            get
            {
                return attachInfo;
            }
        }
        /// <summary>
        /// 是否文件存在
        /// </summary>
        public bool IsExist
        {
            get
            {
                return isExist;
            }
            set
            {
                Set(() => IsExist, ref isExist, value);
            }
        }
        /// <summary>
        /// 文件类型是否允许
        /// </summary>
        public bool IsAllowFileType
        {
            get
            {
                var result = false;
                // Returns false whenever IsError is true, so missing or oversized files are never
                // allowed, whatever their extension.
                if (!IsError)
                {
                    // Matching ignores case because of ToLower, so "setup.EXE" is rejected as
                    // well.
                    var ext = Path.GetExtension(FileName).ToLower();
                    switch (ext)
                    {
                        case ".exe":
                        case ".js":
                            result = false;
                            break;
                        default:
                            result = true;
                            break;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// 文件的ID
        /// </summary>
        public string FileId
        {
            get
            {
                return attachInfo.FileId;
            }
        }
        /// <summary>
        /// 文件的大小
        /// </summary>
        public long FileSize
        {
            get
            {
                return attachInfo.FileSize;
            }
        }
        /// <summary>
        /// 文件的名称
        /// </summary>
        public string FileName
        {
            get
            {
                return attachInfo.FileName;
            }
        }
        /// <summary>
        /// 是否错误
        /// </summary>
        public bool IsError
        {
            get
            {
                // The limit is 500 * 1024 * 1024 = 524,288,000 bytes and is inclusive: a file of
                // exactly that size is an error.
                var result = FileSize >= 500 * 1024 * 1024 || !isExist;
                if (!result)
                {
                    // Reached only for existing files under the limit; a name without an extension
                    // gives an empty string and is not an error.
                    var ext = Path.GetExtension(FileName).ToLower();
                    switch (ext)
                    {
                        case ".exe":
                        case ".js":
                            result = true;
                            break;
                        default:
                            result = false;
                            break;
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// 错误提示
        /// </summary>
        public string ErrorHint
        {
            get
            {
                // Checks run in this order, so a missing file reports missing even when it is also
                // too large.
                if (!isExist)
                {
                    return "(文件不存在)";
                }
                else if (FileSize >= 500 * 1024 * 1024)
                {
                    return "(超过500M，不能上传)";
                }
                else
                {
                    // Every remaining case returns the file-type message, including attachments
                    // whose IsError is false, so the hint is meaningful only when IsError is true.
                    return "(不能上传exe,js类型的文件)";
                }
            }
        }
    }
}
