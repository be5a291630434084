namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Labels for the intended end-user role. Every value is a distinct string, so a label maps
    /// back to exactly one role.
    /// </summary>
    internal class IntendedEndUserRoleConst
    {
        /// <summary>
        /// 教师
        /// </summary>
        public const string Teacher="教师";
        /// <summary>
        /// 作者
        /// </summary>
        public const string Author="作者";
        /// <summary>
        /// 学习者
        /// </summary>
        public const string Learner="学习者";
        /// <summary>
        /// 管理者
        /// </summary>
        public const string Manager="管理者";
    }
}
