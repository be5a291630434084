/*
 * Groups files into zip archives whose summed source sizes stay within maxLength. Each file is
 * copied into a staging folder under destDir named "zip" plus an index. When the next file would
 * pass the limit, that folder is zipped to a matching .zip, the folder is deleted, the index
 * advances and a config entry is added for the archive. AddComplated flushes the last partial
 * batch, so it must follow the final AddFile. GetUploadFilesKey maps the service's paths inside an
 * archive back to local paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Reloader.Model;
using Ionic.Zip;
using Reloader.Common;
namespace Reloader.Upload
{
    public class ZipFileHelper : TypeFileHelper
    {
        /// <summary>
        /// Summed source bytes in the current staging folder; 0 means nothing is staged.
        /// </summary>
        private long _length;
        private string _destDir;
        private string _srcDir;
        private long _maxLength;
        private string _zipDir;
        private string _zipFileName;
        public override void Init(string srcDir, string destDir, long maxLength)
        {
            base.Init(srcDir, destDir, maxLength);
            if (maxLength <= 0)
            {
                throw new Exception("maxLength 必须大于0");
            }
            this._maxLength = maxLength;
            this._srcDir = srcDir;            
            this._destDir = destDir;
            this._length = 0;
            this.SetZipDir();
        }

        public override void AddFile(string filePath, long length)
        {
            // With max 100 and 60 staged, a 30-byte file stays in the batch (90); a further
            // 50-byte file makes 140, so the batch is zipped and the file starts a new one.
            var totalLength = this._length + length;
            if (totalLength <= this._maxLength)
            {
                this._length = totalLength;
                this.AddFile(filePath);
            }
            else
            {              
                // CompressFile runs before SetZipDir because it reads the current zip name; when
                // nothing is staged it returns null, but the index still advances.
                var info = CompressFile();
                AddIndex();
                SetZipDir();
                this.AddFile(filePath);
                // A single file larger than maxLength still ends up alone in its own batch.
                this._length = length;
                if (info != null)
                {
                    AddConfigInfo(info);
                }
            }
        }

        private  long _zipIndex = 1;
        private  void AddIndex()
        {
            // Wraps back to 1 instead of overflowing.
            if (this._zipIndex >= long.MaxValue)
            {
                this._zipIndex = 1;
            }
            else
            {
                this._zipIndex++;
            }
        }
        public override IEnumerable<FileMetaConfigInfo> AddComplated()
        {
            var fileMetaConfigInfo = this.CompressFile();
            if (fileMetaConfigInfo != null)
            {
                this.AddIndex();
                this.SetZipDir();
                AddConfigInfo(fileMetaConfigInfo);
            }
            
            return base.AddComplated();
        }

        private FileMetaConfigInfo CompressFile()
        {
            // Nothing staged means there is no archive to build.
            if (this._length == 0)
            {
                return null;
            }
            using (ZipFile zip = new ZipFile(Encoding.Default))
            {
                // Entry names are encoded with Encoding.Default; the staging folder is deleted
                // only after Save, and the length is reset for the next batch.
                zip.AddDirectory(this._zipDir);
                zip.Save(this._zipFileName);
            }
            Directory.Delete(this._zipDir, true);
            this._length = 0;
            return this.CreateConfigInfo();
        }

        private void AddFile(string filePath)
        {
            var srcDir = this._srcDir;
            // A trailing backslash is trimmed so that replacing the source root keeps the relative
            // path: srcDir C:\data\, file C:\data\a\b.txt and zipDir D:\out\zip1 give
            // D:\out\zip1\a\b.txt.
            if (this._srcDir.EndsWith(@"\"))
            {
                srcDir = this._srcDir.Substring(0, this._srcDir.Length-1);
            }
            string destfilePath = filePath.Replace(srcDir, this._zipDir);
            Directory.CreateDirectory(Path.GetDirectoryName(destfilePath));
            // Overwrites any earlier copy, then resets the copy's attributes to Normal.
            File.Copy(filePath, destfilePath, true);
            File.SetAttributes(destfilePath, FileAttributes.Normal);
        }

        private void SetZipDir()
        {
            // Index 3 gives destDir\zip3 and destDir\zip3.zip.
            this._zipDir = Path.Combine(this._destDir, "zip" + this._zipIndex.ToString());
            this._zipFileName = Path.Combine(this._destDir, "zip" + this._zipIndex.ToString()+".zip");
        }

        public override UploadFileType FileType
        {
            get { return UploadFileType.ZIP_FILES; }
        }

        private  FileMetaConfigInfo CreateConfigInfo()
        {
            var fileInfo = new FileInfo(this._zipFileName);
            var meta= CreateConfigInfo(this._zipFileName, fileInfo.Length);
            // The source root is stored with the entry so archive contents can be mapped back to
            // local files.
            meta.ZipSrcDir = this._srcDir;
            return meta;
        }

        public override Dictionary<string, string> GetUploadFilesKey(FileMetaConfigInfo configInfo, string srcDir, string clientId, IEnumerable<PendingFileInfo> pendingFileInfos)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            var infos = ServiceV8Helper.GetZipFileMappInfo(clientId, configInfo.Key);
            foreach (var info in infos)
            {
                // Service paths use '/', so they are converted to the local separator and joined
                // to srcDir; for a duplicate path, the later FileId wins.
                var key = info.FilePath.Replace('/', Path.DirectorySeparatorChar);
                key = Path.Combine(srcDir, key);
                dic[key] = info.FileId;
            }
            return dic;
        }

    }
}
