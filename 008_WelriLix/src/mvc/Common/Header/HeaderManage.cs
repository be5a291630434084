/*
 * Downloads missing avatars into the local cache and records their paths. DownloadHeader gets
 * users from HeaderDownloadHelper and adds them to an instance queue. DownloadNext drains the
 * queue in batches of up to 50, downloading each avatar in turn with FileDownloadService.
 * Successful userNo-to-path pairs go to UserIconProxy.UpdateIcon. The static directory fields must
 * be set before downloading, because file paths are built under Size100Dir. ClearHeader deletes
 * the cached files so the next pass downloads them again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.mvc.proxys;
using WelriLix.Services.FileService;

namespace WelriLix.mvc.Common.Header
{
    /// <summary>
    /// The directory paths are static and shared by all instances, while the pending-user queue
    /// belongs to each instance.
    /// </summary>
    class HeaderManage : IDisposable
    {
        //头像缓存路径
        public static string DownloadDir;

        //普通头像
        public static string NomalDir;

        //尺寸100
        public static string Size100Dir;

        //尺寸50
        public static string Size50Dir;

        /// <summary>
        /// 清除缓存的头像（各尺寸的头像文件），之后重新下载生成
        /// </summary>
        public static void ClearHeader()
        {
            // Null, empty or missing directories are skipped. Only files directly in each
            // directory are deleted, so subfolders remain.
            foreach (string dir in new[] { DownloadDir, NomalDir, Size100Dir, Size50Dir })
            {
                if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(dir))
                {
                    File.Delete(file);
                }
            }
        }


        /// <summary>
        /// Filled by Download and drained up to 50 entries at a time by GetDownloadUser. Entries
        /// queued by any caller are handled by the next drain.
        /// </summary>
        Queue<KeyValuePair<string, User>> _queueUser = new Queue<KeyValuePair<string, User>>();
        #region 下载过程

        /// <summary>
        /// 下载
        /// </summary>
        public void DownloadHeader()
        {
            // Returns at once. The async lambda makes StartNew produce a Task<Task> that is never
            // kept, so callers get no handle on completion. Before downloading, it waits a random
            // 5000 to 599999 ms on that thread.
            Task.Factory.StartNew(async () =>
            {   
                //获取没保存到本地的用户
                var dict = HeaderDownloadHelper.GetDownloadHeadUser();

                // Returning here when nothing is missing also skips the long random wait.
                if (dict == null || !dict.Any())
                {
                    return;
                }

                //随机休眠一段时间再下载
                Thread.Sleep(new Random().Next(5000, 600000));

                //批量下载
                await Download(dict);
            });
        }

        /// <summary>
        /// 下载单个用户
        /// </summary>
        /// <param name="userNo"></param>
        public async Task DownloadHeader(string userNo)
        {
            //获取没保存到本地的用户
            var dict = HeaderDownloadHelper.GetDownloadHeadUser(userNo);

            //批量下载
            await Download(dict);

        }

        /// <summary>
        /// 下载
        /// </summary>
        async Task Download(Dictionary<string, User> dict)
        {

            // A null or empty dictionary does nothing.
            if (dict != null && dict.Any())
            {
                foreach (var item in dict)
                {
                    this._queueUser.Enqueue(item);
                }

                await DownloadNext();

            }

        }

        /// <summary>
        /// 下载后递归
        /// </summary>
        async Task DownloadNext()
        {
            // Each level handles up to 50 users and the recursion ends on an empty batch. For
            // example, 120 queued users run as 50, 50 and 20, then an empty call stops.
            var dict = GetDownloadUser();
            if (dict.Any())
            {
                //批量下载
                await BatchDownloadUserHead(dict);

                await DownloadNext();
            }

        }

        /// <summary>
        /// 批量下载头像
        /// </summary>
        /// <param name="dict"></param>
        async Task BatchDownloadUserHead(Dictionary<string, User> dict)
        {

            //下载成功的
            Dictionary<string, string> dictUserIco = new Dictionary<string, string>();


            //循环下载每个头像
            foreach (var item in dict)
            {
                // Downloads run one after another, each awaited before the next begins.
                var fileName = await DownloadUserHead(item.Value);

                if (!string.IsNullOrEmpty(fileName))
                {
                    dictUserIco[item.Key] = fileName;
                }
            }


            dict = null;

            //批量更新数据表的HeadIconPath
            if (dictUserIco.Any())
            {
                // Called only when at least one download succeeded, keyed by the UserNo the helper
                // used as the dictionary key.
                UserIconProxy.Instance.UpdateIcon(dictUserIco);
            }

        }

        /// <summary>
        /// 下载单个头像
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        async Task<string> DownloadUserHead(User user)
        {
            try
            {
                // GetInstanceWithoutCaching gives a fresh FileDownloadService for each avatar
                // instead of a shared one.
                var fileService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstanceWithoutCaching<FileDownloadService>();

                var destination = HeaderDownloadHelper.GetUserHeadFileName(user);
                var isSuccess = await fileService.StartDownload(0, destination, user.HeadUrl, null, false);

                if (isSuccess == false)
                {
                    // Removing the failed file keeps GetDownloadHeadUser from treating it as
                    // already present on a later pass.
                    File.Delete(destination);
                    return null;
                }
                else
                {
                    return destination;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and the user counts as a failure, so they are left out of the
                // UpdateIcon batch.
                LogHelper.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取50条
        /// </summary>
        /// <returns></returns>
        Dictionary<string, User> GetDownloadUser()
        {
            Dictionary<string, User> d = new Dictionary<string, User>();
            // Batch size; the loop stops early once the queue is empty.
            int takeNum = 50;
            for (int i = 0; i < takeNum; i++)
            {

                if (!this._queueUser.Any())
                {
                    break;
                }

                var item = this._queueUser.Dequeue();
                d.Add(item.Key, item.Value);
            }

            return d;
        }



        #endregion

        /// <summary>
        /// Does nothing; queued users are not cleared on dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
