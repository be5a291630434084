namespace WelriLix.PlainObject.XMPP
{
    using System;

    /// <summary>
    /// 登录IM服务器的用户信息
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// 用户号（XMPP用户名）
        /// </summary>
        public String UserName { get; set; }

        public String PassWord { get; set; }

        /// <summary>
        /// 登录时输入的账号
        /// </summary>
        public String LoginName { get; set; }

        public String UserNickName { get; set; }

        /// <summary>
        /// 用户名@服务器
        /// </summary>
        public String UserJID { get; set; }

        /// <summary>
        /// 是否记住密码
        /// </summary>
        public Boolean? IsSave { get; set; }

        /// <summary>
        /// 是否自动登录
        /// </summary>
        public Boolean? IsAuto { get; set; }
    }
}
