namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Five-step difficulty labels, finer than DifficultyLevelConst; the two scales share no
    /// values, so converting between them needs an explicit mapping.
    /// </summary>
    class DifficultyTypeConst
    {
        /// <summary>
        /// 很容易
        /// </summary>
        public const string VeryEasy="很容易";
        /// <summary>
        /// 容易
        /// </summary>
        public const string Easy="容易";
        /// <summary>
        /// 中等
        /// </summary>
        public const string Medium="中等";
        /// <summary>
        /// 难
        /// </summary>
        public const string Hard="难";
        /// <summary>
        /// 很难
        /// </summary>
        public const string VeryHard="很难";
    }
}
