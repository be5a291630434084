/*
 * Holds one question's upload state for display in the upload management view. Status, byte totals
 * and file counts each raise PropertyChanged through Set when they change. QuestionId, Title and
 * QuestionType are read-only projections of QuestionInfo, which is a plain auto-property.
 * QuestionInfo must therefore be assigned before those three are read.
 */
using ExamQueCollect.Common.Common;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using GalaSoft.MvvmLight;

namespace ExamQueCollect.ViewModel.CommonModels
{
    /// <summary>
    /// 试题上传信息类
    /// 用于上传管理界面展示
    /// </summary>
    public class QuestionUploadInfoModel : ViewModelBase
    {
        //试题上传状况
        QuestionUploadStatus questionStatus;

        //附件总大小
        long totalFileSize;

        //已上传文件大小
        long uploadFileSize;

        //已上传文件个数
        int uploadFileCount;

        //总文件个数
        int totalFileCount;

        /// <summary>
        /// 试题类
        /// </summary>
        public QuestionInfo QuestionInfo { get; set; }

        /// <summary>
        /// 试题上传状况
        /// </summary>
        public QuestionUploadStatus QuestionStatus 
        {
            get { return questionStatus; }
            // Set raises the notification only when the value actually differs from the stored
            // one.
            set { Set("QuestionStatus", ref questionStatus, value); } 
        }

        /// <summary>
        /// 试题ID
        /// </summary>
        public string QuestionId
        {
            get { return QuestionInfo.Id; }
        }

        /// <summary>
        /// 题干
        /// </summary>
        public string Title
        {
            get
            {
                // Strips HTML on each read; assigning a new QuestionInfo raises no notification,
                // so bound Title, QuestionId and QuestionType do not refresh by themselves.
                return HtmlHelper.NoHTML(QuestionInfo.Title); 
            }
        }

        /// <summary>
        /// 试题类型
        /// </summary>
        public QuestionType QuestionType
        {
            get { return QuestionInfo.QuestionType; }
        }

        /// <summary>
        /// 附件总大小
        /// </summary>
        public long TotalFileSize
        {
            get { return totalFileSize; }
            set { Set("TotalFileSize", ref totalFileSize, value); }
        }

        /// <summary>
        /// 已上传文件大小
        /// </summary>
        public long UploadFileSize
        {
            get { return uploadFileSize; }
            set { Set("UploadFileSize", ref uploadFileSize, value); }
        }

        /// <summary>
        /// 已上传文件个数
        /// </summary>
        public int UploadFileCount
        {
            get { return uploadFileCount; }
            set { Set("UploadFileCount", ref uploadFileCount, value); }
        }

        /// <summary>
        /// 总文件个数
        /// </summary>
        public int TotalFileCount
        {
            get { return totalFileCount; }
            set { Set("TotalFileCount", ref totalFileCount, value); }
        }
    }
}
