/*
 * Picks an icon for a meeting file type given as a member name or number: the value is parsed into
 * FileTypeEnum, world, txt and ppt keep an empty BitmapImage, and Excel and every other member get
 * the Excel image.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using WelriLix.PlainObject.Enum;
using MeetingEnum = WelriLix.PlainObject.Enum.MeetingEnum;

namespace WelriLix.mvc.Common.Converter
{
    public class FileTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value also returns this empty BitmapImage, which has no source.
            var retImage = new BitmapImage();
            if (value != null)
            {
                // Enum.Parse throws on text that names no member, so such a value fails the
                // conversion instead of reaching the default case.
                switch ((MeetingEnum.FileTypeEnum)Enum.Parse(typeof(MeetingEnum.FileTypeEnum), value.ToString()))
                {
                    case MeetingEnum.FileTypeEnum.world:
                    case MeetingEnum.FileTypeEnum.txt:
                    case MeetingEnum.FileTypeEnum.ppt:
                        break;
                    case MeetingEnum.FileTypeEnum.Excel:
                        // The pack URI loads Excel.png from the resources of the WelriLix.Theme
                        // assembly, so that assembly must be available at run time.
                        retImage = new BitmapImage(new Uri("Pack://application:,,,/WelriLix.Theme;component/Default/Images/Meeting/Excel.png", UriKind.RelativeOrAbsolute));
                        break;
                    default:
                        retImage = new BitmapImage(new Uri("Pack://application:,,,/WelriLix.Theme;component/Default/Images/Meeting/Excel.png", UriKind.RelativeOrAbsolute));
                        break;
                }
            }
            return retImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
