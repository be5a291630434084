namespace WelriLix.proxys
{
    /// <summary>
    /// 程序状态代理：登录成功后注册一次
    /// </summary>
    public class AppStatusManagerProxy : ProxyBase
    {
        public AppStatusManagerProxy() : base(null)
        {
        }

        protected override void Init()
        {
        }
    }
}
