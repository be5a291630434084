/*
 * Carries one user's profile in the MVC layer. It has the same fields as the local userInfoModel
 * row but typed differently: OrdId is a double here and an int there, and RemoveTag is a bool here
 * and an int there. CreateTime and ModifyTime are whole numbers, not DateTime values.
 */
namespace WelriLix.PlainObject.MvcModel
{
    /// <summary>
    /// 人员
    /// </summary>
    public class UserInfoMvcModel
    {
        public int Id { get; set; }

        public double OrdId { get; set; }

        public string UserNo { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Gender { get; set; }

        public string DayOfBirth { get; set; }

        public string Telephone { get; set; }

        public string Email { get; set; }

        public string Post { get; set; }

        public string JoinTime { get; set; }

        public string HeadUrl { get; set; }

        /// <summary>
        /// 个性签名
        /// </summary>
        public string Sigature { get; set; }

        public int UserType { get; set; }

        public long CreateTime { get; set; }

        public long ModifyTime { get; set; }

        public bool RemoveTag { get; set; }
    }
}
