/*
 * Internal chunked-upload records: a part with its number, size, time and ETag, plus a summary of
 * how a file is split into parts.
 */
using System;

namespace QuaneVan.Models
{
    internal class Part
    {
        public int PartNumber { get; set; }
        public long Size { get; set; }
        public DateTime LastModified { get; set; }
        private string etag;
        public string ETag
        {
            get => etag;
            set
            {
                // Quote characters are removed, so "\"abc\"" is stored as abc; a null value is
                // kept as null instead of calling Replace on it.
                if (value != null)
                {
                    etag = value.Replace("\"", string.Empty);
                }
                else
                {
                    etag = null;
                }
            }
        }

        public long PartSize()
            => Size;
    }

    internal struct PartSizeInfo
    {
        public long PartSize { get; set; }
        public long PartCount { get; set; }
        public long LastPartSize { get; set; }
    }
}
