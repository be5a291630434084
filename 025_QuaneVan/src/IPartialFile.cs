/*
 * Declares the contract for chunked upload: sending parts of a stream with their part list and
 * size info, listing the parts already held for an upload id and file id, and merging them.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using QuaneVan.Models;
using QuaneVan.Models.Json;
using QuaneVan.Service;

namespace QuaneVan
{
    /// <summary>
    /// 分片上传：上传分片、查询已上传分片、合并
    /// </summary>
    internal interface IPartialFile
    {
        Task PartialUpload(List<Json_ResultPart> partNumber, Stream data, PartSizeInfo multiPartInfo, List<parts> parts);

        Task<Json_ResultParts> QueryParts(string uploadId, string fileId, int partialSize, FileService fileService);

        Task<bool> UploadMerge(string uploadId, string fileId, int partialSize, FileService fileService);
    }
}
