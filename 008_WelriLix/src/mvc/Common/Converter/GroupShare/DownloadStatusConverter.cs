/*
 * Drives the controls of one download row from a FileDownloadStatus value. The converter parameter
 * selects which aspect to compute, so one converter returns visibility for buttons and the
 * progress bar, an enabled flag, a status label, a text brush or a progress colour code. A null
 * value or parameter, or a parameter code not listed here, returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.Common.Converter.GroupShare
{
    /// <summary>
    /// 群共享下载状态和下载进度转换
    /// </summary>
    public class DownloadStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            if (parameter == null)
                return null;
            var param = parameter.ToString();

            FileDownloadStatus s = FileDownloadStatus.NotDownload;
            Enum.TryParse(value.ToString(), out s);
            // Codes 1 to 5 and 21 to 22 return Visibility, 31 returns bool, 41 returns text, 51
            // returns a brush and 61 returns int, so each binding must target a property of the
            // matching type.
            switch (param)
            {
                case "1": //暂停按钮状态
                    return s == FileDownloadStatus.NotDownload ? Visibility.Visible : Visibility.Collapsed;
                case "2": //继续按钮状态
                    return s == FileDownloadStatus.DownloadCompleted ? Visibility.Visible : Visibility.Collapsed;
                case "3": //重试按钮状态
                    return s == FileDownloadStatus.DownloadFail ? Visibility.Visible : Visibility.Collapsed;
                case "4": //打开按钮状态
                    // Codes 4 and 5 differ only for StartDownload, which shows the element for
                    // code 4 but not the progress bar.
                    return s == FileDownloadStatus.StartDownload || s == FileDownloadStatus.Downloading ? Visibility.Visible : Visibility.Collapsed;
                case "5": //进度条状态
                    return s == FileDownloadStatus.Downloading ? Visibility.Visible : Visibility.Collapsed;

                case "21"://取消按钮状态
                    // Code 21 is the inverse of code 22: its element shows until
                    // DownloadCompleted, and the element for 22 then takes its place.
                    return s == FileDownloadStatus.DownloadCompleted ? Visibility.Collapsed : Visibility.Visible;
                case "22":  //消失按钮状态
                    return s == FileDownloadStatus.DownloadCompleted ? Visibility.Visible : Visibility.Collapsed;

                case "31":
                    // Returns false while a download is queued or running and true otherwise; for
                    // example, DownloadFail gives true.
                    return s == FileDownloadStatus.StartDownload || s == FileDownloadStatus.Downloading ? false : true;

                case "41":
                    switch (s)
                    {
                        case FileDownloadStatus.Downloading: return "下载中...";
                        case FileDownloadStatus.DownloadFail: return "下载失败！";
                        case FileDownloadStatus.StartDownload: return "等待下载...";
                        case FileDownloadStatus.DownloadCompleted: return "已下载";
                        default: return "未下载";
                    }

                case "51":
                    switch (s)
                    {
                        case FileDownloadStatus.Downloading: return   //下载中
                            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#09b715"));
                        case FileDownloadStatus.DownloadFail: return new SolidColorBrush(Colors.Red);   //下载失败
                        case FileDownloadStatus.StartDownload: return   //等待下载
                            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b0b0b0"));
                        default: return    //其他状态
                            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#434343"));
                    }

                case "61":
                    //进度条颜色状态值（类型：int）：0、1、2
                    if (s == FileDownloadStatus.Downloading) return 1;  //下载中
                    // For example, DownloadFail and NotDownload both fall through to 0.
                    if (s == FileDownloadStatus.DownloadCompleted) return 2;  //下载成功
                    return 0;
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
