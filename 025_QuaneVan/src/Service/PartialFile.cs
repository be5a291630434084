/*
 * Uploads a local file to a remote file service in numbered parts and then asks the server to
 * merge them. FileUpload drives the flow: it sizes the parts, requests an upload sign, and returns
 * at once if the server already has the file. Otherwise it asks which parts the server already
 * holds, streams the file through PartialUpload (which calls PartialUploadSingle, with retries,
 * for each part) and finally calls UploadMerge. The IsCancel flag set by SetCancel is checked
 * between parts and again before merging, and Progress receives a percentage after each part.
 * Failures are logged and reported as a (null, null, false) result.
 */
using CommonJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuaneVan.IService;
using QuaneVan.Models;
using QuaneVan.Models.Json;

namespace QuaneVan.Service
{
    /// <summary>
    /// 基本接口实现
    /// </summary>
    class PartialFile : FileServiceBase, IPartialFile, IFileSetting, IFileLogger, QuaneVan.IService.IFileAction
    {

        #region 公开

        /// <summary>
        /// 设置取消
        /// </summary>
        /// <returns></returns>
        public Task<bool> SetCancel()
        {
            // Only raises the flag: a part already being sent still finishes, and PartialUpload
            // stops before the next one.
            IsCancel = true;
            return Task.Factory.StartNew(() => true);
        }

        /// <summary>
        /// 上传分片文件
        /// </summary>
        /// <param name="partNumber">已上传的分片</param>
        /// <param name="data">文件流</param>
        /// <param name="multiPartInfo">分片配置</param>
        /// <param name="parts">分片上传信息</param>
        /// <returns></returns>
        public async Task PartialUpload(List<Json_ResultPart> partNumber, Stream data, PartSizeInfo multiPartInfo,
            List<QuaneVan.Models.Json.parts> parts)
        {
            long totalUploadSize = 0;
          
            // Parts go in order from 1 because each one is the next PartSize bytes of the stream,
            // so the order must match the read position.
            for (int number = 1; number <= multiPartInfo.PartCount; number++)
            {

                // Cancelling leaves the loop without an error, so the caller must check IsCancel
                // itself.
                if (IsCancel) { break; }

                bool result = await PartialUploadSingle(partNumber, data, multiPartInfo, parts, number);

                // A part that still fails after its retries throws with that part's URL;
                // FileUpload catches and logs this.
                if (!result)
                {
                    var urlPart = parts.FirstOrDefault(m => m.Part == number);
                    throw new Exception($"上传单个分片文件失败,分片数：{number},上传url：{urlPart?.Url}");
                }

                // Only the final part adds LastPartSize. For example, with PartSize 5, PartCount 3
                // and LastPartSize 2, the running total is 5, 10 and then 12.
                totalUploadSize += number == multiPartInfo.PartCount
                    ? multiPartInfo.LastPartSize
                    : multiPartInfo.PartSize;

                // The divisor is the whole file size, so in the example above it is 5*2+2=12 and
                // progress reads 41, 83 and 100. Skipped parts also count, because
                // PartialUploadSingle returns true for them.
                double pr = totalUploadSize * 100d /
                            (multiPartInfo.PartSize * (multiPartInfo.PartCount - 1) + multiPartInfo.LastPartSize);
                Progress?.Invoke((int)pr, totalUploadSize);
            }
        }

        /// <summary>
        /// 单个分片上传
        /// </summary>
        /// <param name="partNumber">远端已上传的分片编号</param>
        /// <param name="data">文件流</param>
        /// <param name="multiPartInfo">分片配置</param>
        /// <param name="parts">分片上传信息</param>
        /// <param name="number">分片编号</param>
        /// <returns></returns>
        private async Task<bool> PartialUploadSingle(List<Json_ResultPart> partNumber, Stream data, PartSizeInfo multiPartInfo, List<QuaneVan.Models.Json.parts> parts, int number)
        {
            var result = false;

            // When the server already has this part, its bytes are skipped so the next part is
            // read from the right offset. Only seekable streams are moved.
            if (partNumber?.Exists(part => part.PartNumber == number) == true) 
            {
                if (data.CanSeek)
                {
                    data.Seek(multiPartInfo.PartSize, SeekOrigin.Current);
                }
                return true;
            }

            // When the buffer is empty (the stream has ended), the part counts as a success and
            // nothing is sent.
            var buffer = Utils.ReadFull(data, (int)multiPartInfo.PartSize);
            if (buffer?.Any() != true)
            {
                return true;
            }

            // The upload URL for each part comes from the sign response; if there is no entry for
            // this number, the part cannot be sent, so the method throws.
            var part = parts.Find(P => P.Part == number);
            
            if (part == null)
            {
                throw new ArgumentException("函数算法异常,没有发现当前分片");
            }
                
            var count = 0;

            // count goes up before each attempt and the loop stops once it passes 3, so a part is
            // tried at most four times. Exceptions count as failed attempts.
            while (true)
            {
                count++;

                try
                {
                    result = await UploadPartFile(part.Url, buffer).ConfigureAwait(false);

                    if (!result)
                    {
                        WriteLog($"分片上传失败，进行尝试{count}");
                    }
                }
                catch (Exception e)
                {
                    result = false;
                    WriteLog($"分片上传失败，{e}");
                }

                if (result || count > 3)
                {
                    break;
                }
            }
             
            return result;
        }

        /// <summary>
        /// 分片文件实现
        /// </summary>
        /// <param name="postUrl"></param>
        /// <param name="dataToCopy"></param>
        /// <returns></returns>
        private Task<bool> UploadPartFile(string postUrl, byte[] dataToCopy)
        {
            // Sends the whole buffer to the part URL; the bool result shows whether the upload
            // succeeded.
            return HttpHelper.HttpUploadByte(postUrl, dataToCopy);
        }

        /// <summary>
        /// 查询分片
        /// </summary>
        /// <param name="uploadId"></param>
        /// <param name="fileId"></param>
        /// <param name="partialSize"></param>
        /// <param name="fileService"></param>
        /// <returns></returns>
        public async Task<Json_ResultParts> QueryParts(string uploadId, string fileId, int partialSize, FileService fileService)
        {
           
            try
            {
                // With no service the method returns null without logging, and FileUpload then
                // uploads every part.
                if (fileService == null)
                {
                    return null;
                }

                // ChunkNumber carries the part count, not a part size.
                var reqObj = new Json_RequestPart { FileId = fileId, UploadId = uploadId, ChunkNumber = partialSize };
                var result = await HttpHelper
                  .PostJosn<Json_RequestBaseInfo<Json_ResultParts>>(() => fileService.GetRequestUrl("file/query/parts"),
                    reqObj.JsonSerializeObject(),
                      fileService.HeadersPars, fileService.GetRequestUnauthorizedFunc());

                // The result is used only when the response passes CheckResponse and carries a
                // non-null Result; any other response, or an exception, is logged and gives null.
                if (HttpHelper.CheckResponse(result) && result.Result != null)
                {
                    return result.Result;
                }

                var msg = $"查询分片失败：{ result?.Status.ToString()}";
                WriteLog(msg);
            }
            catch (Exception ex)
            {
                var e = ex.ToString();
                WriteLog(e);
            }

            return null;
        }

        /// <summary>
        /// 合并文件
        /// </summary>
        /// <param name="uploadId"></param>
        /// <param name="fileId"></param>
        /// <param name="partialSize"></param>
        /// <param name="fileService"></param>
        /// <returns></returns>
        public async Task<bool> UploadMerge(string uploadId, string fileId, int partialSize, FileService fileService)
        {
            try
            {
                if (fileService == null)
                {
                    return false;
                }

                var reqObj = new Json_RequestPart { FileId = fileId, UploadId = uploadId, ChunkNumber = partialSize };
                var mergeResult = await HttpHelper.PostJosn<Json_RequestBaseInfo<bool>>(() => fileService.GetRequestUrl("file/upload/merge"),
                reqObj.JsonSerializeObject(),
                fileService.HeadersPars, fileService.GetRequestUnauthorizedFunc());

                // Once the response passes CheckResponse, the server's own bool decides success;
                // other responses and exceptions are logged and give false.
                if (HttpHelper.CheckResponse(mergeResult))
                {
                    return mergeResult.Result;
                }

                var msg = $"分片上传-合并失败：{mergeResult?.Status.ToString()}";
                WriteLog(msg);
                return false;
            }
            catch (Exception ex)
            {
                var e = ex.ToString();
                WriteLog(e);
            }
            return false;
        }


        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="service"></param>
        /// <param name="saveName"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public async Task<(string fileId, string fileName, bool result)> FileUpload(string filePath, FileService service, string saveName, UploadFileType fileType)
        {
            // UploadFileInfo must be set before this call, because its Length decides the part
            // layout and the final progress value.
            var uploadFileLength = UploadFileInfo.Length;
            try
            {
                var multiPartInfo = Utils.CalculateMultiPartSize(uploadFileLength);
                var partCount = (int)multiPartInfo.PartCount;
                // The sign request sends the part count and returns the file id, upload id and the
                // URL for each part; a null reply ends with failure.
                var uploadResult =
                    await UploadFileSign<Json_RequestPartialInfo>(filePath, service, UploadFileInfo, log =>
                    {
                        WriteLog(log);
                    }, fileType, partCount);
                if (uploadResult == null)
                {
                    return (null, null, false);
                }

                // The server already has this file, so nothing is uploaded and progress jumps
                // straight to 100.
                if (uploadResult.Exist)
                {
                    Progress?.Invoke(100, UploadFileInfo.Length);
                    return (uploadResult.FileId, uploadResult.Filename, true);
                }

                //获取远端已上传信息
                List<Json_ResultPart> parts = new List<Json_ResultPart>();
                var partsResult = await QueryParts(uploadResult.UploadId, uploadResult.FileId, partCount, service);
                // If the query fails or lists no parts, the list stays empty and every part is
                // uploaded.
                if (partsResult != null && partsResult.Parts.Any())
                {
                    parts = partsResult.Parts;
                }

                var uploadId = uploadResult.UploadId;

                // The stream starts at offset 0 and is read in order by PartialUpload; it is
                // closed before the method returns.
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    //上传文件
                    await this.PartialUpload(parts, stream, multiPartInfo, uploadResult.Parts).ConfigureAwait(false);
                    
                    // On cancel the default tuple is (null, null, false) and no merge is
                    // requested.
                    if (IsCancel) { return default; }

                    //合并文件
                    var success = await UploadMerge(uploadId, uploadResult.FileId, partCount, service).ConfigureAwait(false); ;

                    // A failed merge throws so that the catch below logs it and returns the
                    // failure tuple.
                    if (!success)
                    {
                        throw new ArgumentException("合并文件失败");
                    }

                }
                return (uploadResult.FileId, uploadResult.Filename, true);
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString());
            }
            return (null, null, false);
        }
        #endregion

        #region 私有
        /// <summary>
        /// Calls inside this class go through this private method, which forwards to the base class
        /// logger.
        /// </summary>
        private void WriteLog(string log)
        {
            base.WriteLog(log);
        }
        #endregion
    }
}
