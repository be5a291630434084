using System;

/// <summary>
/// Holds one saved login. ToString returns UserName so a list of saved logins displays by name.
/// IsSave and IsAuto are strings, not booleans.
/// </summary>
public class LoginUserData
{
    /// <summary>
    /// 用户名
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// 返回登录显示用户名
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return UserName;
    }

    /// <summary>
    /// 用户编号
    /// </summary>
    public string UserNo { get; set; }
    /// <summary>
    /// 是否保存密码
    /// </summary>
    public string IsSave { get; set; }
    /// <summary>
    /// 是否自动登录
    /// </summary>
    public string IsAuto { get; set; }
    /// <summary>
    /// 密码
    /// </summary>
    public string Password { get; set; }
    /// <summary>
    /// 用户相关本地数据保存目录
    /// </summary>
    public string UserDataPath { get; set; }

    /// <summary>
    /// 用户注册时间，由服务器提供
    /// </summary>
    public System.DateTime RegisterTime { get; set; }

    public string LongToken { get; set; }
}
