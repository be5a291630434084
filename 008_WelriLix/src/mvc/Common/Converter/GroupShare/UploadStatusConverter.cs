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

            FileUploadStatus s = FileUploadStatus.None;
            // Text that fails to parse leaves the status as None, which falls to the waiting text.
            Enum.TryParse(value.ToString(), out s);
            switch (param)
            {
                case "3": //取消上传按钮状态
                    return s == FileUploadStatus.Upload ? Visibility.Visible : Visibility.Collapsed;
                case "5": //重试上传按钮状态
                    return s == FileUploadStatus.Error ? Visibility.Visible : Visibility.Collapsed;
                case "6": //进度条状态
                    // The progress bar shows for every status except Error.
                    return s == FileUploadStatus.Error ? Visibility.Collapsed : Visibility.Visible;
                case "7": //已上传大小和速度状态
                    // Visible for Upload and Cancel only, matching the empty text returned under
                    // 41 for those two.
                    return s == FileUploadStatus.Upload || s == FileUploadStatus.Cancel ? Visibility.Visible : Visibility.Collapsed;
                case "41":
                    switch (s)
                    {
                        case FileUploadStatus.Upload:
                        // Upload and Cancel show no text, leaving room for the size and speed
                        // shown under 7.
                        case FileUploadStatus.Cancel: return string.Empty;
                        case FileUploadStatus.Over: return "上传成功！";
                        case FileUploadStatus.Error: return "上传中...";
                        case FileUploadStatus.Canceled: return "取消上传";
                        default: return "等待上传...";
                    }
                case "51":
                    switch (s)
                    {
                        // None and Over share one colour, as do Upload and Cancel; every other
                        // status gets the default.
                        case FileUploadStatus.None:
                        case FileUploadStatus.Over: return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#56c260"));
                        case FileUploadStatus.Upload:
                        case FileUploadStatus.Cancel: return new SolidColorBrush(Colors.Red);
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
