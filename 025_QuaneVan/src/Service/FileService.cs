/*
 * Uploads and downloads files against a remote file service configured through chainable setters:
 * base URL, method suffix, extra query parameters, header provider, save-tag flag, appendix file
 * and unauthorized callback. An upload runs a strategy object chosen by file size, or one injected
 * through SetFileService. It then optionally saves a tag for the returned file id and uploads any
 * configured appendix file. A download first requests a signed URL from an endpoint built by
 * GetRequestUrl, resolves the target path, then streams the file with a progress callback that
 * also reports the cancel flag. Every setter only stores a field that is read when a request runs,
 * so settings take effect on the next call.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using QuaneVan.Models;
using QuaneVan.Models.Json;
using QuaneVan.IService;

namespace QuaneVan.Service
{
    /// <summary>
    /// 处理文件的Service
    /// </summary>
    public class FileService : FileServiceBase, IFileService, IFileLogger, IFileSetting
    {
        /// <summary>
        /// Current upload strategy. InitFileUploadService replaces it on each upload unless
        /// _isServiceSet is true, and SetCancel forwards to it.
        /// </summary>
        IFileAction service { get; set; }
        string _methodExtensions;
        bool _isSaveTag;
        AppendixFileInfo _appendixFileInfo;
        Func<IFileService, Task<Hashtable>> _getUrlParameter;
        internal Func<Task<Hashtable>> HeadersPars { get; set; }
        internal string _fileName { get; set; }
        private bool IsCancel = false;
        /// <summary>
        /// True only after SetFileService received a non-null strategy; this keeps
        /// InitFileUploadService from replacing it.
        /// </summary>
        private bool _isServiceSet;
        public bool IsOutputLog { get; set; }
        public Action<string> Logger { get; set; }
        public Action<int, long> Progress { get; set; }
        internal string _orgHttpUrl;
        internal string _source;

        /// <summary>
        /// 添加一个获取额外的url参数
        /// </summary>
        /// <param name="func">返回一个额外的HashTable类型键值对</param>
        /// <returns></returns>
        public IFileService SetHttpUrlFormat(Func<IFileService, Task<Hashtable>> func)
        {
            this._getUrlParameter = func;
            return this;
        }

        /// <summary>
        /// 添加额外的方法后缀
        /// </summary>
        /// <param name="methodExtensions"></param>
        /// <returns></returns>
        public IFileService SetRequestMethodExtension(string methodExtensions)
        {
            this._methodExtensions = methodExtensions;
            return this;
        }

        public IFileService SetOrgHttpUrl(string orgHttpUrl)
        {
            this._orgHttpUrl = orgHttpUrl;
            return this;
        }

        public IFileService SetSource(string source)
        {
            this._source = source;
            return this;
        }

        #region 设置模式
        internal async Task<string> GetRequestUrl(string method)
        {
            // With _orgHttpUrl "A", method "file/sign/download" and _methodExtensions ".x", this
            // yields "A/file/sign/download.x". A null suffix interpolates as empty.
            var result_url = $"{_orgHttpUrl}/{method}{_methodExtensions}";
            Hashtable urlPars = new Hashtable();
            if (_getUrlParameter != null)
            {
                // A null table from the callback is replaced so the Add calls below have a target.
                urlPars = (await _getUrlParameter(this).ConfigureAwait(false)) ?? new Hashtable();
            }

            var pars = GetBaseQueryPars(this);
            foreach (string key in pars)
            {
                // Hashtable.Add throws on a duplicate key, so a key returned by _getUrlParameter
                // that is also a base query key makes this throw.
                urlPars.Add(key, pars[key].ToString());
            }
            return HttpHelper.ConvertHttpUrl(result_url, urlPars);
        }

        /// <summary>
        /// FileInfo.Length throws if the file does not exist. The method returns true on every path
        /// that finishes.
        /// </summary>
        private bool InitFileUploadService(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            var fileSize = fileInfo.Length;
            // The upload strategy is picked for each file by its size, unless one was given
            // through SetFileService, which is then reused.
            if (this.service == null || !this._isServiceSet)
            {
                // A file smaller than Constants.MinimumPartSize gets SingleFile, while one of
                // exactly that size or larger gets PartialFile. Progress and IsOutputLog are
                // copied when the strategy is created, so later changes reach it only through a
                // new strategy.
                if (fileSize < Constants.MinimumPartSize)
                {
                    var service = new SingleFile()
                    {
                        Progress = this.Progress,
                        IsOutputLog = this.IsOutputLog,
                        UploadFileInfo = fileInfo
                    };
                    this.service = service;
                }
                else
                {
                    var service = new PartialFile()
                    {
                        Progress = this.Progress,
                        IsOutputLog = this.IsOutputLog,
                        UploadFileInfo = fileInfo
                    };
                    this.service = service;
                }
            }
            return true;
        }

        /// <summary>
        /// 标准上传方法(上传附属文件)
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileType"></param>
        /// <returns>文件ID,fileURL(credentialID),是否成功</returns>
        public async Task<(string, string, bool)> FileUpload(string filePath, string saveName, UploadFileType fileType)
        {
            this.InitFileUploadService(filePath);
            // Stored before the strategy runs, since the strategy receives this instance along
            // with saveName.
            _fileName = saveName;
            var uploadResult = await this.service.FileUpload(filePath, this, saveName, fileType)
                    .ConfigureAwait(false);
            // Item1 is the file id, Item2 the URL and Item3 success. A failed upload is returned
            // unchanged, skipping the tag and appendix steps.
            if (uploadResult.Item3 == false)
                return uploadResult;
            if (this._isSaveTag)
            {
                var isSaveTagSuccess = await SaveTag(uploadResult.Item1).ConfigureAwait(false);
                if (isSaveTagSuccess == false)
                {
                    this.Logger?.Invoke($"文件上传完成后保存引用失败,fileId:{uploadResult.Item1}");
                    // A failed tag save turns the whole result into a failure even though the file
                    // itself was uploaded.
                    return (null, null, false);
                }
            }
            var isUploadAppendixFile = await this.UploadAppendixFile(uploadResult.Item1).ConfigureAwait(false);
            // A failed appendix upload is only logged and the upload result stays successful.
            // Logger is called directly here, not through WriteLog, so it fires regardless of
            // IsOutputLog.
            if (isUploadAppendixFile == false)
            {
                this.Logger?.Invoke($"文件上传完成后上传附属文件失败,fileId:{uploadResult.Item1}");
            }
            return uploadResult;
        }

        private async Task<bool> UploadAppendixFile(string fileId)
        {
            // No appendix configured counts as success.
            if (this._appendixFileInfo == null)
                return true;
            // The AppendixFile helper is disposed once its single upload completes.
            using (var service = new AppendixFile(this))
            {
                return await service.UploadAppendixFile(fileId, this._appendixFileInfo);
            }
        }

        /// <summary>
        /// 标准上传方法
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileType"></param>
        /// <returns>文件ID,是否成功</returns>
        public async Task<(string, bool)> FileUpload(string filePath, UploadFileType fileType)
        {
            // Passes a null save name and drops the URL element of the result.
            var result = await this.FileUpload(filePath, null, fileType).ConfigureAwait(false);
            return (result.Item1, result.Item3);
        }

        /// <summary>
        /// 上传并保存引用
        /// </summary>
        /// <param name="isSave">是否保存引用</param>
        /// <returns></returns>
        public IFileService SetIsSaveTag(bool isSave)
        {
            this._isSaveTag = isSave;
            return this;
        }


        /// <summary>
        /// 设置附属文件信息
        /// </summary>
        /// <param name="appendixFileInfo"></param>
        /// <returns></returns>
        public IFileService SetAppendixFile(AppendixFileInfo appendixFileInfo)
        {
            this._appendixFileInfo = appendixFileInfo;
            return this;
        }
        #endregion
        #region 下载附件
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="fileId">文件Id</param>
        /// <param name="fileDirPath">如果有文件名就保存到该文件名中,没有扩展名会截取返回结果的文件名</param>
        /// <returns>(是否下载成功,文件路径)</returns>
        public async Task<(bool, string)> DownloadFile(string fileId, string fileDirPath)
        {
            try
            {
                // Resets the flag so a SetCancel from an earlier download does not stop this one
                // at its first progress report.
                this.IsCancel = false;
                var result = await this.GetDownloadSignInfo(fileId);
                if (HttpHelper.CheckResponse(result) == false || result.Result == null)
                {
                    return (false, null);
                }
                var ysFileName = Path.GetFileName(fileDirPath);
                // A last path segment without a dot is treated as a directory. For example,
                // "D/out" with a server filename "a.pdf" becomes "D/out/a.pdf".
                if (ysFileName.Contains(".") == false)//没有扩展名
                {
                    // Path.GetFileName strips any directory part of the server name, and empty,
                    // "." and ".." are rejected, so only a single file name is joined under
                    // fileDirPath.
                    var resultFileName = Path.GetFileName(result.Result.Filename);
                    if (string.IsNullOrEmpty(resultFileName) || resultFileName == "." || resultFileName == "..")
                    {
                        return (false, null);
                    }
                    fileDirPath = Path.Combine(fileDirPath, resultFileName);
                }
                var success = await HttpHelper.DownloadFile(result.Result.Url, fileDirPath, (p, s) =>
                {
                    // Progress is truncated to int. The callback returns the current cancel flag
                    // to HttpHelper on every report.
                    this.Progress?.Invoke((int)p, s);
                    return this.IsCancel;
                });
                return (success, fileDirPath);
            }
            catch (Exception exc)
            {
                // Exceptions are written only when IsOutputLog is set, then the method falls
                // through to (false, null).
                this.WriteLog(exc.ToString());
            }
            return (false, null);
        }
        #endregion

        #region 内部方法
        /// <summary>
        /// Passed as a delegate to HttpHelper.Get, so the URL and its extra parameters are built
        /// only when the request is made.
        /// </summary>
        Task<string> Method_fileSignDownload() => this.GetRequestUrl("file/sign/download");
        #endregion

        public void WriteLog(string log)
        {
            if (this.IsOutputLog)
            {
                this.Logger?.Invoke(log);
            }
        }

        public Task<bool> SetCancel()
        {
            // Runs on the task scheduler. It cancels both the active upload strategy, if any, and
            // the download loop through IsCancel.
            return Task.Factory.StartNew(() =>
            {
                this.service?.SetCancel();
                // The flag is reset when the next download starts.
                this.IsCancel = true;
                return true;
            });
        }

        public void SetFileService(IFileAction single)
        {
            this.service = single;
            // Passing null clears the flag, so the next upload again chooses its strategy by size.
            this._isServiceSet = single != null;
        }

        public Task<bool> SaveTag(params string[] fileIds)
        {
            // Both tag methods hand this instance to the base class together with the ids.
            return this.SaveFileToPlat(this, fileIds);
        }
        public Task<bool> DeleteTag(params string[] fileIds)
        {
            return this.DeleteFileFromPlat(this, fileIds);
        }

        /// <summary>
        /// 获取下载该文件的签名
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public async Task<string> GetFileDownloadUrl(string fileId)
        {
            // Returns null when the sign response fails its check or carries no result.
            var result = await this.GetDownloadSignInfo(fileId);
            if (HttpHelper.CheckResponse(result) == false || result.Result == null)
            {
                return null;
            }
            return result.Result.Url;
        }

        /// <summary>
        /// Callback handed to HttpHelper.Get through GetRequestUnauthorizedFunc.
        /// </summary>
        Func<Task> _requestUnauthorizedFunc;
        public IFileService SetRequestUnauthorizedFunc(Func<Task> requestUnauthorizedFunc)
        {
            this._requestUnauthorizedFunc = requestUnauthorizedFunc;
            return this;
        }

        internal Func<Task> GetRequestUnauthorizedFunc()
        {
            return this._requestUnauthorizedFunc;
        }

        private async Task<Json_RequestBaseInfo<Json_ResultSignInfo>> GetDownloadSignInfo(string fileId)
        {
            try
            {
                // An empty id returns null without a request, and any exception is logged and also
                // yields null.
                if (string.IsNullOrEmpty(fileId))
                {
                    return null;
                }

                var query = new NameValueCollection();
                query["fileId"] = fileId;
                // Query carries only fileId. Headers come from the HeadersPars provider set by
                // SetSignInfo.
                var result = await HttpHelper.Get<Json_RequestBaseInfo<Json_ResultSignInfo>>(this.Method_fileSignDownload, query, this.HeadersPars, this.GetRequestUnauthorizedFunc());
                return result;
            }
            catch (Exception exc)
            {
                this.WriteLog(exc.ToString());
                return null;
            }
        }

        public IFileService SetSignInfo(Func<Task<Hashtable>> tb)
        {
            // Provider for request headers, used by GetDownloadSignInfo and readable internally
            // through HeadersPars.
            this.HeadersPars = tb;
            return this;
        }
    }
}
