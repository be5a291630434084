/*
 * Main-view data source; its question list comes from whatever IQuestionService is registered in
 * SimpleIoc, looked up on each call.
 */
using System.Collections.Generic;
using ExamQueCollect.IService;
using ExamQueCollect.Model.Common;
using GalaSoft.MvvmLight.Ioc;

namespace ExamQueCollect.Service
{
    /// <summary>
    /// 主界面数据：本地保存的试题
    /// </summary>
    public class MainService : IMainService
    {
        public IEnumerable<QuestionInfo> GetQuestionInfos()
        {
            return SimpleIoc.Default.GetInstance<IQuestionService>().GetQuestions();
        }
    }
}
