using System.ComponentModel;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 题型，值即Question表QuestionType列：1单选 2多选 3填空 4判断 5简答 6组合；All只用于筛选。
    /// The callers name the same types under three sets of names; each extra name is an alias of
    /// the same value, so every caller works on the one stored code.
    /// </summary>
    public enum QuestionType
    {
        [Description("所有题型")]
        All = 0,

        [Description("单选题")]
        Single = 1,
        [Description("单选题")]
        SingleChoiceQuestion = Single,

        [Description("多选题")]
        Multi = 2,
        [Description("多选题")]
        MultiChoiceQuestion = Multi,

        [Description("填空题")]
        FillBlank = 3,
        [Description("填空题")]
        Fill = FillBlank,
        [Description("填空题")]
        CompletionQuestion = FillBlank,

        [Description("判断题")]
        TrueOrFalse = 4,
        [Description("判断题")]
        Judge = TrueOrFalse,
        [Description("判断题")]
        ReadQuestion = TrueOrFalse,

        [Description("简答题")]
        ShortAnswer = 5,
        [Description("简答题")]
        ListenQuestion = ShortAnswer,

        [Description("组合题")]
        Hybrid = 6,
        [Description("组合题")]
        ComplicatedChoiceQuestion = Hybrid,
        [Description("组合题")]
        WriteQuestion = Hybrid
    }
}
