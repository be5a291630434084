/*
 * Uploads a local file as an ordinary single-file upload through SingleFile, then posts the new
 * file's id, name, size and type to the file/operate/appendix endpoint with the main fileId as a
 * query parameter, and reports the outcome as true or false. The logger, log switch, request URL,
 * headers and unauthorized handler are all taken from the FileService given to the constructor;
 * Dispose only drops that reference.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using CommonJson;
using QuaneVan.Models;
using QuaneVan.Models.Json;

namespace QuaneVan.Service
{
    /// <summary>
    /// 附属文件：上传附件后关联到主文件
    /// </summary>
    internal class AppendixFile : FileServiceBase, IDisposable
    {
        private FileService _fileService;

        public AppendixFile(FileService fileService)
        {
            _fileService = fileService;
            this.Logger = fileService.Logger;
            this.IsOutputLog = fileService.IsOutputLog;
        }

        /// <summary>
        /// 上传附属文件，并关联到fileId
        /// </summary>
        public async Task<bool> UploadAppendixFile(string fileId, AppendixFileInfo appendixFileInfo)
        {
            try
            {
                // GetFilePath is an optional async callback; without one the path stays null, so
                // the check below logs and returns false before any upload.
                var filePath = appendixFileInfo.GetFilePath == null ? null : await appendixFileInfo.GetFilePath().ConfigureAwait(false);
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                {
                    WriteLog("附属文件不存在：" + filePath);
                    return false;
                }
                var fileInfo = new FileInfo(filePath);
                var single = new SingleFile { UploadFileInfo = fileInfo };
                var upload = await single.FileUpload(filePath, _fileService, null, UploadFileType.Normal).ConfigureAwait(false);
                if (!upload.result)
                {
                    return false;
                }
                var reqObj = new JsonRequestAppendixFileInfo
                {
                    FileId = upload.fileId,
                    FileName = fileInfo.Name,
                    FileSize = fileInfo.Length,
                    AppendixType = appendixFileInfo.Type
                };
                // The URL is passed as a callback that resolves the endpoint and appends the main
                // fileId, while the body carries the attachment's own new id.
                var result = await HttpHelper.PostJosn<Json_RequestBaseInfo<bool>>(
                    async () => HttpHelper.ConvertHttpUrl(await _fileService.GetRequestUrl("file/operate/appendix").ConfigureAwait(false), new Hashtable { { "fileId", fileId } }),
                    reqObj.JsonSerializeObject(), _fileService.HeadersPars, _fileService.GetRequestUnauthorizedFunc()).ConfigureAwait(false);
                if (HttpHelper.CheckResponse(result))
                {
                    return true;
                }
                WriteLog("附属文件关联失败：" + result?.Status);
            }
            catch (Exception ex)
            {
                // Any exception from the callback, the upload or the request is logged and ends in
                // false instead of reaching the caller.
                WriteLog(ex.ToString());
            }
            return false;
        }

        public void Dispose()
        {
            _fileService = null;
        }
    }
}
