/*
 * Maps one usersetting row: a named parameter and its text value for one user, with a description.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 用户参数设置（usersetting表）
    /// </summary>
    public class userSettingModel
    {
        public Int32 id { get; set; }

        public String UserNo { get; set; }

        public String ParameterName { get; set; }

        public String ParameterValue { get; set; }

        public String Description { get; set; }
    }
}
