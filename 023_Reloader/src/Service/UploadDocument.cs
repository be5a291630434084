/*
 * Uploads one document resource. It looks up the record by local id and hands its one local file
 * path to the base upload pipeline. Once the base class has sent all bytes, it posts the
 * document's metadata to the LMS along with a file key from the returned map. The record loaded
 * while the path list is enumerated is kept in _doc and read again in UploadFileCompleted, so
 * enumeration must happen first. A failed LMS post throws, and the base class turns that into an
 * upload error.
 */
using System.Collections.Generic;
using System.Linq;
using Reloader.Common;
using Reloader.DAL;
using Reloader.JsonModel;
using Reloader.Model;

namespace Reloader.Service
{
    /// <summary>
    /// 文档素材上传
    /// </summary>
    public class UploadDocument : UploadServerBase
    {
        /// <summary>
        /// 文档素材数据管理对象
        /// </summary>
        private readonly dLMS_RESOURCE_DOC _docDal = new dLMS_RESOURCE_DOC();

        /// <summary>
        /// 文档素材记录
        /// </summary>
        private LMS_RESOURCE_DOC _doc;

        protected override void UploadFileCompleted(Dictionary<string, string> dictFiles)
        {
            // An empty key map leaves nothing to reference, so the LMS post and the status update
            // are both skipped.
            if (dictFiles == null || !dictFiles.Any())
            {
                return;
            }

            OnUploadProgressChanged(90, string.Format("上传" + SourceTypeName + "“" + _sourceName + "”元数据到LMS"));

            // Only the first entry's value is used as the file key, which fits the single path
            // yielded by GetUplaodFiles.
            var json = ServiceV8Helper.UploadDocumentToLms(UploadServer.GetJsonDocumentLms(dictFiles.First().Value, _doc));
            if (json.status == 0)
            {
                _docDal.UpdateStatusById(_uploadId);
            }
            else
            {

                // The base class catches this in its success handler and raises UploadError
                // instead of starting the next id.
                throw new System.Exception("上传" + SourceTypeName + "“" + _sourceName + "”元数据到LMS失败,原因：\r\n" + json.message);
            }
            OnUploadStatusChanged(_uploadId, true);
        }
        protected override IEnumerable<string> GetUplaodFiles(int uploadId)
        {
            // The iterator body runs only when enumerated, and each enumeration runs it again from
            // the start. The base class's Any() call drives it to the first yield, which sets
            // _sourceName and _uploadKey before the server is queried.
            _doc = _docDal.SelectByLocalId(uploadId);
            if (_doc == null)
            {
                yield break;
            }
            _sourceName = _doc.TITLE;
            _uploadKey = _doc.LOCAL_ID;

            yield return _doc.LOCAL_RESOURCE_PATH;

            // Runs only if the caller enumerates past the single path. If no record matched, the
            // sequence is empty and the base class moves on to the next id.
            OnUploadProgressChanged(0, "开始上传" + SourceTypeName + "“" + _sourceName + "”的文件");
        }
        protected override string SourceTypeName
        {
            get { return "文档素材"; }
        }

        protected override bool GetIsSaveMeta()
        {
            // True is sent as-is with the server config and is passed negated to
            // CreateFileMetaInfos.
            return true;
        }
    }
}
