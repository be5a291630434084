namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 聊天解析类型
    /// </summary>
    public enum MessageParserType
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 文本消息
        /// </summary>
        Text = 1,
        /// <summary>
        /// 表情
        /// </summary>
        Face = 2,
        /// <summary>
        /// 图片
        /// </summary>
        Image = 3,
        /// <summary>
        /// 换行
        /// </summary>
        NewLine = 4,
        /// <summary>
        /// 连接
        /// </summary>
        Url = 5,
        /// <summary>
        /// 文件
        /// </summary>
        File = 6,
        /// <summary>
        /// 抖动
        /// </summary>
        Shake = 7,
        /// <summary>
        /// AT
        /// </summary>
        Amark = 8,
        /// <summary>
        /// 音频
        /// </summary>
        Voice = 9,
        /// <summary>
        /// Values are explicit and contiguous from 0 to 12, so new parser kinds should take 13
        /// onward and existing numbers keep their meaning.
        /// </summary>
        FileReceipt = 10,
        /// <summary>
        /// 在线文件
        /// </summary>
        OnLineFile = 11,
        /// <summary>
        /// 视频信息
        /// </summary>
        Video = 12,
    }
}
