/*
 * Maps the JSON reply of an account check onto properties through Newtonsoft.Json names, so wire
 * keys such as "passId" and "updateUrl" differ from the C# names. TypeCode and TypeDes say whether
 * the account may log in directly. Per the comments below, codes 2, 3 and 4 send the user to the
 * password change page at UpdatePwdUrl.
 */
using System;
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
   public class JsonAccountCheckResultInfo
    {
       /// <summary>
       /// 云朵帐号
       /// </summary>
       [JsonProperty(PropertyName = "userId")]
        public string UserId
        {
            get;
            set;
        }
       /// <summary>
       /// 登录密码
       /// </summary>
       [JsonProperty(PropertyName = "passId")]
       public string Password
       {
           get;
           set;
       }
       /// <summary>
       /// Sip帐号
       /// 不需要考虑，用于视频聊天的账号识别
       /// </summary>
       [JsonProperty(PropertyName = "smeUserId")]
       public string SmeUserId
       {
           get;
           set;
       }
       /// <summary>
       /// 用户类型
       /// 不需要考虑，用于区别呼叫中心的帐号
       /// </summary>
       [JsonProperty(PropertyName = "userType")]
       public int UserType
       {
           // An int, so a reply without "userType" leaves it at 0.
           get;
           set;
       }
       /// <summary>
       /// 响应类型编号
       /// 识别帐号类型
       /// 
       /// 
       /// 2，3，4需要进入密码修改界面
       /// 
       /// </summary>
       [JsonProperty(PropertyName = "typeCode")]
       public int? TypeCode
       {
           // Nullable, so a missing "typeCode" stays null rather than 0, and callers must treat
           // null apart from code 1.
           get;
           set;
       }
       /// <summary>
       /// 类型描述
       /// 
       /// 1 可直接登录
       /// 2 该账户的初始密码已超期限制无法登录，请更改密码
       /// 3 账户已锁定，请更改密码
       /// 4该账户的密码已超期限制无法登录，请更改密码
       /// 
       /// </summary>
       [JsonProperty(PropertyName = "typeDes")]
       public string TypeDes
       {
           get;
           set;
       }
       /// <summary>
       /// 密码修改界面的URL
       /// </summary>
       [JsonProperty(PropertyName = "updateUrl")]
       public string UpdatePwdUrl
       {
           get;
           set;
       }
       /// <summary>
       /// 当前的Im帐号
       /// </summary>
       [JsonProperty(PropertyName = "imId")]
       public string ImId
       {
           get;
           set;
       }
    }
}
