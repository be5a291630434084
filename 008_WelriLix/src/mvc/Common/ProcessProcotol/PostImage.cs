using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.Common.Request;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.File;
using WelriLix.PlainObject.MvcModel.Message;
using FileType = WelriLix.PlainObject.Enum.FileType;

namespace WelriLix.mvc.Common.ProcessProcotol
{
    /// <summary>
    /// 聊天图片上传到文件服务器
    /// </summary>
    public static class PostImage
    {
        /// <summary>
        /// 单张图片上传的最长等待
        /// </summary>
        private const int UploadTimeout = 5 * 60 * 1000;

        /// <summary>
        /// 上传图片（返回未启动的任务）；全部上传成功时结果为true
        /// </summary>
        public static Task<bool> UploadFile(List<Imagevo> images, string targetId, FileUserType userType, FileType fileType,
            string userName, string password, string address, int port)
        {
            return new Task<bool>(() =>
            {
                string url = GetFileURL.getUploadFileURL(address, port.ToString(), userType);
                foreach (Imagevo image in images)
                {
                    string path = string.IsNullOrEmpty(image.SendImageLocation) ? image.ImageLocation : image.SendImageLocation;
                    JsonFileSendInfo sendInfo = new JsonFileSendInfo
                    {
                        Cversion = "100",
                        UserNo = userName,
                        Password = password,
                        Licensee = targetId,
                        FileUserType = userType,
                        FileId = image.FileId,
                        FilePath = path,
                        FileType = fileType
                    };
                    string json = RequestJsonFileSend.GetJsonValue(sendInfo);
                    if (!Upload(path, image.FileId, json, url))
                    {
                        return false;
                    }
                }
                return true;
            });
        }

        private static bool Upload(string path, string fileId, string json, string url)
        {
            bool isSuccess = false;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                HttpUploadHelper helper = new HttpUploadHelper();
                helper.UploadCompleted += (sender, e) =>
                {
                    isSuccess = e.Status == UploadStatus.Success;
                    done.Set();
                };
                helper.StartUpload(path, fileId, json, url);
                if (!done.WaitOne(UploadTimeout))
                {
                    helper.IsCancelUpload = true;
                    LogHelper.WriteLog(typeof(PostImage), "上传图片超时：" + Path.GetFileName(path));
                    return false;
                }
            }
            return isSuccess;
        }
    }
}
