namespace WelriLix.PlainObject.Login
{

    /// <summary>
    /// 扫描状态
    /// </summary>
    public enum ScanCodeStatus
    {
        /// <summary>
        /// 加载中
        /// </summary>
        Loading = 0,
        /// <summary>
        /// 加载失败
        /// </summary>
        LoadingError = 1,
        /// <summary>
        /// 加载成功
        /// </summary>
        LoadingSuccess = 2,
        /// <summary>
        /// 二维码失效
        /// </summary>
        InValid = 3,
        /// <summary>
        /// 扫描成功
        /// </summary>
        ScanSuccess = 4,
        /// <summary>
        /// 手机端拒绝登录
        /// </summary>
        RejectedLogin = 5
    }

}
