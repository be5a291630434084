namespace WelriLix.PlainObject.XMPP.Json.Group
{
    /// <summary>
    /// 退出群（也用于只带群名的请求）
    /// </summary>
    public class JsonExitGroup
    {
        /// <summary>
        /// 群名
        /// </summary>
        public string groupName { get; set; }
    }
}
