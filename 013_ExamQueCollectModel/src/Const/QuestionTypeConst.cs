namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Question type labels. All is a filter choice covering every type and is not a type a
    /// question can have.
    /// </summary>
    public class QuestionTypeConst
    {
        /// <summary>
        /// 单选题
        /// </summary>
        public const string SingleSelect="单选题";
        /// <summary>
        /// 多选题
        /// </summary>
        public const string MultiSelect="多选题";
        /// <summary>
        /// 填空题
        /// </summary>
        public const string FillBlank="填空题";
        /// <summary>
        /// 判断题
        /// </summary>
        public const string TrueOrFalse="判断题";
        /// <summary>
        /// 简答题
        /// </summary>
        public const string ShortAnswer="简答题";
        /// <summary>
        /// 组合题
        /// </summary>
        public const string Combination="组合题";
        /// <summary>
        /// 所有
        /// </summary>
        public const string All="所有题型";
    }
}
