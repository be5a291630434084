/*
 * Shares the plumbing for file-transfer services: requesting an upload signature, batch-saving and
 * batch-deleting files on the platform, optional logging, and building the accessDomain query
 * parameter. Each network helper posts JSON through HttpHelper.PostJosn, using the FileService's
 * URL builder, headers and unauthorized callback. On a null service, empty input, a failed
 * response check or any exception, the helper logs the cause and returns a neutral value
 * (default(T) or false) instead of throwing.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CommonJson;
using QuaneVan.Models;
using QuaneVan.Models.Json;

namespace QuaneVan.Service
{
    public class FileServiceBase
    {
        /// <summary>
        /// Off by default, so WriteLog stays silent until a caller turns it on.
        /// </summary>
        public bool IsOutputLog { get; set; } = false;

        public Action<string> Logger { get; set; }

        internal FileInfo UploadFileInfo { get; set; }

        /// <summary>
        /// 传出: partialNumber文件块编号，partialActualSize当前块文件大小
        /// </summary>
        public Action<int, long> Progress { get; set; }

        #region 控制运行

        /// <summary>
        /// 取消文件传送
        /// </summary>
        internal bool IsCancel { get; set; }

        #endregion

        /// <summary>
        /// Returns the server's signature payload, or default(T) when the service is null, the file
        /// does not exist, the check fails or anything throws. Failures go to LogAction, not
        /// WriteLog, so they are reported even when IsOutputLog is false.
        /// </summary>
        protected async Task<T> UploadFileSign<T>(string filePath, FileService fileService, FileInfo fileInfo, Action<string> LogAction, UploadFileType fileType, int partialNumber = 0)
        {
            if (fileService == null || !File.Exists(filePath))
            {
                return default(T);
            }
            try
            {
                // The URL is passed as a delegate and is only resolved when PostJosn calls it. A
                // partialNumber of 0 selects the single upload endpoint, and any other value
                // selects the multipart one.
                Func<Task<string>> funcUrl = () => fileService.GetRequestUrl(partialNumber == 0 ? "file/sign/upload" : "file/sign/multipart-upload");
                // Name and size are taken from a FileInfo built from filePath, and the Signature
                // is an MD5 of the file contents computed by HttpHelper.
                fileInfo = new FileInfo(filePath);
                Json_RequestFileSign requestSign = new Json_RequestFileSign()
                {
                    Expires = HttpHelper.FileUploadAgeing,
                    FileName = fileInfo.Name,
                    FileSize = fileInfo.Length,
                    Signature = await HttpHelper.GetMD5ByMD5CryptoService(filePath).ConfigureAwait(false)
                };
                requestSign.Source = fileService._source;
                // The enum member's name is sent in lower case.
                requestSign.Type = fileType.ToString().ToLower();
                // AppointName is set only when the service carries a non-empty name; otherwise the
                // field stays unset.
                if (!string.IsNullOrEmpty(fileService._fileName))
                {
                    requestSign.AppointName = fileService._fileName;
                }
                // ChunkNumber is set only for multipart signing, which matches the endpoint choice
                // above.
                if (partialNumber != 0)
                {
                    requestSign.ChunkNumber = partialNumber;
                }
                Json_RequestBaseInfo<T> result = await HttpHelper.PostJosn<Json_RequestBaseInfo<T>>(funcUrl, requestSign.JsonSerializeObject(), fileService.HeadersPars, fileService.GetRequestUnauthorizedFunc());
                // Success needs both a passing response check and a non-null Result.
                if (HttpHelper.CheckResponse(result) && result.Result != null)
                {
                    return result.Result;
                }
                else
                {
                    // When no response object came back, the logged status is empty.
                    string status = result != null ? result.Status.ToString() : "";
                    LogAction?.Invoke("文件上传鉴权失败：" + status);
                }
            }
            catch (Exception ex)
            {
                Exception deserializeException = ex;
                LogAction?.Invoke(deserializeException.ToString());
            }
            return default(T);
        }

        /// <summary>
        /// Posts the ids as a JSON array and returns true only when the response check passes.
        /// Failures go through WriteLog, so they are dropped unless IsOutputLog is set.
        /// </summary>
        protected async Task<bool> SaveFileToPlat(FileService fileService, params string[] fileId)
        {
            if (fileService == null || !fileId.Any())
            {
                return false;
            }
            try
            {
                Func<Task<string>> funcUrl = () => fileService.GetRequestUrl("file/operate/batch-save");
                Json_RequestBaseInfo<string> result = await HttpHelper.PostJosn<Json_RequestBaseInfo<string>>(funcUrl, fileId.JsonSerializeObject(), fileService.HeadersPars, fileService.GetRequestUnauthorizedFunc());
                if (HttpHelper.CheckResponse(result))
                {
                    return true;
                }
                else
                {
                    string status = result != null ? result.Status.ToString() : "";
                    WriteLog("保存文件到平台失败：" + status);
                }
            }
            catch (Exception deserializeException)
            {
                WriteLog(deserializeException.ToString());
            }
            return false;
        }
        /// <summary>
        /// Mirrors SaveFileToPlat but calls the batch-delete endpoint.
        /// </summary>
        protected async Task<bool> DeleteFileFromPlat(FileService fileService, params string[] fileIds)
        {
            if (fileService == null || !fileIds.Any())
            {
                return false;
            }
            try
            {
                Func<Task<string>> funcUrl = () => fileService.GetRequestUrl("file/operate/batch-delete");
                Json_RequestBaseInfo<string> result = await HttpHelper.PostJosn<Json_RequestBaseInfo<string>>(funcUrl, fileIds.JsonSerializeObject(), fileService.HeadersPars, fileService.GetRequestUnauthorizedFunc());
                if (HttpHelper.CheckResponse(result))
                {
                    return true;
                }
                else
                {
                    string status = result != null ? result.Status.ToString() : "";
                    WriteLog("删除文件失败：" + status);
                }
            }
            catch (Exception deserializeException)
            {
                WriteLog(deserializeException.ToString());
            }
            return false;
        }

        /// <summary>
        /// A message is written only when IsOutputLog is true and a Logger is assigned.
        /// </summary>
        public void WriteLog(string log)
        {
            if (IsOutputLog)
            {
                Logger?.Invoke(log);
            }
        }
        public NameValueCollection GetBaseQueryPars(FileService service)
        {
            Uri uri = new Uri(service._orgHttpUrl);
            string accessDomainStr = string.Format("{0}://{1}:{2}", uri.Scheme, uri.Host, uri.Port);
            byte[] accessDomainBytes = Encoding.UTF8.GetBytes(accessDomainStr);
            // The scheme, host and port string is Base64-encoded from its UTF-8 bytes and becomes
            // the only entry in the returned collection.
            string accessDomain = Convert.ToBase64String(accessDomainBytes);
            NameValueCollection bibleQueryPars = new NameValueCollection();
            bibleQueryPars.Add("accessDomain", accessDomain);
            return bibleQueryPars;
        }
    }
}
