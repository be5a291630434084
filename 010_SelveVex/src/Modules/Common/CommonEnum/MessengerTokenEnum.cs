namespace SelveVex.Modules.Common.CommonEnum
{
    /// <summary>
    /// 图片查看的消息标识
    /// </summary>
    public enum MessengerTokenEnum
    {
        /// <summary>
        /// 缩放比例变化（ScaleMessageParam）
        /// </summary>
        ScaleMessageParam,

        /// <summary>
        /// 显示实际大小
        /// </summary>
        ImageActualSize,
    }
}
