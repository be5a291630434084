namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 视频错误类型
    /// </summary>
    public enum VideoErrorType
    {
        /// <summary>
        /// 触发视频关联操作
        /// </summary>
        Load = 0,
        /// <summary>
        /// 未安装浏览器插件
        /// </summary>
        VideoNoPlug = 1,
        /// <summary>
        /// 浏览器插件版本过低
        /// </summary>
        VideoLostAndError = 2,
        // 视频已停止播放
        VideoStopped = 3,
        // RTMP服务器异常
        RTMPServerError = 4,
        // PC端连接异常
        PCConditionError = 5,
    }
}
