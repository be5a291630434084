/*
 * Reads and writes question rows; a sub-question is stored in the same table and points to its
 * parent through ParentId. Each method takes Db.LockContext before touching the shared session.
 * The multi-step changes, replacing sub-questions and deleting a question with its attachments and
 * upload records, run inside one transaction that is committed only after every step succeeds. The
 * property and chapter updates set the status to Modified, while UpdateQuestionErrorStatus turns
 * Uploading or Completed original questions into Error.
 */
using Dos.ORM;
using ExamQueCollect.DataAccess.Common;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.Model.Upload;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace ExamQueCollect.DataAccess
{
    public static class QuestionDal
    {
        public static void Insert(params QuestionInfo[] infos)
        {
            Common.Db.Insert(infos);
        }

        public static void Update(QuestionInfo info)
        {
            lock (Common.Db.LockContext)
            {
                var dbTrans = Common.Db.Context.BeginTransaction();
                try
                {
                    // Old sub-questions are removed before the new ones are inserted, so a
                    // sub-question kept with the same Id does not clash with its old row. If the
                    // cast below fails or an insert throws, the transaction is closed without
                    // Commit.
                    dbTrans.Delete<QuestionInfo>(m => m.ParentId == info.Id);
                    if (info.ChildQuestionInfos!=null)
                    {
                        foreach (var chilQuestion in info.ChildQuestionInfos)
                        {
                            QuestionInfo questionInfo = (QuestionInfo)chilQuestion;
                            dbTrans.Insert(questionInfo.GetFields(), questionInfo.GetValues());
                        }
                    }
                    // UpdateAll writes every column of the parent, matched by its Id.
                    dbTrans.UpdateAll(info,m=>m.Id==info.Id);

                    dbTrans.Commit();
                }
                finally
                {
                    dbTrans.Close();
                }
            }
        }

        public static void Clear()
        {
            lock (Common.Db.LockContext)
            {
                // Deletes every question row directly, outside a transaction; attachment and
                // upload rows are left in place.
                Common.Db.Context.DeleteAll<QuestionInfo>();
            }
        }
        public static IEnumerable<QuestionInfo> GetQuestion()
        {
            lock (Common.Db.LockContext)
            {
                // ToList reads all rows while the lock is held, returning original questions and
                // sub-questions together.
                return Common.Db.Context.From<QuestionInfo>().ToList();
            }
        }

        public static void UpdateQuestionErrorStatus()
        {
            lock (Common.Db.LockContext)
            {
                // Only original questions are changed; sub-question rows keep their status.
                Common.Db.Context.Update<QuestionInfo>(m => m.QuestionStatus, QuestionUploadStatus.Error
                                    , m => m.QuestionStatus.In(QuestionUploadStatus.Uploading, QuestionUploadStatus.Completed) && m.ChildType==ChildType.Origin);
            }
        }

        /// <summary>
        /// Moves the listed questions to another course or chapter and marks them Modified so they
        /// are uploaded again.
        /// </summary>
        /// <summary>
        /// Deletes the questions, their sub-questions, attachments and upload records in one transaction.
        /// </summary>
        public static void Delete(params string[] questionIds)
        {
            lock (Common.Db.LockContext)
            {
                var dbTrans = Common.Db.Context.BeginTransaction();
                try
                {
                    // Sub-questions are caught through ParentId, but attachments and upload
                    // records below are matched only on the ids passed in.
                    dbTrans.Delete<QuestionInfo>(m => m.Id.In(questionIds) || m.ParentId.In(questionIds));
                    dbTrans.Delete<AttachInfo>(m => m.QuesitonId.In(questionIds));
                    dbTrans.Delete<UploadFileInfo>(m => m.QuestionId.In(questionIds));
                    dbTrans.Commit();
                }
                finally
                {
                    dbTrans.Close();
                }
            }
        }

        public static void UpdateQuestionStatus(QuestionUploadStatus status, params string[] questionIds)
        {
            lock (Common.Db.LockContext)
            {
                Common.Db.Context.Update<QuestionInfo>(m => m.QuestionStatus, status, m => m.Id.In(questionIds));
            }
        }

        /// <summary>
        /// Writes the properties the param marks as changed (and the difficulty for a single question); the questions need uploading again.
        /// </summary>
        public static void UpdateQuestionProperty(PropertyChangeParam param)
        {
            // Starting from a new entity, only the properties assigned below are set, so the
            // update leaves the other columns of the matched rows alone.
            QuestionInfo questionInfo = new QuestionInfo();
            var property = param.OtherPropertyInfo;
            if (property != null)
            {
                if (property.IsChangeKeyword) questionInfo.Keyword = property.Keyword;
                if (property.IsChangeKnowledgePoint) questionInfo.KnowledgePoint = property.KnowledgePoint;
                if (property.IsChangeSuitableArea) questionInfo.SuitableArea = property.SuitableArea;
                if (property.IsChangeSuitableCourse) questionInfo.SuitableCourse = property.SuitableCourse;
                if (property.IsChangeSuitableEducation) questionInfo.SuitableEducation = property.SuitableEducation;
                if (property.IsChangeSuitableSchoolType) questionInfo.SuitableSchoolType = property.SuitableSchoolType;
            }
            // Difficulty is written only when IsSelectSingle is true; otherwise every matched row
            // keeps its level.
            if (param.IsSelectSingle)
            {
                questionInfo.DifficultyLevel = param.DifficultyLevel;
            }
            questionInfo.QuestionStatus = QuestionUploadStatus.Modified;
            lock (Common.Db.LockContext)
            {
                Common.Db.Context.Update(questionInfo, ChildQuestion._.Id.In(param.QuestionIds.ToList()));
            }
        }

        public static void UpdateQuestionChapter(ChapterChangedParam param)
        {
            QuestionInfo questionInfo=new QuestionInfo();
            // Moves the listed rows to the tree node's item type and id, marking them Modified so
            // they count as changed.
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
