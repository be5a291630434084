// Stand-in for CommonLib's LibBase: the file and size helpers the uploader calls, written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonLib.Common;

namespace CommonLib
{
    public class LibBase
    {
        /// <summary>
        /// The files called fileName among the given paths: a path that is such a file, or such a
        /// file found in a given folder down to depth levels of subfolders.
        /// </summary>
        public List<string> getFileFormPathListByFileName(string fileName, IEnumerable<string> paths, int depth)
        {
            var result = new List<string>();
            foreach (var path in paths)
            {
                if (File.Exists(path))
                {
                    if (string.Equals(Path.GetFileName(path), fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        result.Add(path);
                    }
                }
                else if (Directory.Exists(path))
                {
                    FindFile(path, fileName, depth, result);
                }
            }
            return result;
        }

        private static void FindFile(string folder, string fileName, int depth, List<string> result)
        {
            foreach (var file in Directory.GetFiles(folder))
            {
                if (string.Equals(Path.GetFileName(file), fileName, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(file);
                }
            }
            if (depth <= 0)
            {
                return;
            }
            foreach (var dir in Directory.GetDirectories(folder))
            {
                FindFile(dir, fileName, depth - 1, result);
            }
        }

        /// <summary>
        /// A byte count as text: 512 B, 1.5 KB, 2.25 MB, 1.02 GB.
        /// </summary>
        public string CountSize(long size)
        {
            if (size < 1024)
            {
                return size + " B";
            }
            if (size < 1024L * 1024)
            {
                return Math.Round(size / 1024.0, 2) + " KB";
            }
            if (size < 1024L * 1024 * 1024)
            {
                return Math.Round(size / 1024.0 / 1024.0, 2) + " MB";
            }
            return Math.Round(size / 1024.0 / 1024.0 / 1024.0, 2) + " GB";
        }

        /// <summary>
        /// The total size of the files in a folder and its subfolders.
        /// </summary>
        public long GetDirectoryLength(string dirPath)
        {
            if (!Directory.Exists(dirPath))
            {
                return 0;
            }
            return new DirectoryInfo(dirPath).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
        }

        /// <summary>
        /// The .htm/.html files directly in a folder.
        /// </summary>
        public List<string> GetHtmlFileListFromFolder(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                return new List<string>();
            }
            return Directory.GetFiles(folderPath)
                .Where(f => f.EndsWith(".htm", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        /// <summary>
        /// The files that are not empty.
        /// </summary>
        public List<string> ClearZeroLengFile(List<string> files)
        {
            return files.ClearZeroFile().ToList();
        }

        /// <summary>
        /// Minutes as an ISO 8601 duration: 90 gives "PT1H30M0S".
        /// </summary>
        public string ConvertM2T(int minutes)
        {
            return string.Format("PT{0}H{1}M0S", minutes / 60, minutes % 60);
        }
    }
}
