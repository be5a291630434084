/*
 * Converts choice answers between option indexes and letter strings, in both directions.
 */
using System.Collections.Generic;
using System.Linq;

namespace ExamQueCollect.Common.Common
{
    /// <summary>
    /// 选择题答案：选项序号0、1、2…对应字母A、B、C…，多选答案为字母连写，如"ACD"
    /// </summary>
    public class AnswerSelectHelper
    {
        /// <summary>
        /// 选项名称，0得"A"
        /// </summary>
        public static string GetAnswerName(int index)
        {
            return ((char)('A' + index)).ToString();
        }

        /// <summary>
        /// 单选答案的选项序号，没有答案时为-1
        /// </summary>
        public static int GetAnswerIndex(string answer)
        {
            // Uses the first letter only: "CA" gives 2, while null, "" or "12" give -1.
            return GetMultiAnswerIndex(answer).DefaultIfEmpty(-1).First();
        }

        /// <summary>
        /// 多选答案的选项序号，按答案中的顺序，非字母的字符略过
        /// </summary>
        public static IEnumerable<int> GetMultiAnswerIndex(string answer)
        {
            if (string.IsNullOrEmpty(answer))
                return new List<int>();
            // Upper-cases first and keeps order and repeats: "c,a" and "CA" both give {2,0}, and
            // anything outside A to Z is dropped.
            return answer.ToUpperInvariant()
                .Where(c => c >= 'A' && c <= 'Z')
                .Select(c => c - 'A')
                .ToList();
        }

        /// <summary>
        /// 多选答案，序号按从小到大连写，如{0,2}得"AC"
        /// </summary>
        public static string GetMultiAnswerName(IEnumerable<int> indexs)
        {
            // Sorting makes {2,0} give "AC"; repeats are kept, so {0,0} gives "AA".
            return string.Concat(indexs.OrderBy(i => i).Select(GetAnswerName));
        }
    }
}
