// Stand-in for SevenZipSharp (not served): reads the archive through SharpCompress (7z, zip, rar, tar) instead of 7z.dll.
using SharpCompress.Archives;
using SharpCompress.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SevenZip
{
    public abstract class SevenZipBase
    {
        /// <summary>
        /// The native library is not used here; the path is kept only.
        /// </summary>
        public static string LibraryPath { get; private set; }

        public static void SetLibraryPath(string libraryPath)
        {
            LibraryPath = libraryPath;
        }
    }

    /// <summary>
    /// SevenZipSharp's ArchiveFileInfo is a struct with more fields. Here it is a class and only
    /// these four properties are filled, so every copy of a reference sees the same changed values.
    /// </summary>
    public class ArchiveFileInfo
    {
        public int Index { get; set; }

        public string FileName { get; set; }

        public bool IsDirectory { get; set; }

        public long Size { get; set; }
    }

    public class SevenZipExtractor : SevenZipBase, IDisposable
    {
        private IArchive archive;
        private readonly List<IArchiveEntry> entries;

        public SevenZipExtractor(string archiveFullName)
        {
            archive = ArchiveFactory.Open(archiveFullName);
            entries = archive.Entries.ToList();
            ArchiveFileData = new ReadOnlyCollection<ArchiveFileInfo>(entries.Select((e, i) => new ArchiveFileInfo
            {
                Index = i,
                FileName = e.Key.Replace('/', System.IO.Path.DirectorySeparatorChar).TrimEnd(System.IO.Path.DirectorySeparatorChar),
                IsDirectory = e.IsDirectory,
                Size = e.Size,
            }).ToList());
        }

        public ReadOnlyCollection<ArchiveFileInfo> ArchiveFileData { get; private set; }

        /// <summary>
        /// Extracts the entries with the given indexes under directory, keeping their paths.
        /// </summary>
        public void ExtractFiles(string directory, params int[] indexes)
        {
            foreach (int index in indexes)
            {
                IArchiveEntry entry = entries[index];
                string target = System.IO.Path.Combine(directory, ArchiveFileData[index].FileName);
                if (entry.IsDirectory)
                {
                    System.IO.Directory.CreateDirectory(target);
                    continue;
                }
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                entry.WriteToFile(target, new ExtractionOptions { Overwrite = true });
            }
        }

        public void Dispose()
        {
            if (archive != null)
            {
                archive.Dispose();
                archive = null;
            }
        }
    }
}
