namespace UpdateDetection.Model
{
    /// <summary>
    /// UpdateConfig.ini 的 [PreUpdateInfo] 段，属性名即键名
    /// </summary>
    internal class UpdateConfigInfo
    {
        /// <summary>
        /// 云中心地址
        /// </summary>
        public string Address { get; set; }

        public string ProductCode { get; set; }

        public string ProVersionCode { get; set; }

        public string DependProductCode { get; set; }

        public string DependProVersionCode { get; set; }

        /// <summary>
        /// 非强制更新时登录只提醒（true）
        /// </summary>
        public string IsRemine { get; set; }

        /// <summary>
        /// 只提醒的版本号
        /// </summary>
        public string RemineVersion { get; set; }
    }
}
