namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Five-step interactivity labels. Low, Medium and High repeat text from DifficultyLevelConst,
    /// so these values are ambiguous without knowing which class they came from.
    /// </summary>
    internal class InteractivityLevelConst
    {
        /// <summary>
        /// 很低
        /// </summary>
        public const string VeryLow="很低";
        /// <summary>
        /// 低
        /// </summary>
        public const string Low="低";
        /// <summary>
        /// 中
        /// </summary>
        public const string Medium="中";
        /// <summary>
        /// 高
        /// </summary>
        public const string High="高";
        /// <summary>
        /// 很高
        /// </summary>
        public const string VeryHigh="很高";
    }
}
