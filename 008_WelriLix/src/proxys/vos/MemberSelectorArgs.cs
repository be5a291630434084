using System.Collections.Generic;

namespace WelriLix.proxys.vos
{
    /// <summary>
    /// 群/讨论组成员变更参数（"_groupMemberChanged_iq" 的通知体）
    /// </summary>
    public class MemberSelectorArgs
    {
        /// <summary>
        /// 群Id，新建时为空
        /// </summary>
        public string groupId;

        /// <summary>
        /// 成员
        /// </summary>
        public List<string> member;

        /// <summary>
        /// 创建成功后打开窗口
        /// </summary>
        public bool isOpenWindowAffterCreateOK;

        /// <summary>
        /// 名称
        /// </summary>
        public string naturalName;

        /// <summary>
        /// 是否为群（否则为讨论组）
        /// </summary>
        public bool isGroup;
    }
}
