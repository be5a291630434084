using System.Collections.Generic;

namespace Reloader.Model
{
    /// <summary>
    /// One entry of an upload plan: a zip batch, a single file or a file sent in parts. The plan
    /// is saved as JSON beside the temp files and sent to the server.
    /// </summary>
    public class FileMetaConfigInfo
    {
        public string Key { get; set; }
        public UploadFileType Type { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Part size of a sliced file
        /// </summary>
        public int InByte { get; set; }
        public List<PartMetaInfo> PartMetas { get; set; }
        /// <summary>
        /// The folder a zip batch was made from
        /// </summary>
        public string ZipSrcDir { get; set; }
    }

    /// <summary>
    /// One part of a sliced file: its number, byte range and id.
    /// </summary>
    public class PartMetaInfo
    {
        public long Num { get; set; }
        public long Size { get; set; }
        public long Begin { get; set; }
        public long End { get; set; }
        public string Part { get; set; }
    }

    /// <summary>
    /// One request of an upload: a whole file, or one part of it.
    /// </summary>
    public class FileUploadParam
    {
        public string ClientId { get; set; }
        public string Key { get; set; }
        public UploadFileType Type { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public long Size { get; set; }
        public PartMetaInfo PartMeta { get; set; }
    }

    /// <summary>
    /// The server's state of an upload: the part size it accepts, how many files the plan has (0:
    /// no plan yet), what it has received and what failed.
    /// </summary>
    public class UploadFileProcessInfo
    {
        public int InByte { get; set; }
        public int TotalNum { get; set; }
        public List<PendingFileInfo> PendingFiles { get; set; }
        public List<ErrorFileInfo> ErrorFiles { get; set; }
    }

    /// <summary>
    /// A file of the plan the server has received, whole or in parts, and its id on the file
    /// service.
    /// </summary>
    public class PendingFileInfo
    {
        public string Key { get; set; }
        public UploadFileType Type { get; set; }
        public long Size { get; set; }
        public bool IsComplete { get; set; }
        public string FileId { get; set; }
        public List<PartTagInfo> PartTags { get; set; }
    }

    /// <summary>
    /// A part the server has received.
    /// </summary>
    public class PartTagInfo
    {
        public string Part { get; set; }
        public long Size { get; set; }
        public bool IsComplete { get; set; }
    }

    /// <summary>
    /// A file (or some of its parts) the server could not take and wants again.
    /// </summary>
    public class ErrorFileInfo
    {
        public string Key { get; set; }
        public List<string> Parts { get; set; }
    }

    /// <summary>
    /// Where a file of a zip batch was stored: its path inside the batch and its id.
    /// </summary>
    public class ZipFileMappInfo
    {
        public string FilePath { get; set; }
        public string FileId { get; set; }
    }
}
