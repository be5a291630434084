/*
 * Uploads one knowledge-point courseware item. It reads the item's row by local id, offers its SCO
 * folder to the base upload pipeline, and then delegates the metadata and directory-structure
 * posts to UploadServer.UploadKnowledgeCompleted. That helper reports each of its steps back
 * through ProcessStr, which maps them to progress values. The row saved during enumeration,
 * _rowKnowledge, is what UploadFileCompleted passes on, so the base class must have enumerated the
 * paths first.
 */
using System.Collections.Generic;
using System.Data;
using Reloader.Common;
using Reloader.DAL;
using Reloader.JsonModel;
using Reloader.Model;

namespace Reloader.Service
{
    /// <summary>
    /// 知识点课件上传
    /// </summary>
    public class UploadKnowledge : UploadServerBase
    {
        /// <summary>
        /// 知识点数据管理对象
        /// </summary>
        private readonly dLMS_SCORM_KNOWLEAGE _dLo = new dLMS_SCORM_KNOWLEAGE();

        /// <summary>
        ///  知识点行记录
        /// </summary>
        private DataRow _rowKnowledge;

        protected override IEnumerable<string> GetUplaodFiles(int uploadId)
        {
            var dtLos = _dLo.SelectByLocalId(uploadId);
            // Only the first matching row is used. With no rows the sequence is empty, and the
            // base class skips straight to the next queued id.
            if (dtLos.Rows.Count > 0)
            {
                _rowKnowledge = dtLos.Rows[0];
                _sourceName = dtLos.Rows[0]["TITLE"].ToString();
                // The local id becomes the upload key, which names both the server-side upload
                // process and the local temp folder.
                _uploadKey = dtLos.Rows[0]["LOCAL_ID"].ToString();

                var localPath = dtLos.Rows[0]["LOCAL_SCO_PATH"].ToString();
                yield return localPath;

            }
            // Reached when enumeration continues past the path, or at once when no row matched.
            OnUploadProgressChanged(0, "开始上传" + SourceTypeName + "“" + _sourceName + "”的文件");
        }

        protected override string SourceTypeName
        {
            get { return "知识点"; }
        }

        /// <summary>
        /// 处理字符串
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        private void ProcessStr(string name, int type)
        {
            // Type 1 marks the LMS metadata step at 90% and type 2 marks the FS directory step at
            // 95%. Any other type reports nothing.
            switch (type)
            {
                case 1:
                    OnUploadProgressChanged(90, string.Format("上传" + SourceTypeName + "“" + name + "”元数据到LMS"));
                    break;
                case 2:
                    OnUploadProgressChanged(95, string.Format("上传" + SourceTypeName + "“" + name + "”文件目录结构数据到FS"));
                    break;
            }
        }
        protected override void UploadFileCompleted(Dictionary<string, string> dictFiles)
        {
            // Any exception from the helper propagates to the base class, which reports
            // UploadError and does not start the next id.
            UploadServer.UploadKnowledgeCompleted(_rowKnowledge, dictFiles, ProcessStr);
            OnUploadStatusChanged(_uploadId, true);
        }

    }
}
