/*
 * Describes the login response as three nested data contracts: the outer message and status, a
 * result wrapper, and the user detail that holds the token. Reaching the token takes
 * result.loginInfo.token, so a key missing from the JSON leaves that level null and callers may
 * need a null check at each step.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Reloader.JsonModel
{
    /// <summary>
    /// 登陆返回值
    /// </summary>
    [DataContract]
    public class Json_LoginResult
    {
        /// <summary>
        /// 消息
        /// </summary>
        [DataMember]
        public string message { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public string status { get; set; }

        /// <summary>
        /// 结果：主要为token
        /// </summary>
        [DataMember]
        public LoginInfo result { get; set; }      

    }
    /// <summary>
    /// Mirrors the JSON level between result and the user detail; its single member maps to the
    /// loginInfo key.
    /// </summary>
    [DataContract]
    public class LoginInfo
    {
        [DataMember]
        public LoginInfoDetail loginInfo { get; set; }
    }

    /// <summary>
    /// User details; every member is a string except specialIdList, which takes a JSON array of
    /// strings.
    /// </summary>
    [DataContract]
    public class LoginInfoDetail
    {
        [DataMember]
        public string userId { get; set; }
        [DataMember]
        public string userName { get; set; }
        [DataMember]
        public string userType { get; set; }
        [DataMember]
        public string userNum { get; set; }
        [DataMember]
        public string token { get; set; }
        /// <summary>
        /// A missing key leaves this list null rather than empty.
        /// </summary>
        [DataMember]
        public List<string> specialIdList { get; set; }
        [DataMember]
        public string source { get; set; }
        [DataMember]
        public string companyCode { get; set; }
        [DataMember]
        public string storage { get; set; }

    }
}
