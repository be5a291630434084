using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelriLix.Common.Receive;
using WelriLix.proxys.vos;

namespace WelriLix.proxys
{
    /// <summary>
    /// 更新通讯录，对象类
    /// </summary>
    public class UpdateOrganDate
    {
        /// <summary>
        /// 通讯录显示数据
        /// </summary>
        public ObservableCollection<PropertyNodeItem> ItemList { get; set; }
        /// <summary>
        /// 通讯录数据（key:area）
        /// </summary>
        public Dictionary<string, PropertyNodeItem> DicNodes { get; set; }
        /// <summary>
        /// 责任部门、专业组织、非专业组织
        /// </summary>
        public List<PropertyNodeItem> NodeItems { get; set; }
        /// <summary>
        /// 记录的好友信息
        /// </summary>
        public List<User> LstUser { get; set; }
        /// <summary>
        /// 组织机构
        /// </summary>
        public List<Org> LstOrg { get; set; }
        /// <summary>
        /// 组织-用户对应关系
        /// </summary>
        public List<Rel> LstRel { get; set; }
        /// <summary>
        /// 是否已更新
        /// </summary>
        public bool IsUpdate { get; set; }
    }
}
