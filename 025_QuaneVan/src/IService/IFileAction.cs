/*
 * Upload strategy contract. FileService passes itself to FileUpload so the strategy can read its
 * settings, and SetCancel requests that an upload stop.
 */
using System.Threading.Tasks;
using QuaneVan.Models;
using QuaneVan.Service;

namespace QuaneVan.IService
{
    /// <summary>
    /// 操作服务
    /// </summary>
    public interface IFileAction
    {
        Task<(string fileId, string fileName, bool result)> FileUpload(string filePath, FileService service, string saveName, UploadFileType fileType);
        Task<bool> SetCancel();
    }
}
