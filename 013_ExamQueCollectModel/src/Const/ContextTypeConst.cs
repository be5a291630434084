namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Display labels for the educational context of a question. Some constant names differ from
    /// their text, so match on the value, not the name; PrimaryOne, PrimaryTwo and Secondary each
    /// name one specific grade.
    /// </summary>
    class ContextTypeConst
    {
        /// <summary>
        /// 幼儿
        /// </summary>
        public const string Child="幼儿教育";
        /// <summary>
        /// 初等教育（小学一年级）
        /// </summary>
        public const string PrimaryOne = "初等教育（小学一年级）";
        /// <summary>
        /// 初等教育（小学二年级）
        /// </summary>
        public const string PrimaryTwo="初等教育（小学二年级）";
        /// <summary>
        /// 中等教育（初中一年级）
        /// </summary>
        public const string Secondary="中等教育（初中一年级）";
        /// <summary>
        /// 中等职业教育
        /// </summary>
        public const string SecondaryVocation = "中等职业教育";
        /// <summary>
        /// 高等职业教育
        /// </summary>
        public const string HigherVocation = "高等职业教育";
        /// <summary>
        /// 高等教育（大、专）
        /// </summary>
        public const string Specialty = "专科教育";
        /// <summary>
        /// 高等教育（本科）
        /// </summary>
        public const string Undergraduate="本科教育";
        /// <summary>
        /// 高等教育（研究生硕士）
        /// </summary>
        public const string Master="硕士教育";
        /// <summary>
        /// 继续教育
        /// </summary>
        public const string Continuing="继续教育";
    }
}
