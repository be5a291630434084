namespace AlreRa
{
    /// <summary>
    /// 客户端专属事件名
    /// </summary>
    internal enum ClientEvents
    {
        /// <summary>
        /// 客户端崩溃
        /// </summary>
        ClientCrash,
    }
}
