using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriLix.proxys
{
    public partial class AppInitProxy
    {
        /// <summary>
        /// 服务器下发的用户权限（"1"：群管理）
        /// </summary>
        public List<string> RightList
        {
            get { return _initData == null ? null : _initData.RightList; }
        }

        /// <summary>
        /// 屏蔽消息的用户
        /// </summary>
        public string[] ShieldUsers
        {
            get { return GetIds("ShieldUsers"); }
            set { UpdateParameterValue("ShieldUsers", JsonConvert.SerializeObject(value)); }
        }

        /// <summary>
        /// 屏蔽消息的群
        /// </summary>
        public string[] ShieldGroup
        {
            get { return GetIds("ShieldGroup"); }
            set { UpdateParameterValue("ShieldGroup", JsonConvert.SerializeObject(value)); }
        }

        /// <summary>
        /// 屏蔽消息的讨论组
        /// </summary>
        public string[] ShieldDiscuss
        {
            get { return GetIds("ShieldDiscuss"); }
            set { UpdateParameterValue("ShieldDiscuss", JsonConvert.SerializeObject(value)); }
        }

        private string[] GetIds(string parameterName)
        {
            string value = GetParameterValue(parameterName);
            return string.IsNullOrEmpty(value) ? new string[0] : JsonConvert.DeserializeObject<string[]>(value);
        }
    }
}
