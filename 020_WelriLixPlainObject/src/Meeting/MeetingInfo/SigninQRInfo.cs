/*
 * Pairs a meeting's id and subject with its QR text; it has no JsonProperty names, so any
 * serialization uses the C# member names.
 */
namespace WelriLix.PlainObject.Meeting.MeetingInfo
{
    /// <summary>
    /// 会议签到二维码：所属会议及二维码内容
    /// </summary>
    public class SigninQRInfo
    {
        public string MeetingId { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// 二维码内容（签到扫的会议标识）
        /// </summary>
        public string QRContent { get; set; }
    }
}
