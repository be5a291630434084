/*
 * Uploads a SCORM course together with all of its knowledge points. It loads the course row and
 * then the knowledge-point rows tied to the same id, and offers every existing SCO folder to the
 * base upload pipeline as one item. After the bytes are sent, each knowledge point's metadata is
 * posted through UploadServer.UploadKnowledgeCompleted, sharing the single file-key map. The
 * course metadata is posted last. dtLos and _rowScorm are filled during enumeration and read in
 * UploadFileCompleted, so the order of those two calls matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Reloader.Common;
using Reloader.DAL;
using Reloader.JsonModel;
using Reloader.Model;

namespace Reloader.Service
{
    /// <summary>
    /// Scorm课件上传
    /// </summary>
    public class UploadScorm : UploadServerBase
    {
        #region 字段

        /// <summary>
        ///  Scorm包数据实例
        /// </summary>
        private readonly dLMS_SCORM_COURSE dScorm = new dLMS_SCORM_COURSE();

        /// <summary>
        /// 知识点数据管理对象
        /// </summary>
        private readonly dLMS_SCORM_KNOWLEAGE _dLo = new dLMS_SCORM_KNOWLEAGE();

        /// <summary>
        ///  Scorm包行记录
        /// </summary>
        private DataRow _rowScorm;

        /// <summary>
        /// Scorm包对应的知识点集合
        /// </summary>
        private DataTable dtLos=null;
        #endregion

        protected override IEnumerable<string> GetUplaodFiles(int uploadId)
        {
            var dtScorm = dScorm.SelectByLocalId(uploadId);
            if (dtScorm.Rows.Count > 0)
            {
                _rowScorm = dtScorm.Rows[0];
                _sourceName = dtScorm.Rows[0]["TITLE"].ToString();
                // The upload key is taken from the LOCAL_THUMB_PICTURE_PATH column. The base class
                // uses it to name the server-side process and the temp folder.
                _uploadKey = dtScorm.Rows[0]["LOCAL_THUMB_PICTURE_PATH"].ToString();
            }
            // This runs before the first yield, so it already fires during the base class's Any()
            // check.
            OnUploadProgressChanged(0, "开始上传" + SourceTypeName + "《" + _sourceName + "》");

            // Filled here and read later in UploadFileCompleted, which depends on this enumeration
            // having run.
            dtLos = _dLo.SelectByScormId(uploadId);
            if (dtLos.Rows.Count <= 0)
            {
                // With no knowledge points the sequence is empty. The base class then moves to the
                // next id without posting any course metadata.
                yield break;
            }

            //遍历所有结点的Sco文件夹目录
            foreach (DataRow dr in dtLos.Rows)
            {
                var localPath = dr["LOCAL_SCO_PATH"].ToString();
                // Missing folders are skipped silently. If none of them exists, the sequence is
                // empty, with the same effect as having no rows.
                if (!Directory.Exists(localPath))
                {
                    continue;
                }
                yield return localPath;
            }
        }

        protected override string SourceTypeName
        {
            get { return "Scorm课件"; }
        }

        /// <summary>
        /// Both steps report 90%. number and scoCount form the "(n/total)" suffix of the message.
        /// </summary>
        private void ProcessStr(string name, int type, int number, int scoCount)
        {
            switch (type)
            {
                case 1:
                    OnUploadProgressChanged(90, string.Format("上传知识点“" + name + "”元数据到LMS（" + number + "/" + scoCount + "）"));
                    break;
                case 2:
                    OnUploadProgressChanged(90, string.Format("上传知识点“" + name + "”文件目录结构数据到FS（" + number + "/" + scoCount + "）"));
                    break;
            }
        }
        protected override void UploadFileCompleted(Dictionary<string, string> dictFiles)
        {
            // 上传Scorm对应的知识点
            if (dtLos.Rows.Count > 0)
            {
                int scoCount = dtLos.Rows.Count;
                int number = 0;
                foreach (DataRow dr in dtLos.Rows)
                {
                    number = number + 1;
                    // The lambda captures the variable number, not a copy, so it reports whatever
                    // value number holds when the callback runs. For example, with three rows a
                    // callback made during the second call shows "(2/3)".
                    UploadServer.UploadKnowledgeCompleted(dr, dictFiles, (string name, int type) => this.ProcessStr(name, type, number, scoCount));
                }
            }
 

            //最后上传Scorm包，以包含课件目录
            OnUploadProgressChanged(95, "上传" + SourceTypeName + "《" + _sourceName + "》的元数据到LMS");
         

            // The course is posted only after every knowledge point, so its JSON can include the
            // courseware directory.
            var json = UploadServer.GetJsonScormLms(_rowScorm);
            var result = ServiceV8Helper.UploadScormToLms(json);
            // A non-null result counts as success. It is stored as the LMS return id before the
            // status is set. Otherwise the exception is turned into UploadError by the base class.
            if (result.result != null)
            {
                dScorm.CourseInfo_UpdateLmsReturnId(_uploadId, result.result);
                dScorm.CourseInfo_UpdateStatusById(_uploadId);
            }
            else
            {
                throw new System.Exception("上传" + SourceTypeName + "《" + _sourceName + "》的元数据到LMS失败,原因:\r\n" + result.message);
            }
        }


    }
}
