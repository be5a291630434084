/*
 * Keeps a login-screen background image in a BackgroundPath folder under the app directory.
 * GetLoginBackgroundPath returns the cached path while that file exists, otherwise the first image
 * file found in the folder tree. CheckAndUpdateLoginBackgroundPath asks DataService for a pushed
 * image and downloads it as "<id>.png" unless it is already there. The download-completed handler
 * then deletes the previous image and caches the new path. When the query fails, the currently
 * cached image file is deleted.
 */
using System;
using System.Threading.Tasks;
using WelriLix.PlainObject.Login.JsonModels;
using WelriLix.Services.IService;
using WelriLix.Common.Http;
using System.Windows;
using System.IO;
using WelriLix.Services.FileService;
using System.Linq;
using System.Collections.Generic;
using WelriLix.Common;
using GalaSoft.MvvmLight.Ioc;

namespace WelriLix.Services
{
    public class LoginBackgroundService : ILoginBackgroundService
    {
        /// <summary>
        /// Shared by the lookup, the download handler and the delete step; it may be null or point
        /// to a file that no longer exists.
        /// </summary>
        private string imageFileUrl;

        private string imageFolder = Path.Combine(ConfigService.GetAppDirectory(), "BackgroundPath");

        public string GetLoginBackgroundPath()
        {
            if (!string.IsNullOrEmpty(imageFileUrl) && File.Exists(imageFileUrl))
            {
                return imageFileUrl;
            }

            // If the folder exists but holds no image, the loop changes nothing and the previous
            // value of imageFileUrl is returned, which may be null.
            if (!Directory.Exists(imageFolder))
            {
                return "";
            }

            // The first image in enumeration order is used, searching subfolders too.
            foreach (var file in Directory.EnumerateFiles(imageFolder, "*", SearchOption.AllDirectories))
            {
                if (CheckIsImage(file))
                {
                    imageFileUrl = file;
                    break;
                }
            }

            return imageFileUrl;
        }

        private bool CheckIsImage(string path)
        {
            // The extension is lowercased, so "A.JPG" gives ".jpg" and matches.
            var ext = Path.GetExtension(path).ToLower();
            return new List<string>() {
                ".jpg", ".jpeg", ".png", ".bmp", ".gif",
            }.Contains(ext);
        }

        public async Task<bool> CheckAndUpdateLoginBackgroundPath()
        {
            var imagePush = DataService.Instance.GetFindRotateImages("P0001", 1, 0);
            // Success here means a non-null response, Status 0 and at least one item; only the
            // first item is used.
            if (imagePush != null && imagePush.Status == 0 && imagePush.Result.Count() > 0)
            {
                // '/' in the id is replaced so it can be used in a file name, e.g. "a/b" becomes
                // "a_b.png". The extension is always .png, whatever the source file is.
                var pathName = imagePush.Result[0].Id.Replace("/", "_");
                var filePath = Path.Combine(imageFolder, $"{pathName}.png");

                // An existing file counts as success without updating imageFileUrl.
                if (File.Exists(filePath))
                {
                    return true;
                }

                if (!Directory.Exists(imageFolder))
                {
                    Directory.CreateDirectory(imageFolder);
                }
                // A new downloader instance is taken from the container on each call, and the
                // completion handler is attached before the download starts.
                FileDownloadService fileDownloadService = SimpleIoc.Default.GetInstanceWithoutCaching<FileDownloadService>();
                fileDownloadService.DownloadCompleted += DownloadOnDownloadCompleted;
                await fileDownloadService.StartDownload(0, filePath, imagePush.Result[0].FilePath, null, false);
                LogHelper.SaveLogInfo(GetType(), $"广告位图片下载:{imagePush.Result[0].FilePath}=>{filePath}");
                return true;
            }
            else
            {
                // After this delete, imageFileUrl still holds the deleted path.
                // GetLoginBackgroundPath then fails its File.Exists check and rescans the folder.
                DeleteLoginBackgroundFile();
                LogHelper.SaveLogInfo(GetType(), "【LoginGetImageError】获取图片推送接口返回错误！");
                return false;
            }
        }

        private void DownloadOnDownloadCompleted(object sender, DownloadCompletedEventArgs e)
        {
            // The old image is deleted first, using the old imageFileUrl, and only then is the new
            // path stored. The delete also runs when the download did not succeed.
            DeleteLoginBackgroundFile();
            if (e.Status == DownloadStatus.Success)
            {
                imageFileUrl = e.FileName;
            }
        }

        /// <summary>
        /// 删除登录界面图片
        /// </summary>
        private void DeleteLoginBackgroundFile()
        {
            // File.Exists returns false for a null path, so with nothing cached this returns at
            // once.
            if (!File.Exists(imageFileUrl))
            {
                return;
            }
            try
            {
                File.Delete(imageFileUrl);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("删除文件处理异常:" + imageFileUrl + " " + ex.Message);
                Console.WriteLine(ex);
            }
        }
    }
}
