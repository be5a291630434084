using System;
using System.Globalization;
using System.Windows.Data;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.View.Converter
{
    /// <summary>
    /// 上传状态转化器
    /// </summary>
    public class UploadStatusConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value is shown as waiting to upload.
            var type = QuestionUploadStatus.Wait4Upload;
            if(value!=null)
                Enum.TryParse(value.ToString(), out type);
            // Wait4Upload and Waiting share one label, so the two look the same on screen.
            switch (type)
            {
                case QuestionUploadStatus.Wait4Upload:
                case QuestionUploadStatus.Waiting:
                    return "等待上传...";
                case QuestionUploadStatus.Upload:
                    return "上传中...";
                case QuestionUploadStatus.UploadFail:
                    return "上传失败";
                case QuestionUploadStatus.UploadFinish:
                    return "上传完成";
                default:
                    // A status not listed here throws instead of returning text, so a new status
                    // value needs a case here.
                    throw new ArgumentOutOfRangeException();
                   
            }
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
