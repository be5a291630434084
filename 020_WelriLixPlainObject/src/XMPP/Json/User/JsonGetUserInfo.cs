namespace WelriLix.PlainObject.XMPP.Json.User
{
    using System.Collections.Generic;

    /// <summary>
    /// 获取人员信息/在线状态/机构关系的请求
    /// </summary>
    public class JsonGetUserInfo
    {
        public JsonGetUserInfo()
        {
            userNoList = new List<string>();
        }

        /// <summary>
        /// 用户账号
        /// </summary>
        public List<string> userNoList { get; set; }

        /// <summary>
        /// 按账号查询
        /// </summary>
        public bool isUserNo { get; set; }

        /// <summary>
        /// 单位代码
        /// </summary>
        public string code { get; set; }
    }
}
