/*
 * Holds one person's record as the server sends it, every field a settable property so a JSON
 * deserializer can fill it by name. Birth and join dates stay unparsed strings, while createTime
 * is a long and ordId a double.
 */
namespace WelriLix.PlainObject.XMPP.Json.User
{
    /// <summary>
    /// 服务器返回的人员信息
    /// </summary>
    public class JsonUserInfo
    {
        public double ordId { get; set; }

        public string userNo { get; set; }

        public string userName { get; set; }

        public string gender { get; set; }

        public string dayOfBirth { get; set; }

        public string telephone { get; set; }

        public string email { get; set; }

        public string post { get; set; }

        public string joinTime { get; set; }

        public string headUrl { get; set; }

        public string signature { get; set; }

        public int userType { get; set; }

        public long createTime { get; set; }

        public int removeTag { get; set; }
    }
}
