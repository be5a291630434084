// Stand-in for CommonLib.Common's path extensions, written from the uploader's calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CommonLib.Common
{
    public static class PathEx
    {
        /// <summary>
        /// isDir: the folder's files and those of its subfolders; otherwise the path itself.
        /// </summary>
        public static IEnumerable<string> GetAllFileFromFolder(this string path, bool isDir)
        {
            if (isDir && Directory.Exists(path))
            {
                return Directory.GetFiles(path, "*", SearchOption.AllDirectories);
            }
            return new[] { path };
        }

        /// <summary>
        /// The files that exist and are not empty.
        /// </summary>
        public static IEnumerable<string> ClearZeroFile(this IEnumerable<string> files)
        {
            return files.Where(f => File.Exists(f) && new FileInfo(f).Length > 0);
        }
    }
}
