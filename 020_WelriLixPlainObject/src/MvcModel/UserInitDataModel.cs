namespace WelriLix.PlainObject.MvcModel
{
    using System.Collections.Generic;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 登录后的初始化数据
    /// </summary>
    public class UserInitDataModel
    {
        /// <summary>
        /// 讨论组最大人数
        /// </summary>
        public int DisgroupMaxUserCount { get; set; }

        /// <summary>
        /// 群最大人数
        /// </summary>
        public int GroupMaxUserCount { get; set; }

        /// <summary>
        /// 可创建讨论组数
        /// </summary>
        public int MaxDiscussCanCreate { get; set; }

        /// <summary>
        /// 可创建群数
        /// </summary>
        public int MaxGroupCanCreate { get; set; }

        /// <summary>
        /// 组织机构更新方式
        /// </summary>
        public OrgUpdateType OrgUpdateType { get; set; }

        /// <summary>
        /// 权限列表
        /// </summary>
        public List<string> RightList { get; set; }

        /// <summary>
        /// 服务器时间
        /// </summary>
        public System.DateTime? ServerTime { get; set; }

        /// <summary>
        /// 服务器下发的地址列表
        /// </summary>
        public List<UserInitAddress> AddressList { get; set; }
    }

    /// <summary>
    /// 初始化数据中的一个地址（Key 见 AddressKeyEnum）
    /// </summary>
    public class UserInitAddress
    {
        public int Key { get; set; }

        public string Server { get; set; }
    }
}
