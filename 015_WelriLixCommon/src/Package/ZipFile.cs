/*
 * Extracts an archive through the 7-Zip library one entry at a time and lazily yields the paths of
 * extracted files, optionally deleting the archive once every entry has been processed.
 */
using SevenZip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelriLix.Common.Package
{
    public class ZipFile
    {
        /// <summary>
        /// As an iterator, nothing runs until enumeration starts; if the caller stops early, the
        /// finally block disposes the extractor and the archive is not deleted.
        /// </summary>
        public static IEnumerable<string> Decompression(string path, string decomPath, bool isDeleteFile = false)
        {
            // Must precede creating the extractor; 7z.dll is expected in the application's base
            // directory.
            SevenZipBase.SetLibraryPath(string.Format("{0}\\7z.dll", AppDomain.CurrentDomain.BaseDirectory));
            var zip = new SevenZip.SevenZipExtractor(path);
            try
            {
                string directoryname = string.Empty;
                if (decomPath != null)
                {
                    if (!Directory.Exists(decomPath))
                        Directory.CreateDirectory(decomPath);
                    directoryname = decomPath;
                }
                else
                    directoryname = Path.GetDirectoryName(path);
                for (int i = 0; i < zip.ArchiveFileData.Count; i++)
                {
                    var item = zip.ArchiveFileData[i];
                    zip.ExtractFiles(directoryname, item.Index);
                    // Directory entries are still extracted but never yielded.
                    if (item.IsDirectory == true)
                        continue;
                    yield return Path.Combine(directoryname, zip.ArchiveFileData[i].FileName);
                }
                directoryname = null;
                zip.Dispose();
                // Clearing the reference keeps the finally block from disposing again.
                zip = null;
                if (isDeleteFile == true)
                    File.Delete(path);
                yield break;
            }
            finally
            {
                if (zip != null)
                    zip.Dispose();
            }
        }
    }
}
