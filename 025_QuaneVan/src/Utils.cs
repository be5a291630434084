/*
 * Helpers for chunked upload: one reads a block of a given length from a stream, the other splits
 * a total size into equal parts plus a final remainder part.
 */
using System;
using System.IO;
using QuaneVan.Models;

namespace QuaneVan
{
    /// <summary>
    /// 分片计算与读取
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// 读取指定长度的数据，流结束时返回已读取的部分
        /// </summary>
        public static byte[] ReadFull(Stream data, int size)
        {
            byte[] buffer = new byte[size];
            int total = 0;
            while (total < size)
            {
                // Read may return fewer bytes than asked, so the loop keeps filling from offset
                // total until size bytes or end of stream; then the buffer shrinks, so an
                // exhausted stream gives an empty array.
                int read = data.Read(buffer, total, size - total);
                if (read <= 0)
                {
                    break;
                }
                total += read;
            }
            if (total < size)
            {
                Array.Resize(ref buffer, total);
            }
            return buffer;
        }

        /// <summary>
        /// 计算分片：每片至少MinimumPartSize，且不超过MaxParts片
        /// </summary>
        public static PartSizeInfo CalculateMultiPartSize(long size)
        {
            // Part size is size/MaxParts rounded up to a whole multiple of MinimumPartSize, never
            // below one; when that quotient is small, a size of 2.5 minimum parts gives three
            // parts, the last half size, and size 0 still gives one part of length 0.
            long partSize = (long)Math.Ceiling((double)size / Constants.MaxParts);
            partSize = (long)Math.Ceiling((double)partSize / Constants.MinimumPartSize) * Constants.MinimumPartSize;
            if (partSize < Constants.MinimumPartSize)
            {
                partSize = Constants.MinimumPartSize;
            }
            long partCount = Math.Max(1, (long)Math.Ceiling((double)size / partSize));
            long lastPartSize = size - partSize * (partCount - 1);
            return new PartSizeInfo { PartSize = partSize, PartCount = partCount, LastPartSize = lastPartSize };
        }
    }
}
