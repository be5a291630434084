using System;

namespace Reloader.Model
{
    /// <summary>
    /// A resource's upload started (IsUpload false) or finished (true).
    /// </summary>
    public class UploadStatusArgs : EventArgs
    {
        public int UploadId { get; set; }
        public bool IsUpload { get; set; }
    }

    /// <summary>
    /// Upload progress 0-100 with its text; IsCompleted when the queue is done.
    /// </summary>
    public class UploadProgressArgs : EventArgs
    {
        public int Progress { get; set; }
        public string Remark { get; set; }
        public bool IsCompleted { get; set; }
    }

    /// <summary>
    /// The upload of a resource failed.
    /// </summary>
    public class UploadErrorArgs : EventArgs
    {
        public int UploadId { get; set; }
        public string Remark { get; set; }
    }
}
