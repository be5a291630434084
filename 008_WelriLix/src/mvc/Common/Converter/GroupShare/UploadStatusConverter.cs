using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.Common.Converter.GroupShare
{
    /// <summary>
    /// 群共享上传状态和上传进度转换
    /// </summary>
    public class UploadStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            if (parameter == null)
                return null;
            var param = parameter.ToString();

            FileUploadStatus s = FileUploadStatus.StartUpload;
            // Text that fails to parse leaves the status as StartUpload, which falls to the
            // waiting text.
            Enum.TryParse(value.ToString(), out s);
            switch (param)
            {
                case "3": //取消上传按钮状态
                    return s == FileUploadStatus.Uploading ? Visibility.Visible : Visibility.Collapsed;
                case "5": //重试上传按钮状态
                    return s == FileUploadStatus.UploadFail ? Visibility.Visible : Visibility.Collapsed;
                case "6": //进度条状态
                    // The progress bar shows for every status except UploadFail.
                    return s == FileUploadStatus.UploadFail ? Visibility.Collapsed : Visibility.Visible;
                case "7": //已上传大小和速度状态
                    // Visible for Uploading only, matching the empty text returned under 41 for it.
                    return s == FileUploadStatus.Uploading ? Visibility.Visible : Visibility.Collapsed;
                case "41":
                    switch (s)
                    {
                        // Uploading shows no text, leaving room for the size and speed shown
                        // under 7.
                        case FileUploadStatus.Uploading: return string.Empty;
                        case FileUploadStatus.UploadSuccess: return "上传成功！";
                        case FileUploadStatus.UploadFail: return "上传失败！";
                        case FileUploadStatus.CancelUpload: return "取消上传";
                        default: return "等待上传...";
                    }
                case "51":
                    switch (s)
                    {
                        // StartUpload and UploadSuccess share one colour, Uploading is red; every
                        // other status gets the default.
                        case FileUploadStatus.StartUpload:
                        case FileUploadStatus.UploadSuccess: return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#56c260"));
                        case FileUploadStatus.Uploading: return new SolidColorBrush(Colors.Red);
                        default: return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#434343"));
                        
                    }

                // An unknown parameter yields null for every status.
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
