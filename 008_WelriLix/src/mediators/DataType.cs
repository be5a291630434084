namespace WelriLix.mediators
{
    /// <summary>
    /// 搜索结果的数据类型
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// 聊天消息
        /// </summary>
        Chat
    }
}
