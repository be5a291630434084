/*
 * Uploads one course website. It reads the site's row by local id and offers the site's root
 * folder to the base upload pipeline. After the files are sent, it posts the site metadata to the
 * LMS with the file key of the entry page. The id that the LMS returns is then used to send the
 * folder structure to FS. The row kept in _rowWebsite during enumeration is what
 * UploadFileCompleted reads, and either failed post throws so that the base class reports an
 * upload error.
 */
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
    /// 课程网站上传
    /// </summary>
    public class UploadWebsite : UploadServerBase
    {
        /// <summary>
        /// 课程网站数据管理对象
        /// </summary>
        private readonly dLMS_RESOURCE_WEBSITE dWeb = new dLMS_RESOURCE_WEBSITE();
 
        /// <summary>
        /// 课程网站实体记录
        /// </summary>
        private DataRow _rowWebsite;

        protected override IEnumerable<string> GetUplaodFiles(int uploadId)
        {
            var dtScorm = dWeb.SelectByLocalId(uploadId);
            // Only the first matching row is used. With no rows the sequence is empty, and the
            // base class moves on to the next id.
            if (dtScorm.Rows.Count > 0)
            {
                _rowWebsite = dtScorm.Rows[0];
                _sourceName = dtScorm.Rows[0]["TITLE"].ToString();
                _uploadKey = dtScorm.Rows[0]["LOCAL_ID"].ToString();

                var localPath = dtScorm.Rows[0]["LOCAL_WEBSITE_PATH"].ToString();
                yield return localPath;

            }
            OnUploadProgressChanged(0, "开始上传" + SourceTypeName + "“" + _sourceName + "”的文件");
        }

        protected override string SourceTypeName
        {
            get { return "课程网站"; }
        }

        protected override void UploadFileCompleted(Dictionary<string, string> dictFiles)
        {
            var rootPath = _rowWebsite["LOCAL_WEBSITE_PATH"].ToString();
            // If the local site folder no longer exists, both posts are skipped, but the
            // status-changed event below still fires.
            if (Directory.Exists(rootPath))
            {
                string key = string.Empty;
                // The entry path is joined to the root, so a root of D:\site with an entry of
                // index.html looks up D:\site\index.html in the key map.
                var pageUrl = Path.Combine(rootPath, _rowWebsite["ENTRY_PATH"].ToString());
                // The key stays empty when the entry page is missing locally or has no uploaded
                // key, and it is passed on unchanged.
                if (File.Exists(pageUrl))
                {
                    if (dictFiles.ContainsKey(pageUrl))
                    {
                        key = dictFiles[pageUrl];
                    }
                }
                OnUploadProgressChanged(90, string.Format("上传" + SourceTypeName + "“" + _sourceName + "”元数据到LMS"));

                var json = ServiceV8Helper.UploadWebSiteToLms(UploadServer.GetJsonWebSiteLms(_rowWebsite, key));

                string lmsid = string.Empty;
                if (json.status == 0)
                {
                    // On success the message field carries the LMS id. It is stored locally and
                    // reused for the FS step below.
                    lmsid = json.message;
                    dWeb.UpdateLmsReturnId(lmsid, _uploadId);
                }
                else
                {
                    throw new System.Exception("上传" + SourceTypeName + "“" + _sourceName + "”元数据到LMS失败,原因：\r\n" + json.message);
                }
              
                OnUploadProgressChanged(95, string.Format("上传" + SourceTypeName + "“" + _sourceName + "”文件目录结构数据到FS"));
                string vt = UploadServer.UploadLoToFs(rootPath, dictFiles, _uploadId, lmsid);
                // The string "0" is the only value treated as success here. Anything else throws,
                // and the base class reports that as UploadError.
                if (vt == "0")
                {
                    dWeb.UpdateStatusById(_uploadId);
                }
                else
                {
                    throw new System.Exception("上传" + SourceTypeName + "“" + _sourceName + "”文件目录结构数据到FS失败");
                }
            }
            OnUploadStatusChanged(_uploadId, true);
        }
    }
}
