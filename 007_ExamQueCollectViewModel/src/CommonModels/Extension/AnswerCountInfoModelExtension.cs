/*
 * Supplies the display text and the fixed list of option counts used by AnswerCountInfoModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExamQueCollect.ViewModel.CommonModels.Extension
{
    /// <summary>
    /// AnswerCountInfoModel模型的扩展类
    /// </summary>
    static class AnswerCountInfoModelExtension
    {
        /// <summary>
        /// 得到显示的名字
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static string GetName(this AnswerCountInfoModel model)
        {
            // Count 4 gives "4个选项"; the text is rebuilt from the current Count on each call.
            return string.Format("{0}个选项", model.Count);
        }
        /// <summary>
        /// 获取所有选项的个数
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<AnswerCountInfoModel> GetModels()
        {
            // Yields counts 3 through 9, seven models in all, lazily; each enumeration creates new
            // instances.
            for (int i = 3; i < 10; i++)
            {
                yield return CreateAnswerCountInfoModel(i);
            }
        }
        private static AnswerCountInfoModel CreateAnswerCountInfoModel(int count)
        {
            return new AnswerCountInfoModel()
            {
                Count=count
            };
        }
    }
}
