/*
 * Maps one userInfo row. It mirrors UserInfoMvcModel field for field, but ordId is an Int32 here
 * where that class uses a double, so copying needs an explicit cast that drops any fraction.
 * removeTag is an Int32 here where that class uses a bool.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 用户（userInfo表）
    /// </summary>
    public class userInfoModel
    {
        public Int32 id { get; set; }

        public Int32 ordId { get; set; }

        public String userNo { get; set; }

        public String userName { get; set; }

        public String password { get; set; }

        public String gender { get; set; }

        public String dayOfBirth { get; set; }

        public String telephone { get; set; }

        public String email { get; set; }

        public String post { get; set; }

        public String joinTime { get; set; }

        public String headUrl { get; set; }

        public String sigature { get; set; }

        public Int32 userType { get; set; }

        public Int64 createTime { get; set; }

        public Int64 modifyTime { get; set; }

        public Int32 removeTag { get; set; }
    }
}
