namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Load is 0, so an unset value reads as a load error. Values run from 0 to 5.
    /// </summary>
    public enum VideoErrorType
    {
        /// <summary>
        /// 装载错误
        /// </summary>
        Load = 0,
        /// <summary>
        /// 没有视频插件
        /// </summary>
        VideoNoPlug = 1,
        /// <summary>
        /// 视频链接丢失中断错误
        /// </summary>
        VideoLostAndError = 2,
        /// <summary>
        /// 视频播放停止
        /// </summary>
        VideoStopped=3,
        /// <summary>
        /// RTMP服务器错误
        /// </summary>
        RTMPServerError=4,
        /// <summary>
        /// PC硬件条件不满足
        /// </summary>
        PCConditionError=5,
        /// <summary>
        /// 没有错误，画面正常
        /// </summary>
        NoError=6,
        /// <summary>
        /// 拉流播放失败
        /// </summary>
        PlayError=7
    }
}
