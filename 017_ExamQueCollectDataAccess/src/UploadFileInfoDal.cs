using ExamQueCollect.DataAccess.Common;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Upload;
using System.Data.Common;

namespace ExamQueCollect.DataAccess
{
    /// <summary>
    /// Data access for the UploadFile table of files waiting for upload.
    /// </summary>
    public static class UploadFileInfoDal
    {
        public static void Insert(params UploadFileInfo[] infos)
        {
            Common.Db.Insert(infos);
        }
    }
}
