using System;

namespace Reloader.Model
{
    /// <summary>
    /// A saved login (the User table) and the logged-in user (M_ID, M_Name, M_Cookie).
    /// </summary>
    public class User
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string UserPassWord { get; set; }
        public int IsAutoLogin { get; set; }
        public DateTime LoginDate { get; set; }
        public string ServerUrl { get; set; }
        public string UserCookie { get; set; }

        public string M_ID { get; set; }
        public string M_Name { get; set; }
        public string M_Cookie { get; set; }
    }
}
