namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Numbers are explicit and not in declaration order; ThirdServerVisit is 22 yet comes before
    /// 20. New keys must avoid 1 to 4, 19 to 25 and 100.
    /// </summary>
    public enum AddressKeyEnum
    {
        /// <summary>
        /// 通讯服务端的地址
        /// </summary>
        MessengerForChat = 1,

        /// <summary>
        /// 通讯服务端的地址
        /// </summary>
        MessengerForFile = 2,
        /// <summary>
        /// V8云平台的地址
        /// </summary>
        V8Clound = 3,

        /// <summary>
        /// 第三方服务器地址
        /// </summary>
        ThirdServer = 4,

        /// <summary>
        /// 资源上传工具
        /// </summary>
        ResourceUploadTool = 19,

        /// <summary>
        /// 第三方服务器访问地址
        /// </summary>
        ThirdServerVisit = 22,

        /// <summary>
        /// 获取访问token
        /// </summary>
        V8_Get_Access_Token = 20,

        /// <summary>
        /// 跳转界面获取url
        /// </summary>
        V8_JUMP_PAGE = 21,

        /// <summary>
        /// 跳转界面获取url
        /// </summary>
        V8_MsgCenter = 23,

        V8_Backlog = 24,

        V8_Backlog_Jump = 25,

        /// <summary>
        /// OA内部首页
        /// </summary>
        Home = 100,
        /// <summary>
        /// v8应用中心菜单地址
        /// </summary>
        V8CenterMenuUrl
    }
}
