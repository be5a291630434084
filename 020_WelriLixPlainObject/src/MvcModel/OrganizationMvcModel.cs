/*
 * Bundles organizations, users and their relations with the server time. The constructor gives
 * each list an empty instance, so callers can add to or iterate them without null checks unless a
 * setter later puts null there.
 */
namespace WelriLix.PlainObject.MvcModel
{
    using System.Collections.Generic;

    /// <summary>
    /// 组织机构数据
    /// </summary>
    public class OrganizationMvcModel
    {
        public OrganizationMvcModel()
        {
            LstOrgan = new List<OrganMvcModel>();
            LstUser = new List<UserInfoMvcModel>();
            LstRelative = new List<RelativeMvcModel>();
        }

        /// <summary>
        /// 服务器时间
        /// </summary>
        public string ServerTime { get; set; }

        public List<OrganMvcModel> LstOrgan { get; set; }

        public List<UserInfoMvcModel> LstUser { get; set; }

        public List<RelativeMvcModel> LstRelative { get; set; }
    }
}
