using System.Collections.Generic;

namespace WelriLix.Common.Receive
{
    /// <summary>
    /// The limits are strings and have to be parsed before any comparison.
    /// </summary>
    public class JsonUserInitialData
    {
        /// <summary>
        /// 开放群最大人数
        /// </summary>
        public string group_max_user { get; set; }

        /// <summary>
        /// 讨论组最大人数
        /// </summary>
        public string disgroup_max_user { get; set; }

        /// <summary>
        /// 组织机构更新类型，update-全量更新-清空相关表重新建表；append 增量更新-不清空相关表。有这个字段时采取动作，没有这个字段时不改变本地数据。
        /// </summary>
        public string org_update_type { get; set; }

        /// <summary>
        /// 一个用户限制创建的讨论组最大数量
        /// </summary>
        public string max_disdisgroup_can_create { get; set; }
        /// <summary>
        /// 一个用户限制创建的开放群最大数量
        /// </summary>
        public string max_group_can_create { get; set; }
        /// <summary>
        /// Rights come in as a list of strings. Checks go by whether an entry is present.
        /// </summary>
        public List<string> rightList { get; set; }
    }

    /// <summary>
    /// ordId is an int here but a double in User, so a fractional sort position will fail to read
    /// here.
    /// </summary>
    public class JsonUserinfoData
    {
        /// <summary>
        /// 排序
        /// </summary>
        public int ordId { get; set; }

        /// <summary>
        /// 用户账号
        /// </summary>
        public string userNo { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string gender { get; set; }

        /// <summary>
        /// 出生日期
        /// </summary>
        public string dayOfBirth { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string telephone { get; set; }

        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// 职称
        /// </summary>
        public string post { get; set; }

        /// <summary>
        /// 加入工作时间
        /// </summary>
        public string joinTime { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string headUrl { get; set; }

        /// <summary>
        /// 个性签名
        /// </summary>
        public string signature { get; set; }

        /// <summary>
        /// 用户类型
        /// </summary>
        public int userType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long createTime { get; set; }

        /// <summary>
        /// 移除标志，         ：0（默认）
        /// </summary>
        public int removeTag { get; set; }
    }
}
