namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// 参数名称
    /// </summary>
    public class ParamNameConst
    {
        #region 构造方法
        /// <summary>
        /// Instances hold nothing, since every member is static.
        /// </summary>
        public ParamNameConst()
        {
        }
        #endregion

        /// <summary>
        /// 适用地域
        /// </summary>
        public static string SuitableArea = "SuitableArea";
        /// <summary>
        /// 最终学历
        /// </summary>
        public static string SuitableEducation = "SuitableEducation";
        /// <summary>
        /// 学校类型
        /// </summary>
        public static string SuitableSchoolType = "SuitableSchoolType";
        /// <summary>
        /// 题型
        /// </summary>
        public static string QuestionType = "QuestionType";
        /// <summary>
        /// 难易程度
        /// </summary>
        public static string DifficultyLevel = "DifficultyLevel";
        /// <summary>
        /// 浏览器cookie名称
        /// </summary>
        public static string CookieName = "CookieName";
        /// <summary>
        /// SessionID
        /// </summary>
        public static string SessionId = "SessionId";
    }
}
