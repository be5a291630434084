/*
 * Extension and static helpers that turn local files into upload metadata, reconcile that metadata
 * with earlier pending progress, and build upload parameters, lengths and file keys. Most per-file
 * work is handed to a helper that TypeFileFactory returns for a file's Type or size, so these
 * methods mostly pick a helper, loop and merge. Building metadata calls TypeFileFactory.Init first
 * and reads the results back with GetFileMetaInfos, so that factory state is shared between those
 * calls. The rest of the file manages a per-key temporary folder under the user app-data
 * directory, which can either be emptied except for its config.txt or removed entirely.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Reloader.Upload.Core;
using CommonLib.Common;
using CommonLib;
using Reloader.Upload;
using Reloader.Model;
namespace Reloader.Common{
   public static class UploadFileEx
    {
       /// <summary>
       /// 通过文件建立元数据信息
       /// </summary>
       /// <param name="filePaths"></param>
       /// <param name="srcDir"></param>
       /// <param name="destDir">目标路径，必须是绝对路径，且不能以划线\结尾</param>
       /// <param name="maxLength">单个文件的最大长度</param>
       /// <returns></returns>
       public static IEnumerable<FileMetaConfigInfo> CreateFileMetaInfos(this IEnumerable<string> filePaths, string srcDir, string destDir, int maxLength)
       {
           // Init must run before the helpers are requested and files are added, because
           // GetFileMetaInfos afterwards collects what those helpers gathered.
           TypeFileFactory.Init(srcDir, destDir, maxLength);
           // filePaths is enumerated twice, once here and once by the loop. onlyOneFile is true
           // when there are zero or one paths, and it is passed to every helper lookup.
           var onlyOneFile = filePaths.Count() <= 1;
           foreach (var path in filePaths)
           {
               var info = new FileInfo(path);
               // The helper is chosen from this file's byte length against maxLength, so files of
               // different sizes in one call may go to different helpers.
               var ff = TypeFileFactory.GetTypeFileHelper(info.Length, maxLength, onlyOneFile);
               ff.AddFile(path, info.Length);
           }
           return TypeFileFactory.GetFileMetaInfos();          
       }
       /// <summary>
       /// 通过文件建立元数据信息
       /// </summary>
       /// <param name="fileDirs"></param>
       /// <param name="destDir">目标路径，必须是绝对路径，且不能以划线\结尾</param>
       /// <param name="maxLength">单个文件的最大长度</param>
       /// <param name="isDir">是否是目录下的路径，true:是目录下的文件或目录，其值更新到destDir后是新的destDir
       ///false:是文件路径，所有的路径都在fileDirs集合里面
       /// </param>
       /// <returns></returns>
       public static IEnumerable<FileMetaConfigInfo> CreateFileMetaInfos(this IEnumerable<string> fileDirs,string destDir, int maxLength, bool isDir)
       {
          
           // This is an iterator, so nothing is scanned until the caller enumerates it. Each entry
           // re-runs the first overload, which calls Init again, and its results are fully yielded
           // before the next entry starts.
           foreach (var dir in fileDirs)
           {
               // Files for which ClearZeroFile filters them out never reach the metadata step.
               var filePaths = dir.GetAllFileFromFolder(isDir).ClearZeroFile();
               var srcDir = dir;
               if (!isDir)
               {
                   // With isDir false each entry is a file path, so its parent folder becomes the
                   // source root. For example, C:\a\b.txt gives C:\a.
                   srcDir = Path.GetDirectoryName(dir);
               }               
               foreach (var fileInof in filePaths.CreateFileMetaInfos(srcDir, destDir, maxLength))
               {
                   yield return fileInof;
               }
           }
       }

       /// <summary>
       /// 获取所有的需要上传的元数据信息
       /// </summary>
       /// <param name="localConfigInfos"></param>
       /// <returns></returns>
       public static IEnumerable<FileMetaConfigInfo> CalcNeedUploadConfigInfos(this IEnumerable<FileMetaConfigInfo> localConfigInfos, List<PendingFileInfo> pendingFiles)
       {
           // The input is materialized once so the early return and the loop use the same items.
           var FileMetaConfigInfos = localConfigInfos.ToList();
           // With no pending progress, every local file needs a full upload.
           if (pendingFiles == null || !pendingFiles.Any())
           {
               return FileMetaConfigInfos;
           }
           var needUploadFiles = new List<FileMetaConfigInfo>();         
           foreach (var configInfo in FileMetaConfigInfos)
           {
               // Matching is by Key with a linear search per file. Example: local A, B, C, where
               // pending A is complete and B is partial, gives [B adjusted by its helper, C].
               var temp = pendingFiles.FirstOrDefault(m => m.Key == configInfo.Key);
               if (temp == null)
               {
                   needUploadFiles.Add(configInfo);
               }
               else
               {
                   if (temp.IsComplete)
                   {
                       continue;
                   }
                   var info = GetNeedUpoadConfigInfo(configInfo, temp);
                   needUploadFiles.Add(info);
               }
              
           }
           return needUploadFiles;
       }

       private static FileMetaConfigInfo GetNeedUpoadConfigInfo(FileMetaConfigInfo info, PendingFileInfo pendingFileInfo)
         {
            // The helper for info.Type builds the reduced metadata from what the pending record
            // shows is still missing.
            return TypeFileFactory.GetTypeFileHelper(info.Type).GetNeedUpoadConfigInfo(info, pendingFileInfo);
         }

       /// <summary>
       /// 获取上传文件的长度
       /// </summary>
       /// <param name="info"></param>
       /// <returns></returns>
       public static long GetUploadFileLength(this UploadFileProcessInfo info)
       {
           // A null info or a null PendingFiles list counts as zero bytes uploaded.
           if (info == null)
           {
               return 0;
           }
           if (info.PendingFiles == null)
           {
               return 0;
           }
           // Each pending file's uploaded length comes from the helper for its own Type, so
           // different types may count progress differently.
           return info.PendingFiles.Sum(pendingFile => TypeFileFactory.GetTypeFileHelper(pendingFile.Type).GetUploadLength(pendingFile));
       }
       /// <summary>
       /// 获取所有文件的长度
       /// </summary>
       /// <param name="filesConfigInfos"></param>
       /// <returns></returns>
       public static long GetTotalFileLength(this IEnumerable<FileMetaConfigInfo> filesConfigInfos)
       {
           // Sums the declared Size of every entry; an empty sequence gives 0.
           return filesConfigInfos.Sum(configInfo => configInfo.Size);          
       }
       /// <summary>
       /// 创建参数
       /// </summary>
       /// <param name="fileMetaConfigInfos"></param>
       /// <param name="clientId"></param>
       /// <returns></returns>
       public static IEnumerable<FileUploadParam> CreateUploadParams(this IEnumerable<FileMetaConfigInfo> fileMetaConfigInfos, string clientId)
       {
           // Parameters are yielded lazily, file by file, in the order the helper produces them
           // for each file.
           foreach (var info in fileMetaConfigInfos)
           {
               var helper = TypeFileFactory.GetTypeFileHelper(info.Type);
               foreach (var param in helper.CreateUploadParams(clientId, info))
               {
                   yield return param;
               }

           }
          
       }
       /// <summary>
       /// 根据一次上传失败的文件创建参数
       /// </summary>
       /// <param name="errorFiles">上传失败的文件</param>
       /// <param name="clientId">客户ID</param>
       /// <param name="fileMetaConfigInfos">所有的文件</param>
       /// <returns></returns>
       public static IEnumerable<FileUploadParam> CreateUploadParams(this IEnumerable<ErrorFileInfo> errorFiles,string clientId,IEnumerable<FileMetaConfigInfo> fileMetaConfigInfos)
       {
           foreach (var errorInfo in errorFiles)
           {
               // An error entry whose Key matches no known metadata is skipped silently.
               var configInfo = fileMetaConfigInfos.FirstOrDefault(m => m.Key == errorInfo.Key);
               if (configInfo == null)
               {
                   continue;
               }
               var helper = TypeFileFactory.GetTypeFileHelper(configInfo.Type);
               // The failed-file record is passed so the helper can create parameters for the
               // failed part only.
               foreach (var param in helper.CreateUploadParams(clientId, configInfo,errorInfo))
               {
                   yield return param;
               }
           }
       }
       /// <summary>
       /// 判断是否已经存在
       /// </summary>
       /// <param name="uploadParams"></param>
       /// <param name="param"></param>
       /// <returns></returns>
       public static bool IsExistsParam(this IEnumerable<FileUploadParam> uploadParams, FileUploadParam param)
       {
            // The equality rule comes from the helper for the searched param's Type and is applied
            // to every existing entry.
            var helper = TypeFileFactory.GetTypeFileHelper(param.Type);
            return uploadParams.FirstOrDefault(pa => helper.UploadParamEqual(param, pa)) != null;
           
       }

       public static byte[] GetFileParamData(this FileUploadParam param)
       {
           return TypeFileFactory.GetTypeFileHelper(param.Type).GetFileData(param);
       }

       /// <summary>
       /// 获取上传文件的Key
       /// </summary>
       /// <param name="filesConfigInfos"></param>
       /// <param name="pendingFileInfos"></param>
       /// <param name="clientId"></param>
       /// <returns></returns>
       public static Dictionary<string,string> GetUploadFilesKey(this IEnumerable<FileMetaConfigInfo> filesConfigInfos,
           string clientId, IEnumerable<PendingFileInfo> pendingFileInfos)
       {
           var dictionary = new Dictionary<string, string>();
           foreach (var info in filesConfigInfos)
           {
               var dic = TypeFileFactory.GetTypeFileHelper(info.Type).GetUploadFilesKey(info, info.ZipSrcDir, clientId, pendingFileInfos);
               foreach (var kvp in dic)
               {
                   // The indexer is used rather than Add, so when two helpers return the same key
                   // the later value overwrites the earlier one instead of throwing.
                   dictionary[kvp.Key] = kvp.Value;
               }
           }
           return dictionary;
       }
       /// <summary>
       /// 获取上传文件数据的文件夹名
       /// </summary>
       /// <param name="key">上传文件的Key</param>
       /// <returns></returns>
       public static string GetUploadTempDir(string key)
       {
           // Example: key "abc" gives <userAppDataDirectory>\TempData\abc. Every temp-file method
           // derives its folder from this.
           return Path.Combine(Model.CONSTANT.userAppDataDirectory, "TempData", key);
       }
       /// <summary>
       /// 获取上传文件数据的配置信息
       /// </summary>
       /// <param name="key">上传文件的Key</param>
       /// <returns></returns>
       public static string GetUploadConfigFileName(string key)
       {
           return Path.Combine(GetUploadTempDir(key), "config.txt");
       }
       /// <summary>
       /// 删除上传文件数据的临时文件，除配置信息，因为其保存了相关的上传信息
       /// </summary>
       /// <param name="key">上传文件的Key</param>
       public static void DeleteUploadTempFiles(string key)
       {
           // A missing folder means there is nothing to clean.
           var path = GetUploadTempDir(key);
           if(!Directory.Exists(path)){
               return;
           }
           var info = new DirectoryInfo(path);
           foreach (var subInfo in info.GetDirectories())
           {
               try
               {
                   // Subfolders are removed recursively. A failure is written to the console and
                   // the loop goes on, so cleanup is best effort.
                   Directory.Delete(subInfo.FullName, true);
               }
               catch (Exception ex)
               {
                   Console.WriteLine(ex);
               }
           }
           var configFileName = UploadFileEx.GetUploadConfigFileName(key);
           foreach (var file in info.GetFiles())
           {
               // config.txt is kept by an exact string match on the full path, so the folder's
               // upload record survives.
               if (file.FullName == configFileName)
               {
                   continue;
               }
               try
               {
                   file.Delete();
               }
               catch (Exception ex)
               {
                   Console.WriteLine(ex);
               }
           }
       }

       /// <summary>
       /// 删除资源,在远程确定该资源是完整的，并发送一个命令通知删除该资源（完全删除）.
       /// 避免每次传完文件后服务器需要处理一个文件合成任务，因为你可以在传完后本地检查完整性
       /// 只有服务器检测到有异册再发一次
       /// </summary>
       /// <param name="key"></param>
       public static void DeleteResource(string key)
       {
           var path = GetUploadTempDir(key);
           if (!Directory.Exists(path))
           {
               return;
           }
           // Unlike DeleteUploadTempFiles, this removes config.txt as well, and a failure here
           // propagates to the caller.
           Directory.Delete(path, true);
       }

   }
}
