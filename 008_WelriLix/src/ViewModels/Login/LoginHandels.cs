using WelriLix.PlainObject.Enum;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// 服务器地址设置完成：isSet 为 false 表示地址未改，loginWay 为打开设置页前的登录方式
    /// </summary>
    public delegate void ServerAddressSetCompletedHandel(bool isSet, LoginWay? loginWay);

    /// <summary>
    /// 验证码输入完成：isCompleted 为 false 表示取消
    /// </summary>
    public delegate void ValidCodeCompletedHandel(bool isCompleted);
}
