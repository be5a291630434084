/*
 * Decides visibility for two buttons of an upload row from a multi-binding. values[0] is the
 * upload status, values[1] is a failure count, and the parameter picks the button: 0 for upload, 1
 * for retry. For each listed status the two results are opposite. The retry button appears only
 * while the status is Upload with a positive failure count, and the upload button appears in every
 * other listed case. Anything unexpected ends as Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.View.Converter
{
    public class UploadItemVisibleConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter">0:上传按钮 1：重试按钮</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                //状态判断
                var status = QuestionUploadStatus.Wait4Upload;
                // The Wait4Upload initializer does not survive a failed parse, because TryParse
                // always assigns its out variable. A null entry or a values array with fewer than
                // two items throws here and is caught below as Collapsed.
                Enum.TryParse(values[0].ToString(), out status);
                int singleupFailCount = 0;
                int.TryParse(values[1].ToString(), out singleupFailCount);
                int par = 0;
                // A null parameter throws and yields Collapsed. A non-numeric parameter parses to
                // 0, so it selects the upload-button logic.
                int.TryParse(parameter.ToString(), out par);
                switch (par)
                {
                    case 0:
                        switch (status)
                        {
                            case QuestionUploadStatus.Wait4Upload:
                            case QuestionUploadStatus.UploadFail:
                            case QuestionUploadStatus.UploadFinish:
                            case QuestionUploadStatus.Waiting:
                                return Visibility.Visible;
                            case QuestionUploadStatus.Upload:
                                {
                                    // For example, status Upload with a count of 2 gives Collapsed
                                    // here and Visible for the retry button.
                                    return (singleupFailCount <= 0) ? Visibility.Visible : Visibility.Collapsed;
                                }
                        }
                        break;
                    case 1:
                        switch (status)
                        {
                            case QuestionUploadStatus.Wait4Upload:
                            case QuestionUploadStatus.UploadFail:
                            case QuestionUploadStatus.UploadFinish:
                            case QuestionUploadStatus.Waiting:
                                return Visibility.Collapsed;
                            case QuestionUploadStatus.Upload:
                                {
                                    return (singleupFailCount <= 0) ? Visibility.Collapsed : Visibility.Visible;
                                }
                        }
                        break;
                }
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
            // Reached for a parameter other than 0 or 1, or for a status outside the listed
            // members.
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
