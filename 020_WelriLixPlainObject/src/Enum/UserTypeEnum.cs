namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Starts at 1, so a default 0 matches no user type.
    /// </summary>
    public enum UserTypeEnum
    {
        /// <summary>
        /// 普通人
        /// </summary>
        Common=1,
        /// <summary>
        /// 学生用户
        /// </summary>
        Student=2
    }
}
