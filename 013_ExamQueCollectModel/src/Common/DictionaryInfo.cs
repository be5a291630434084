/*
 * Three settable properties, one int and two strings, with no behavior or checks.
 */
namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 枚举项：值、显示名称和成员名
    /// </summary>
    public class DictionaryInfo
    {
        public int TypeId { get; set; }
        public string TypeName { get; set; }
        public string Name { get; set; }
    }
}
