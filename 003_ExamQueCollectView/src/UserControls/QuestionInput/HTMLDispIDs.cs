/*
 * Dispatch identifier constants for MSHTML selection-object members, numbered upward from the
 * normal base of 1000.
 */
namespace ExamQueCollect.View.UserControls.QuestionInput
{
    internal sealed class HTMLDispIDs
    {
        // Normal DISPIDs
        public const int DispidNormalFirst = 1000;
        /// <summary>
        /// This shares the value 1000 with DispidNormalFirst, so the four selection-object members
        /// follow at 1001 to 1004.
        /// </summary>
        public const int DispidSelectobj = 1000;
        public const int DispidIhtmlselectionobjectCreaterange = 1001;
        public const int DispidIhtmlselectionobjectEmpty = 1002;
        public const int DispidIhtmlselectionobjectClear = 1003;
        public const int DispidIhtmlselectionobjectType = 1004;
    }
}
