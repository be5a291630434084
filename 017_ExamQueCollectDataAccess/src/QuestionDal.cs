using Dos.ORM;
using ExamQueCollect.DataAccess.Common;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace ExamQueCollect.DataAccess
{
    /// <summary>
    /// Data access for the Question table, holding both original questions and sub-questions.
    /// </summary>
    public static class QuestionDal
    {
        public static void Insert(params QuestionInfo[] infos)
        {
            Common.Db.Insert(infos);
        }

        /// <summary>
        /// Replaces the sub-questions of a question and updates the question itself in one
        /// transaction.
        /// </summary>
        public static void Update(QuestionInfo info)
        {
            lock (Common.Db.LockContext)
            {
                var dbTrans = Common.Db.Context.BeginTransaction();
                // Old sub-questions are removed first, so calling again with the same children
                // leaves no duplicates.
                dbTrans.Delete<QuestionInfo>(m => m.ParentId == info.Id);
                // When the list is null the existing sub-questions are still deleted and none are
                // added.
                if (info.ChildQuestionInfos!=null)
                {
                    foreach (var chilQuestion in info.ChildQuestionInfos)
                    {
                        QuestionInfo questionInfo = (QuestionInfo)chilQuestion;
                        dbTrans.Insert(questionInfo.GetFields(), questionInfo.GetValues());
                    }
                }
                dbTrans.UpdateAll(info,m=>m.Id==info.Id);

                dbTrans.Commit();
                dbTrans.Close();
            }
        }

        public static void Clear()
        {
            lock (Common.Db.LockContext)
            {
                Common.Db.Context.DeleteAll<QuestionInfo>();
            }
        }
        public static IEnumerable<QuestionInfo> GetQuestion()
        {
            lock (Common.Db.LockContext)
            {
                return Common.Db.Context.From<QuestionInfo>().ToList();
            }
        }

        /// <summary>
        /// Only original questions still Uploading or Completed are marked Error; sub-questions
        /// keep their status.
        /// </summary>
        public static void UpdateQuestionErrorStatus()
        {
            lock (Common.Db.LockContext)
            {
                Common.Db.Context.Update<QuestionInfo>(m => m.QuestionStatus, QuestionUploadStatus.Error
                                    , m => m.QuestionStatus.In(QuestionUploadStatus.Uploading, QuestionUploadStatus.Completed) && m.ChildType==ChildType.Origin);
            }
        }

        /// <summary>
        /// Moves the listed questions to another course or chapter and marks them Modified so they
        /// are uploaded again.
        /// </summary>
        public static void UpdateQuestionChapter(ChapterChangedParam param)
        {
            // Only the fields set here are written by the update; the other columns keep their
            // values.
            QuestionInfo questionInfo=new QuestionInfo();
            questionInfo.ItemType = param.TreeNodeInfo.NodeItemType;
            questionInfo.ItemTypeId = param.TreeNodeInfo.NodeItemTypeId;
            questionInfo.QuestionStatus = QuestionUploadStatus.Modified;
            lock (Common.Db.LockContext)
            {
                Common.Db.Context.Update(questionInfo, ChildQuestion._.Id.In(param.QuestionIds.ToList()));
            }

        }
    }
}
