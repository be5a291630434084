namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Labels for education level, from kindergarten to doctorate. Undergraduate and Master share
    /// member names with ContextTypeConst but hold different text, so values from the two classes
    /// must not be mixed.
    /// </summary>
    internal class EducationLevelConst
    {
        /// <summary>
        /// 幼儿园
        /// </summary>
        public const string Kindergarten="幼儿园";
        /// <summary>
        /// 小学
        /// </summary>
        public const string PrimarySchool="小学";
        /// <summary>
        /// 初中
        /// </summary>
        public const string JuniorMiddleSchool="初中";
        /// <summary>
        /// 普通高中
        /// </summary>
        public const string CommonHighSchool="普通高中";
        /// <summary>
        /// 职业高中
        /// </summary>
        public const string VocationalHighSchool="职业高中";
        /// <summary>
        /// 中专
        /// </summary>
        public const string SecondarySpecializedSchool="中专";
        /// <summary>
        /// 高职
        /// </summary>
        public const string VocationalSchool="高职";
        /// <summary>
        /// 本科
        /// </summary>
        public const string Undergraduate="本科";
        /// <summary>
        /// 硕士
        /// </summary>
        public const string Master="硕士";
        /// <summary>
        /// 博士
        /// </summary>
        public const string Doctor="博士";
    }
}
