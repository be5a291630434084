/*
 * Base for the per-type helpers that build upload plan entries and turn them into requests. Init
 * resets the entry list, a subclass's AddFile builds entries with CreateConfigInfo and stores them
 * with AddConfigInfo, and AddComplated returns them. By default each entry becomes one whole-file
 * request, requests match by Key, and data is read whole from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Reloader.Model;

namespace Reloader.Upload
{
    /// <summary>
    /// Turns files into upload plan entries of one type, and the entries into requests.
    /// </summary>
    public abstract class TypeFileHelper
    {
        /// <summary>
        /// Init replaces this list rather than clearing it, so a list returned earlier by
        /// AddComplated keeps its old entries.
        /// </summary>
        private List<FileMetaConfigInfo> _configInfos = new List<FileMetaConfigInfo>();

        public abstract UploadFileType FileType { get; }

        public virtual void Init(string srcDir, string destDir, long maxLength)
        {
            _configInfos = new List<FileMetaConfigInfo>();
        }

        public abstract void AddFile(string filePath, long length);

        /// <summary>
        /// The entries made since Init.
        /// </summary>
        public virtual IEnumerable<FileMetaConfigInfo> AddComplated()
        {
            return _configInfos;
        }

        protected void AddConfigInfo(FileMetaConfigInfo info)
        {
            _configInfos.Add(info);
        }

        protected FileMetaConfigInfo CreateConfigInfo(string filePath, long length)
        {
            // The key is a new GUID in "N" form (32 hex digits, no hyphens), so two entries for
            // the same path still differ. Size is the caller's length, not read from disk.
            return new FileMetaConfigInfo
            {
                Key = Guid.NewGuid().ToString("N"),
                Type = FileType,
                FilePath = filePath,
                FileName = Path.GetFileName(filePath),
                Size = length
            };
        }

        /// <summary>
        /// Local path - file id of the files the entry uploaded.
        /// </summary>
        public virtual Dictionary<string, string> GetUploadFilesKey(FileMetaConfigInfo configInfo, string srcDir, string clientId, IEnumerable<PendingFileInfo> pendingFileInfos)
        {
            var dic = new Dictionary<string, string>();
            // The server record is matched by the entry's Key. A null list or no match gives an
            // empty map, and with duplicate keys the first one wins.
            var pending = pendingFileInfos == null ? null : pendingFileInfos.FirstOrDefault(m => m.Key == configInfo.Key);
            if (pending != null)
            {
                dic[configInfo.FilePath] = pending.FileId;
            }
            return dic;
        }

        public virtual FileMetaConfigInfo GetNeedUpoadConfigInfo(FileMetaConfigInfo info, PendingFileInfo pendingFileInfo)
        {
            return info;
        }

        public virtual long GetUploadLength(PendingFileInfo info)
        {
            // Only a record the server marks complete counts, so a missing or partly received file
            // adds 0 bytes.
            if (info == null || !info.IsComplete)
            {
                return 0;
            }
            return info.Size;
        }

        public virtual IEnumerable<FileUploadParam> CreateUploadParams(string clientId, FileMetaConfigInfo configInfo)
        {
            // As an iterator, the request is built only when the result is enumerated.
            yield return new FileUploadParam
            {
                ClientId = clientId,
                Key = configInfo.Key,
                Type = configInfo.Type,
                FilePath = configInfo.FilePath,
                FileName = configInfo.FileName,
                Size = configInfo.Size
            };
        }

        public virtual IEnumerable<FileUploadParam> CreateUploadParams(string clientId, FileMetaConfigInfo configInfo, ErrorFileInfo errorFileInfo)
        {
            // The base ignores the error details and resends the whole entry.
            return CreateUploadParams(clientId, configInfo);
        }

        public virtual bool UploadParamEqual(FileUploadParam a, FileUploadParam b)
        {
            return a.Key == b.Key;
        }

        public virtual byte[] GetFileData(FileUploadParam param)
        {
            // Loads the whole file into memory; a missing file throws.
            return File.ReadAllBytes(param.FilePath);
        }
    }
}
