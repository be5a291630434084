/*
 * Each platform call is a static method that builds a JSON body, posts it to a fixed method path
 * through the cached client, and maps the reply. The upload-plan and file calls pass the reply
 * through GetResult and throw on any nonzero status. The metadata calls instead hand status and
 * message back and do not throw on a failed status. GetServiceClient rebuilds the cached client
 * whenever the server URL or the user's cookie changes, so the next call after a new login or
 * server change uses the new values.
 */
using System;
using System.Collections.Generic;
using CommonJson;
using Newtonsoft.Json.Linq;
using Reloader.JsonModel;
using Reloader.Model;

namespace Reloader.Common
{
    /// <summary>
    /// The platform (V8) calls of the uploader: the upload plan and its files, and the metadata of
    /// SCORM packages, knowledge points, web sites and documents. All go through one ServiceClient
    /// for CONSTANT.V8ServerUrl and the logged-in user's long token; status 0 is success.
    /// </summary>
    public class ServiceV8Helper
    {
        #region 接口地址
        private const string UploadProcessMethod = "reloader/upload/process.htm";
        private const string UploadConfigMethod = "reloader/upload/config.htm";
        private const string UploadFileMethod = "reloader/upload/file.htm";
        private const string ZipFileMappMethod = "reloader/upload/zip-mapping.htm";
        private const string ScormToLmsMethod = "reloader/lms/scorm/save.htm";
        private const string ScormDeleteMethod = "reloader/lms/scorm/delete.htm";
        private const string LoToLmsMethod = "reloader/lms/knowledge/save.htm";
        private const string LoToFsMethod = "reloader/fs/dir/save.htm";
        private const string WebSiteToLmsMethod = "reloader/lms/website/save.htm";
        private const string DocumentToLmsMethod = "reloader/lms/document/save.htm";
        public const string LoginMethod = "reloader/user/login.htm";
        public const string ResourceTypeMethod = "reloader/base/resource-type.htm";
        public const string MyCourseMethod = "reloader/base/my-course.htm";
        public const string DocumentConfigMethod = "reloader/base/document-config.htm";
        public const string CategoryTreeMethod = "reloader/base/category-tree.htm";
        #endregion

        /// <summary>
        /// Guards the client and the address and token it was built for, so a caller never gets a
        /// client paired with a stale address or token.
        /// </summary>
        private static readonly object _lock = new object();
        private static ServiceClient _serviceClient;
        private static string _clientAddress;
        private static string _clientLongToken;

        /// <summary>
        /// The shared client; a new one is made when the server or the user's long token changed.
        /// </summary>
        public static ServiceClient GetServiceClient()
        {
            lock (_lock)
            {
                string address = (CONSTANT.V8ServerUrl ?? string.Empty).TrimEnd('/');
                // CONSTANT.currentUser must be set before any call; its cookie is the token
                // compared below.
                string longToken = CONSTANT.currentUser.M_Cookie;
                if (_serviceClient == null || _clientAddress != address || _clientLongToken != longToken)
                {
                    _serviceClient = new ServiceClient(address, longToken);
                    _clientAddress = address;
                    _clientLongToken = longToken;
                }
                return _serviceClient;
            }
        }

        private static T Post<T>(string method, object data) where T : Json_ResposeBase, new()
        {
            // The request body is the JsonSerializeObject text of data, and the reply comes back
            // typed as T.
            return GetServiceClient().QueryStrPostJsonWebService<T>(method, data.JsonSerializeObject());
        }

        /// <summary>
        /// The result of a call that must succeed; otherwise the server's message is thrown.
        /// </summary>
        private static T GetResult<T>(Json_ResposeResultBase<T> response) where T : class
        {
            // A nonzero status becomes an exception carrying the server's message, so callers only
            // ever receive results from successful replies.
            if (response.Status != 0)
            {
                throw new Exception(response.Message);
            }
            return response.Result;
        }

        #region 上传文件
        /// <summary>
        /// 获取上传进度：服务端允许的最大字节数、上传计划的文件数(0表示尚无计划)、已收到的与出错的文件
        /// </summary>
        public static UploadFileProcessInfo GetUploadProcess(string key)
        {
            var jobj = new JObject { ["key"] = key };
            return GetResult(Post<Json_ResposeResultBase<UploadFileProcessInfo>>(UploadProcessMethod, jobj));
        }

        /// <summary>
        /// 提交上传计划
        /// </summary>
        public static void UploadConfig(string key, bool isSaveMeta, List<FileMetaConfigInfo> configInfos)
        {
            var jobj = new JObject
            {
                ["key"] = key,
                ["isSaveMeta"] = isSaveMeta,
                ["files"] = JArray.FromObject(configInfos)
            };
            // The reply carries nothing to keep; GetResult is called only for its status check.
            GetResult(Post<Json_ResposeResultDefault>(UploadConfigMethod, jobj));
        }

        /// <summary>
        /// 上传一个文件或文件的一个分片
        /// </summary>
        public static void UploadFile(FileUploadParam param, byte[] data)
        {
            var jobj = new JObject
            {
                ["clientId"] = param.ClientId,
                ["key"] = param.Key,
                ["type"] = param.Type.ToString(),
                ["fileName"] = param.FileName,
                ["part"] = param.PartMeta == null ? null : JObject.FromObject(param.PartMeta),
                ["data"] = Convert.ToBase64String(data)
            };
            GetResult(Post<Json_ResposeResultDefault>(UploadFileMethod, jobj));
        }

        /// <summary>
        /// zip包中各文件的路径与文件ID
        /// </summary>
        public static List<ZipFileMappInfo> GetZipFileMappInfo(string clientId, string key)
        {
            var jobj = new JObject { ["clientId"] = clientId, ["key"] = key };
            // A successful reply with a null result becomes an empty list, so callers can iterate
            // without a null check; a nonzero status still throws.
            return GetResult(Post<Json_ResposeResultBase<List<ZipFileMappInfo>>>(ZipFileMappMethod, jobj)) ?? new List<ZipFileMappInfo>();
        }
        #endregion

        #region 元数据
        public static Json_ScormResult UploadScormToLms(Json_ScormCourse scormCourse)
        {
            var response = Post<Json_ResposeResultBase<string>>(ScormToLmsMethod, scormCourse);
            // A failed save does not throw. Status and message are passed through, and result is
            // set only when status is 0.
            return new Json_ScormResult { status = response.Status, message = response.Message, result = response.Status == 0 ? response.Result : null };
        }

        public static bool DeleteLmsScorm(string lmsId, string userId)
        {
            var jobj = new JObject { ["id"] = lmsId, ["userId"] = userId };
            // Only the status is read: true for 0, false for any other code.
            return Post<Json_ResposeResultDefault>(ScormDeleteMethod, jobj).Status == 0;
        }

        public static Json_LoUploadResult UploadLoToLms(List<Json_LoLms> los)
        {
            var response = Post<Json_ResposeResultBase<List<LoUploadResult>>>(LoToLmsMethod, los);
            // Same mapping as the SCORM save: the per-item results are kept only when status is 0.
            return new Json_LoUploadResult { status = response.Status, message = response.Message, result = response.Status == 0 ? response.Result : null };
        }

        /// <summary>
        /// "0" when the server took the folder tree
        /// </summary>
        public static string UploadLoToFs(List<Json_LoFs> loFs)
        {
            // A failure code comes back as its digits; status 2 gives "2".
            return Post<Json_ResposeResultDefault>(LoToFsMethod, loFs).Status.ToString();
        }

        /// <summary>
        /// On success the message holds the web site's LMS id.
        /// </summary>
        public static Json_WebSiteResult UploadWebSiteToLms(Json_WebSite webSite)
        {
            var response = Post<Json_ResposeResultBase<string>>(WebSiteToLmsMethod, webSite);
            // Unlike the SCORM and knowledge saves, result is copied whatever the status.
            return new Json_WebSiteResult { status = response.Status, message = response.Message, result = response.Result };
        }

        public static Json_FileLmsResult UploadDocumentToLms(Json_DocumentLms document)
        {
            var response = Post<Json_ResposeResultBase<string>>(DocumentToLmsMethod, document);
            // As with the web site save, result is passed on even when the status is nonzero.
            return new Json_FileLmsResult { status = response.Status, message = response.Message, result = response.Result };
        }
        #endregion
    }
}
