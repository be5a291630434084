/*
 * Models a stored record of SMS verification sends. PhoneValidCodeRootInfo wraps a root object
 * whose phone list holds, for each phone number, a date string and a send count. Each entry's
 * constructor sets the "@json:Array" marker, so the phone list stays an array even with a single
 * entry.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
    /// <summary>
    /// 相应xml对象
    /// </summary>
    public class PhoneValidCodeRootInfo
    {
        /// <summary>
        /// 根元素对象
        /// </summary>
        [JsonProperty("root")]
        public XmlPhoneValidCodeInfo Root { get; set; }
    }

    /// <summary>
    /// 相应xml对象
    /// </summary>
    public class XmlPhoneValidCodeInfo
    {
        /// <summary>
        /// DefaultValue(0) is the value Newtonsoft compares against when DefaultValueHandling is in
        /// use; an int already defaults to 0.
        /// </summary>
        [JsonProperty("validCount")]
        [System.ComponentModel.DefaultValue(0)]
        public int ValidCount { get; set; }

        [JsonProperty(PropertyName = "phone", ItemIsReference = true)]
        public List<PhoneValidCodeInfo> Phone { get; set; }
    }

    /// <summary>
    /// 手机短信发送次数信息
    /// </summary>
    public class PhoneValidCodeInfo
    {
        #region 构造函数
        public PhoneValidCodeInfo()
        {
            IsArray = "true";
        }
        #endregion

        #region 属性
        /// <summary>
        ///指定json数据转model时，转为数组类型
        /// </summary>
        [JsonProperty("@json:Array")]
        private string IsArray { get; set; }

        [JsonProperty("validDate")]
        public string ValidDate { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Per-phone count, kept separate from the root-level ValidCount above.
        /// </summary>
        [JsonProperty("validCount")]
        public int ValidCount { get; set; }

        #endregion
    }
}
