/*
 * Lists, inserts and updates upload records for question files through Db's shared session and
 * lock; inserts go through Db.Insert as one transaction.
 */
using ExamQueCollect.DataAccess.Common;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Upload;
using System.Collections.Generic;
using System.Data.Common;

namespace ExamQueCollect.DataAccess
{
    public static class UploadFileInfoDal
    {
        public static IEnumerable<UploadFileInfo> GetUploadFile()
        {
            lock (Common.Db.LockContext)
            {
                return Common.Db.Context.From<UploadFileInfo>().ToList();
            }
        }

        /// <summary>
        /// Stores a file's upload status and the id the server gave it.
        /// </summary>
        public static void Update(UploadFileInfo info)
        {
            // Only the two assigned fields are set on this fresh entity, so the row found by
            // FileId keeps its name, size and question id.
            var updateInfo = new UploadFileInfo();
            updateInfo.UploadStatus = info.UploadStatus;
            updateInfo.UploadFileId = info.UploadFileId;
            lock (Common.Db.LockContext)
            {
                Common.Db.Context.Update(updateInfo, UploadFileInfo._.FileId == info.FileId);
            }
        }

        public static void Insert(params UploadFileInfo[] infos)
        {
            Common.Db.Insert(infos);
        }
    }
}
