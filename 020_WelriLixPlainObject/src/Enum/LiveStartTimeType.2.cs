namespace WelriLix.PlainObject.Enum
{
	public enum LiveStartTimeType
	{
		/// <summary>
		/// 现在
		/// </summary>
		Now = 1,
		/// <summary>
		/// 30分钟
		/// </summary>
		Minute30 = 2,
		/// <summary>
		/// 60分钟
		/// </summary>
		Minute60 = 3,
		/// <summary>
		/// 自定义
		/// </summary>
		Custom = 4,
        /// <summary>
        /// 5分钟
        /// </summary>
        Minute5 = 5,
        /// <summary>
        /// 10分钟
        /// </summary>
        Minute10 = 6
    }
}
