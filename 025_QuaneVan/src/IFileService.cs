using System;
using System.Collections;
using System.Threading.Tasks;
using QuaneVan.IService;
using QuaneVan.Models;

namespace QuaneVan
{
    /// <summary>
    /// 文件上传服务
    /// </summary>
    public interface IFileService : IFileLogger, IFileSetting
    {
        /// <summary>
        /// 单文件上传方法，指定文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="fileType">文件类型（上传到不同的阿里oss文件夹）</param>
        /// <returns>成功：fileId,fileName,1，失败：null, null,0</returns>
        Task<(string filePath, bool result)> FileUpload(string filePath, UploadFileType fileType = UploadFileType.Normal);
        /// <summary>
        /// 单文件上传方法，指定存储文件名
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="saveName">存储文件名</param>
        /// <param name="fileType">文件类型（上传到不同的阿里oss文件夹）</param>
        /// <returns>成功：fileId,fileName,1，失败：null, null,0</returns>
        Task<(string filePath, string fileName, bool result)> FileUpload(string filePath, string saveName, UploadFileType fileType = UploadFileType.Normal);
        /// <summary>
        /// 签名：请求头Url地址
        /// </summary>
        /// <param name="orgHttpUrl"></param>
        /// <returns></returns>
        IFileService SetOrgHttpUrl(string orgHttpUrl);
        /// <summary>
        /// 签名：请求头格式化值，上传服务器地址（如：http://fileServerUrl/uploadUrl/{orgId}）
        /// </summary>
        /// <param name="func">上传服务器地址赋值</param>
        /// <returns></returns>
        IFileService SetHttpUrlFormat(Func<IFileService, Task<Hashtable>> func);
        /// <summary>
        /// 签名：Method（eg post/get/delete）
        /// </summary>
        /// <param name="methodExtensions"></param>
        /// <returns></returns>
        IFileService SetRequestMethodExtension(string methodExtensions);
        /// <summary>
        /// 签名：签名字符串，进行md5加密并base64编码 
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        IFileService SetSource(string source);
        /// <summary>
        /// 签名：签名信息设置
        /// </summary>
        /// <param name="func">签名信息设置方法</param>
        /// <returns></returns>
        IFileService SetSignInfo(Func<Task<Hashtable>> func);
        /// <summary>
        /// 签名：是否持久存储
        /// </summary>
        /// <param name="isSave">是否持久存储（指上传文件是否持久不删除）</param>
        /// <returns></returns>
        IFileService SetIsSaveTag(bool isSave);
        /// <summary>
        /// 签名：上传的串联附件文件信息
        /// </summary>
        /// <param name="appendixFileInfo"></param>
        /// <returns></returns>
        IFileService SetAppendixFile(AppendixFileInfo appendixFileInfo);
        /// <summary>
        /// 取消文件上传
        /// </summary>
        /// <returns></returns>
        Task<bool> SetCancel();
        /// <summary>
        /// 设置文件服务的上传策略
        /// </summary>
        /// <param name="single"></param>
        void SetFileService(IFileAction single);
        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="fileId">文件id</param>
        /// <param name="fileDirPath">文件存储路径</param>
        /// <returns></returns>
        Task<(bool result, string filePath)> DownloadFile(string fileId, string fileDirPath);
        /// <summary>
        /// 文件持久存储
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        Task<bool> SaveTag(params string[] fileId);
        /// <summary>
        /// 文件删除
        /// </summary>
        /// <param name="fileIds"></param>
        /// <returns></returns>
        Task<bool> DeleteTag(params string[] fileIds);
        /// <summary>
        /// 获取文件的外网下载链接
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        Task<string> GetFileDownloadUrl(string fileId);

        /// <summary>
        /// Sets a callback to run when a request is answered as unauthorized.
        /// </summary>
        IFileService SetRequestUnauthorizedFunc(Func<Task> requestUnauthorizedFunc);
    }
}
