namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    /// <summary>
    /// 屏幕共享项信息
    /// </summary>
    public class ScreenCaptureInfo
    {
        /// <summary>
        /// 界面显示类型（0：话筒，1：窗口）
        /// </summary>
        public int index { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 设备对象
        /// </summary>
        public ManageLiteAV.TRTCScreenCaptureSourceInfo SourseInfo { get; set; }
    }
}
