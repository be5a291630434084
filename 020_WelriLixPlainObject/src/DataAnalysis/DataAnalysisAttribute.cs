/*
 * Attribute placed on enum members to attach an analytics key and a display name, as on
 * ThirdMessageType and the Analysis enums. The constructor stores both strings exactly as given.
 */
using System;

namespace WelriLix.PlainObject.DataAnalysis
{
    /// <summary>
    ///特性：用于标记枚举
    ///如果枚举上没有添加该特性，则枚举对大数据统计无用
    /// </summary>
    public class DataAnalysisAttribute : System.Attribute
    {
        /// <summary>
        /// 埋点Key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 统计名称
        /// </summary>
        public string Value { get; set; }

        public DataAnalysisAttribute(string key, string val)
        {
            this.Key = key;
            this.Value = val;
        }
    }
}
