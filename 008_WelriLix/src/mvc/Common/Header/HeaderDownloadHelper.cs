/*
 * Picks which users still need an avatar downloaded and builds the local path for each avatar
 * file. Both public GetDownloadHeadUser overloads load users from UserProxy, either all users or
 * one by id, and pass them to the private overload. That overload keeps users with a non-blank
 * HeadUrl whose file under HeaderManage.Size100Dir does not exist yet, keyed by UserNo.
 * HeaderManage uses GetUserHeadFileName as the download target, so one name decides both whether a
 * file counts as present and where it is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.proxys;
using WelriLix.Services.FileService;

namespace WelriLix.mvc.Common.Header
{
    /// <summary>
    /// 头像下载辅助类
    /// </summary>
    public class HeaderDownloadHelper
    {

        /// <summary>
        /// 获取本地未保存的头像用户
        /// +通讯录更新头像下载到线程缓存
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, User> GetDownloadHeadUser()
        {
            return GetDownloadHeadUser(UserProxy.Instance.GetAll());

            
        }

        /// <summary>
        /// 获取本地未保存的头像用户
        /// +好友更新头像下载到线程缓存
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, User> GetDownloadHeadUser(string userId)
        {
            // If this lookup yields null, the single-element array holds null and the loop skips
            // it, giving an empty dictionary.
            var user = UserProxy.Instance.GetUserBy(userId);

            return GetDownloadHeadUser(new User[] { user });


        }

        static Dictionary<string, User> GetDownloadHeadUser(IEnumerable<User> users)
        {
            
            Dictionary<string, User> dict = new Dictionary<string, User>();

            if (users == null)
            {
                return dict;
            }

            foreach (var item in users)
            {
                // Skips null users and users whose HeadUrl is blank, since there is nothing to
                // fetch for them.
                if (!(item != null && GetIsExitsHead(item)))
                {
                    continue;
                }

                var headFileName = GetUserHeadFileName(item);

                //忽略已存在用户
                if (File.Exists(headFileName))
                {
                    continue;
                }

                // The indexer is used instead of Add, so a duplicate UserNo keeps the last user
                // instead of throwing.
                dict[item.UserNo] = item;
            }


            return dict;
        }

        /// <summary>
        /// 是否存在头像
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        static bool GetIsExitsHead(User user)
        {
            return !string.IsNullOrWhiteSpace(user.HeadUrl);
        }

        /// <summary>
        /// 获取缓存路径+头像文件名称
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static string GetUserHeadFileName(User user)
        {
            // Example: UserNo "u1" with HeadUrl "a/b/c.png" gives key "a,b,c.png" and the file
            // "u1_a,b,c.png". HeadUrl "x/y" has no extension, so it becomes "u1_x,y.jpg".
            var key = GetHeadKey(user.HeadUrl);
            if (!Path.HasExtension(key))
            {
                key += ".jpg";
            }

            return Path.Combine(HeaderManage.Size100Dir, string.Format("{0}_{1}", ReplaceInvalidFileNameChars(user.UserNo), key));
        }


        static string GetHeadKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            // Slashes become commas first, so URL segments stay inside one file name instead of
            // forming subfolders. Other invalid characters then become '_'.
            return ReplaceInvalidFileNameChars(key.Replace("/", ","));
        }

        static string ReplaceInvalidFileNameChars(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // Replaces every character Path.GetInvalidFileNameChars reports for this platform.
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }

            return name;
        }
    }
}
