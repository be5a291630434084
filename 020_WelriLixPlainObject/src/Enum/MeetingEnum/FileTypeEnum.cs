namespace WelriLix.PlainObject.Enum.MeetingEnum
{
    /// <summary>
    /// Values are positional, from Excel at 0 to other at 9. ToString yields these exact names,
    /// mixed case included, so renaming one changes any text built from it.
    /// </summary>
    public enum FileTypeEnum
    {
        /// <summary>
        /// 表格类型
        /// </summary>
        Excel,
        /// <summary>
        /// 图片类型
        /// </summary>
        jpg,
        /// <summary>
        /// 声音类型
        /// </summary>
        music,
        /// <summary>
        /// PDF类型
        /// </summary>
        pdf,
        /// <summary>
        /// PPT类型
        /// </summary>
        ppt,
        /// <summary>
        /// 压缩文件类型
        /// </summary>
        rar,
        /// <summary>
        /// 文本类型
        /// </summary>
        txt,
        /// <summary>
        /// 视频类型
        /// </summary>
        video,
        /// <summary>
        /// WORD类型
        /// </summary>
        world,
        /// <summary>
        /// 其他类型
        /// </summary>
        other
    }
}
