namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Language labels. Other is the catch-all choice. Member English holds "英语" while its summary
    /// reads "英文", so anything that matches on text must use the constant's value.
    /// </summary>
    internal class LanguageTypeConst
    {
        /// <summary>
        /// 中文
        /// </summary>
        public const string Chinese="中文";
        /// <summary>
        /// 英文
        /// </summary>
        public const string English="英语";
        /// <summary>
        /// 法语
        /// </summary>
        public const string French="法语";
        /// <summary>
        /// 日语
        /// </summary>
        public const string Japanese="日语";
        /// <summary>
        /// 德语
        /// </summary>
        public const string German="德语";
        /// <summary>
        /// 俄语
        /// </summary>
        public const string Russian="俄语";
        /// <summary>
        /// 西班牙语
        /// </summary>
        public const string Spanish="西班牙语";
        /// <summary>
        /// 葡萄牙语
        /// </summary>
        public const string Portuguese="葡萄牙语";
        /// <summary>
        /// 韩语
        /// </summary>
        public const string Korean="韩语";
        /// <summary>
        /// 其他
        /// </summary>
        public const string Other="其他";
    }
}
