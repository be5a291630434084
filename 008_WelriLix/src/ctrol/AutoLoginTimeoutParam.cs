using System;

namespace WelriLix.ctrol
{
    /// <summary>
    /// 检查自动登录是否过期：Time 为服务器时间，接收者置 IsTimeout
    /// </summary>
    public class AutoLoginTimeoutParam
    {
        public DateTime? Time { get; set; }

        public bool IsTimeout { get; set; }
    }
}
