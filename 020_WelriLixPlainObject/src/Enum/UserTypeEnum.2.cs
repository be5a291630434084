namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 用户类型枚举
    /// </summary>
    public enum UserTypeEnum
    {
        /// <summary>
        /// 普通用户
        /// </summary>
        Common = 1,
        /// <summary>
        /// 学生用户
        /// </summary>
        Student = 2
    }
}
