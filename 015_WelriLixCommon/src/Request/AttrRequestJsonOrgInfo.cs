/*
 * Wraps one long server time in a backing field; it reads zero until set.
 */
namespace WelriLix.Common.Request
{
    /// <summary>
    /// Json转换生成实体对象--组织机构信息参数
    /// </summary>
    public class AttrRequestJsonOrgInfo
    {
        private long _servertime;

        public long servertime
        {
            get { return _servertime; }
            set { _servertime = value; }
        }

    }
}
