/*
 * Colours a meeting by its status: the value, as a MeetingStatus name or number, is parsed and
 * mapped to one of three Color properties set on the converter instance, then returned as a new
 * SolidColorBrush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using WelriLix.PlainObject.Meeting;

namespace WelriLix.mvc.Common.Converter
{
    public class MeetingStatusConverter : IValueConverter
    {
        /// <summary>
        /// An unset colour stays default(Color), which is transparent black, so each colour should
        /// be set where the converter is declared.
        /// </summary>
        public Color NotStartedMeetingColor { get; set; }  //未开始

        public Color OnMeetingColor { get; set; }  //正在进行

        public Color EndMeetingColor { get; set; }  //已结束

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value throws here, and so does text that names no MeetingStatus member.
            MeetingStatus status = (MeetingStatus)Enum.Parse(typeof(MeetingStatus), value.ToString());
            Color bgColor;
            switch (status)
            {
                case MeetingStatus.Running:  //会议正在进行中
                    bgColor = OnMeetingColor;
                    break;
                case MeetingStatus.NoStart:   //未开始
                    bgColor = NotStartedMeetingColor;
                    break;
                // End and every unlisted status share EndMeetingColor; only Running and NoStart
                // get their own colours.
                case MeetingStatus.End:       //已经结束
                    bgColor = EndMeetingColor;
                    break;
                default:                   //其他状态
                    bgColor = EndMeetingColor;
                    break;
            }
            return new SolidColorBrush(bgColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
