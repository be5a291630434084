/*
 * Uploads a whole file in one request. FileUpload copies logging and progress handlers from the
 * calling FileService and gets a sign through the inherited UploadFileSign. If the server already
 * has the file, it reports that at once; otherwise it sends the file to the signed URL. The
 * IsCancel flag set by SetCancel is returned from every progress callback to HttpHelper.
 */
using System;
using System.Threading.Tasks;
using QuaneVan.IService;
using QuaneVan.Models;

namespace QuaneVan.Service
{
    /// <summary>
    /// 文件服务器，单个文件
    /// </summary>
    internal class SingleFile : FileServiceBase, IFileAction
    {
        /// <summary>
        /// 取消文件上传
        /// </summary>
        /// <returns></returns>
        public Task<bool> SetCancel()
        {
            // In this class the flag is read only by the progress callback in FileUpload; the
            // returned task simply yields true.
            IsCancel = true;
            return Task.Factory.StartNew(() => true);
        }



        public async Task<(string fileId, string fileName, bool result)> FileUpload(string filePath, FileService service, string saveName, UploadFileType fileType)
        {
            //设置属性
            this.Logger = service.Logger;
            // With the line above, the caller's handlers are copied before signing, so the sign
            // step's logs and the transfer progress reach them.
            this.IsOutputLog = service.IsOutputLog;
            this.Progress = service.Progress;

            try
            {
                var jsonInfo = await this.UploadFileSign<Models.Json.Json_ResultSignInfo>(filePath, service, this.UploadFileInfo, (log) =>
                {
                    this.WriteLog(log);
                }, fileType);

                // A null sign result gives default: a null id and name and a false result.
                if (jsonInfo == null)
                {
                    return default;
                }

                // The server already holds the file, so progress jumps to 100 and no bytes are
                // sent.
                if (jsonInfo.Exist)
                {
                    this.Progress?.Invoke(100, this.UploadFileInfo.Length);
                    return (jsonInfo.FileId, jsonInfo.Filename, true);
                }
                var result = await HttpHelper.SingleFileTaskAsync(jsonInfo.Url, filePath, (p, s) =>
                  {
                      this.Progress?.Invoke((int)p, s);
                      return this.IsCancel;
                  });
                return result == false ? (default) : (jsonInfo.FileId, jsonInfo.Filename, true);
            }
            catch (Exception e)
            {
                // Exceptions are logged, not rethrown, and end in the default return below.
                Logger?.Invoke(e.ToString());
            }

            return default;
        }

        public Task<(string filePath, bool result)> FileUpload(string filePath, FileService service)
        {
            throw new NotSupportedException("不支持此方法");
        }

        private void OutputLog(string log)
        {
            this.WriteLog(log);
        }

        private bool ReadProgress(double p, long s)
        {
            this.Progress?.Invoke((int)p, s);
            return this.IsCancel;
        }
    }
}
