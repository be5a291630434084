namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Three-step difficulty labels. Low and Medium share their text with InteractivityLevelConst,
    /// so a bare string cannot tell the two apart.
    /// </summary>
    internal class DifficultyLevelConst
    {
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
    }
}
