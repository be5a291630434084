/*
 * Static file-system helpers: existence checks, create, copy and delete wrappers, and recursive
 * size and count queries. The wrappers log failures through LogHelper and return false instead of
 * throwing. The size and count helpers all go through GetAllFileList, so a missing directory gives
 * an empty list, zero bytes and zero files rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelriLix.Common
{
    /// <summary>
    /// 文件和目录助手类
    /// </summary>
    public class IoHelper
    {
        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// 创建目录，已存在或创建成功返回true
        /// </summary>
        public static bool CreateDir(string path)
        {
            try
            {
                // Directory.CreateDirectory also creates missing parent folders, so a nested path
                // works in one call.
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("创建目录失败：" + path, ex);
                return false;
            }
        }

        /// <summary>
        /// 复制文件（覆盖目标），成功返回true
        /// </summary>
        public static bool CopyFile(string sourcePath, string destPath)
        {
            try
            {
                string dir = Path.GetDirectoryName(destPath);
                // The destination folder is created first because File.Copy fails when it does not
                // exist. A bare file name has no directory part and skips this step.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                // Passing true overwrites an existing destination file instead of throwing.
                File.Copy(sourcePath, destPath, true);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("复制文件失败：" + sourcePath, ex);
                return false;
            }
        }

        public static bool DeleteFile(string path)
        {
            try
            {
                // A file that is already absent counts as success, so true means the file is gone
                // afterwards, not that something was deleted.
                if (File.Exists(path))
                    File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("删除文件失败：" + path, ex);
                return false;
            }
        }

        /// <summary>
        /// 目录（含子目录）下的所有文件
        /// </summary>
        public static List<FileInfo> GetAllFileList(string directory)
        {
            if (!Directory.Exists(directory))
                return new List<FileInfo>();
            // Walking all subdirectories can throw, for example on a folder without access rights,
            // and that exception is not caught here.
            return new DirectoryInfo(directory).GetFiles("*", SearchOption.AllDirectories).ToList();
        }

        /// <summary>
        /// 目录（含子目录）下所有文件的总字节数
        /// </summary>
        public static long GetAllFileLengthFromDirectory(string directory)
        {
            return GetAllFileList(directory).Sum(f => f.Length);
        }

        /// <summary>
        /// 目录（含子目录）下的文件个数
        /// </summary>
        public static int GetFileNumberFromDirectory(string directory)
        {
            return GetAllFileList(directory).Count;
        }

        /// <summary>
        /// 多个文件或目录的总字节数
        /// </summary>
        public static long GetAllFileTotalLength(IEnumerable<string> paths)
        {
            long length = 0;
            foreach (string path in paths)
            {
                // Each path counts as a file, as a directory summed recursively, or as nothing
                // when it does not exist. For example, a 100-byte file plus a folder holding 50
                // bytes gives 150.
                if (File.Exists(path))
                    length += new FileInfo(path).Length;
                else if (Directory.Exists(path))
                    length += GetAllFileLengthFromDirectory(path);
            }
            return length;
        }

        /// <summary>
        /// 路径是文件返回 {"file":文件名}，是目录返回 {"directory":目录名}，都不是返回空
        /// </summary>
        public static Dictionary<string, string> getFileNameOrDirectoryName(string path)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (File.Exists(path))
                result.Add("file", Path.GetFileName(path));
            else if (Directory.Exists(path))
                result.Add("directory", new DirectoryInfo(path).Name);
            return result;
        }
    }
}
