using System.Collections.Generic;
using System.Linq;
using Reloader.Model;

namespace Reloader.Upload.Core
{
    /// <summary>
    /// Picks the helper for a file: a file larger than the part size is sliced, a lone file goes
    /// whole, the other files are zipped in batches.
    /// </summary>
    public static class TypeFileFactory
    {
        private static readonly Dictionary<UploadFileType, TypeFileHelper> _helpers = new Dictionary<UploadFileType, TypeFileHelper>
        {
            { UploadFileType.ZIP_FILES, new ZipFileHelper() },
            { UploadFileType.SINGLE_FILE, new SingleFileHelper() },
            { UploadFileType.SLICE_OF_FILE, new PartFileHelper() }
        };

        public static void Init(string srcDir, string destDir, long maxLength)
        {
            foreach (var helper in _helpers.Values)
            {
                helper.Init(srcDir, destDir, maxLength);
            }
        }

        public static TypeFileHelper GetTypeFileHelper(long length, int maxLength, bool onlyOneFile)
        {
            if (length > maxLength)
            {
                return GetTypeFileHelper(UploadFileType.SLICE_OF_FILE);
            }
            return GetTypeFileHelper(onlyOneFile ? UploadFileType.SINGLE_FILE : UploadFileType.ZIP_FILES);
        }

        public static TypeFileHelper GetTypeFileHelper(UploadFileType type)
        {
            return _helpers[type];
        }

        /// <summary>
        /// The entries of every helper since Init, the last zip batch closed.
        /// </summary>
        public static IEnumerable<FileMetaConfigInfo> GetFileMetaInfos()
        {
            return _helpers.Values.SelectMany(helper => helper.AddComplated()).ToList();
        }
    }
}
