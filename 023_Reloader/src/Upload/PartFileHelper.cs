/*
 * Splits a file larger than a configured maximum into numbered byte-range parts, each tagged with
 * a random hex GUID, and stores that list in the file's config info. Init must run first, because
 * it sets the part size that AddFile and the part splitter rely on. Later calls reuse the stored
 * parts: parts that already have a pending tag are dropped, one upload param is built per
 * remaining or failed part, and GetFileData reads each part's range back from disk. Progress is
 * the sum of completed part sizes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Reloader.Model;
using Reloader.Common;

namespace Reloader.Upload
{
    public class PartFileHelper : TypeFileHelper
    {
        /// <summary>
        /// Part size and split threshold, set only by Init.
        /// </summary>
        private long _maxLength;
        public override void Init(string srcDir, string destDir, long maxLength)
        {
            base.Init(srcDir, destDir, maxLength);
            if (maxLength <= 0)
            {
                throw new Exception("maxLength 必须大于0");
            }
            this._maxLength = maxLength;
        }
        public override UploadFileType FileType
        {
            get { return UploadFileType.SLICE_OF_FILE; }
        }

        public override void AddFile(string filePath, long length)
        {
            // Only files strictly larger than the part size are accepted, so every result has at
            // least two parts.
            if (length <= this._maxLength)
            {
                throw new Exception(" length小于最大值，不适用于分片");
            }
            var id = CreateConfigInfo(filePath, length);
            // The part size is stored as an int in InByte.
            id.InByte = (int)this._maxLength;

            // Materialized once, so each part keeps one GUID; enumerating the lazy iterator again
            // would create new ids.
            id.PartMetas = GetPartMetas(length).ToList();

            AddConfigInfo(id);
        }

        /// <summary>
        /// With length 250 and max 100 this yields parts 1 (0-99, size 100), 2 (100-199, 100) and 3
        /// (200-249, 50); the loop ends once length drops to zero or below.
        /// </summary>
        private IEnumerable<PartMetaInfo> GetPartMetas(long length)
        {
            long num = 1;
            long begin = 0;
            while (length > 0)
            {
                var rightLength = length > this._maxLength ? this._maxLength : length;
                yield return new PartMetaInfo()
                {
                    Num = num++,
                    Size = rightLength,
                    Begin = begin,
                    End = begin + rightLength - 1,
                    Part = Guid.NewGuid().ToString("N")
                };
                begin += rightLength;
                length -= this._maxLength;
            }
        }

        /// <summary>
        /// Removes the parts that already have a matching tag, whether or not that tag is complete;
        /// null or empty tags leave info unchanged.
        /// </summary>
        public override FileMetaConfigInfo GetNeedUpoadConfigInfo(FileMetaConfigInfo info, PendingFileInfo pendingFileInfo)
        {
            if (pendingFileInfo == null)
            {
                return info;
            }

            if (pendingFileInfo.PartTags == null || pendingFileInfo.PartTags.Any() == false)
            {
                return info;
            }
            // The old parts are copied first because PartMetas is replaced and then refilled.
            var oldParts = info.PartMetas.ToList();
            info.PartMetas = new List<PartMetaInfo>();
            foreach (var partMeta in oldParts)
            {
                if (pendingFileInfo.PartTags.FirstOrDefault(m => m.Part == partMeta.Part) == null)
                {
                    info.PartMetas.Add(partMeta);
                }
            }
            return info;
        }

        /// <summary>
        /// A complete file counts its full Size; otherwise only completed part tags add their
        /// sizes, and a null info or null tags count as 0.
        /// </summary>
        public override long GetUploadLength(PendingFileInfo info)
        {
            if (info == null)
            {
                return 0;
            }
            if (info.IsComplete)
            {
                return info.Size;
            }
            if (info.PartTags == null)
            {
                return 0;
            }
            return info.PartTags.Sum(tagInfo => this.GetPargTagUploadSize(tagInfo));
        }

        private long GetPargTagUploadSize(PartTagInfo tagInfo)
        {
            if (tagInfo.IsComplete==false)
            {
                return 0;
            }
            return tagInfo.Size;
        }

        /// <summary>
        /// Builds one base param per part and attaches that part's meta, so every yielded param
        /// targets one byte range.
        /// </summary>
        public override IEnumerable<FileUploadParam> CreateUploadParams(string clientId, FileMetaConfigInfo configInfo)
        {
            foreach (var meta in configInfo.PartMetas)
            {
                FileUploadParam param = base.CreateUploadParams(clientId, configInfo).First();
                param.PartMeta = meta;
                yield return param;
            }

        }

        /// <summary>
        /// Retries only the part ids listed in the error info that still exist in the config;
        /// unknown ids are skipped, and an empty list yields nothing.
        /// </summary>
        public override IEnumerable<FileUploadParam> CreateUploadParams(string client, FileMetaConfigInfo configInfo, ErrorFileInfo errorFileInfo)
        {
            if (errorFileInfo.Parts == null || errorFileInfo.Parts.Any() == false)
            {
                yield break;
            }
            foreach (var errorKey in errorFileInfo.Parts)
            {
                var id = configInfo.PartMetas.FirstOrDefault(m => m.Part == errorKey);
                if (id == null)
                {
                    continue;
                }
                FileUploadParam param = base.CreateUploadParams(client, configInfo).First();
                param.PartMeta = id;
                yield return param;
            }
        }
        public override bool UploadParamEqual(FileUploadParam a, FileUploadParam b)
        {
            // Two params are equal only when both the file key and the part id match.
            return a.Key == b.Key && a.PartMeta.Part == b.PartMeta.Part;
        }

        public override byte[] GetFileData(FileUploadParam param)
        {
            // Opened read-only with shared read access, so other readers of the same file are not
            // blocked.
            using (FileStream fs = new FileStream(param.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                fs.Position = param.PartMeta.Begin;
                var data = new byte[param.PartMeta.Size];
                fs.Read(data, 0, data.Length);
                return data;
            }
        }
    }
}
