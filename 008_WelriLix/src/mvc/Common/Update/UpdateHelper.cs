/*
 * Keeps the separate updater executable current and migrates the local database. UpdateProgram
 * compares the version of Update.exe beside the application with curUpdateVersion. When the
 * version differs or the file is missing, a background task closes any running updater and copies
 * a staged Update.exe from the UpdateTemp folder over it. UpdateDb raises the stored database
 * version one migration at a time and saves the final number in AppInitProxy. CopyDirectory is a
 * standalone recursive copy that keeps files already at the destination.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using WelriLix.Common;
using WelriLix.DataAccess.Sqlite;
using WelriLix.mvc.Common.Header;
using WelriLix.Properties;
using WelriLix.proxys;

namespace WelriLix.mvc.Common.Update
{
    public class UpdateHelper
    {
        private const int innerVersion = 17;
        public static string ShowVersion = "V8.0";
        public static string ProductCode = "welrilix_pc_v8";
        private static string curUpdateVersion = "3.2.9.2";

        /// <summary>
        /// previousVersion is not read and the result is always true. The updater check finishes in
        /// the background, so true does not mean Update.exe has been replaced yet.
        /// </summary>
        public static bool UpdateProgram(string previousVersion)
        {
            CheckUpdate();
            return true;
        }

        private static string updateExeName = "Update";
        private static string updateExeExName = updateExeName + ".exe";

        private static void CheckUpdate()
        {
            try
            {
                var exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, updateExeExName);
                bool flag = false;
                if (File.Exists(exePath))
                {
                    var fileVerInfo = FileVersionInfo.GetVersionInfo(exePath);
                    if (fileVerInfo.ProductVersion != curUpdateVersion)
                        flag = true;
                }
                else
                {
                    flag = true;
                }
                if (flag)
                {
                    // The catch below covers only the version check, because this task runs after
                    // CheckUpdate returns. Copy failures inside the task are caught and logged by
                    // MoveUpdateExe.
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(1000);//等突然软件完全退出
                        // A running updater keeps Update.exe open. Each instance is asked to close
                        // its main window and is killed when CloseMainWindow returns false.
                        Process[] processes = System.Diagnostics.Process.GetProcessesByName(updateExeName);
                        foreach (Process p in processes)
                        {
                            if (!p.CloseMainWindow())
                            {
                                p.Kill();
                            }
                        }
                        MoveUpdateExe(updateExeExName);
                    });
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(typeof(UpdateHelper), "移动更新程序出错:" + e);
            }
        }

        /// <summary>
        /// Copies the staged file from BaseDirectory plus UpdateTemp into BaseDirectory,
        /// overwriting the old one, then deletes the staged copy so a later call finds nothing to
        /// move. When the folder or file is absent the call does nothing.
        /// </summary>
        private static void MoveUpdateExe(string name)
        {
            // Once any attempt throws, repeat stays true and the loop retries with no delay until
            // i passes 20, giving at most 21 attempts (i = 0 through 20).
            bool repeat = false;
            int i = 0;
            do
            {
                if (i > 20)
                {
                    break;
                }
                try
                {
                    var updateDir = string.Format("{0}UpdateTemp", AppDomain.CurrentDomain.BaseDirectory);
                    if (Directory.Exists(updateDir))
                    {
                        var sourceFile = string.Format(@"{0}\{1}", updateDir, name);
                        if (File.Exists(sourceFile))
                        {
                            var targetFile = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, name);
                            File.Copy(sourceFile, targetFile, true);
                            File.Delete(sourceFile);
                        }
                    }
                }
                catch (Exception e)
                {
                    repeat = true;
                    LogHelper.WriteLog(typeof(UpdateHelper), "移动文件失败：" + name + ":" + e);
                }
                i++;
            } while (repeat);

        }

        /// <summary>
        /// 动态更新数据库
        /// </summary>
        public static void UpdateDb()
        {
            // Each step applies the migration for the version the database is currently at. For
            // example, DbVersion 3 and DbCurVersion 6 run cases 3, 4 and 5 in order, then store 6.
            // Versions with no case, such as 0 or 7, pass with no change. If DbVersion is already
            // at or above DbCurVersion, nothing runs and the value is written back unchanged.
            var curDbver = AppInitProxy.Instance.DbVersion;
            for (; curDbver < AppInitProxy.Instance.DbCurVersion; curDbver++)
            {
                switch (curDbver)
                {
                    case 1://更新版本2.8.0.8
                        new userInfoDAL().UpdateDbVersion(curDbver);
                        new OrganizationDAL().UpdateDbVersion(curDbver);
                        new UsergroupDal().UpdateDbVersion(curDbver);
                        new relativeDAL().UpdateDbVersion(curDbver);
                        new usermemberDAL().UpdateDbVersion(curDbver);
                        new usersettingDAL().UpdateDbVersion(curDbver);
                        new noticeMessageDAL().UpdateDbVersion(curDbver);
                        new messageReplyDAL().UpdateDbVersion(curDbver);
                        new historyMessageDAL().UpdateDbVersion(curDbver);
                        new groupMessageDAL().UpdateDbVersion(curDbver);
                        new chatMessageDAL().UpdateDbVersion(curDbver);
                        break;
                    case 2://更新版本2.8.0.8
                        FileProxy.GetInstance().CreateFileIdUniqueIndex();
                        break;
                    case 3://更新版本2.9.0.0 支持第三方用户创建表
                        ThirdMessageDal.CreateTable();
                        break;
                    case 4://更新版本3.0.0.5 语音消息
                        ChatVoiceDal.CreateTable();
                        break;
                    case 5://更新版本消息MsgId
                        new noticeMessageDAL().InsertMsgIdColumn();
                        new chatMessageDAL().InsertMsgIdColumn();
                        new groupMessageDAL().InsertMsgIdColumn();
                        break;
                    case 6://更新图片压缩
                        HeaderManage.ClearHeader();
                        break;
                    default:
                        break;
                }
            }
            // This is written only after every step has run. A migration that throws leaves
            // DbVersion as it was, so all those steps would run again on a later call.
            AppInitProxy.Instance.DbVersion = curDbver;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <returns></returns>
        public static KeyValuePair<bool,string> Uploading()
        {
            bool succeed = false;
            string info = "更新失败";
            try
            {
                succeed = true;         
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }

            return new KeyValuePair<bool, string>(succeed, info);
        }
        /// <summary>   
        /// 复制文件夹中的所有内容   
        /// </summary>   
        /// <param name="sourceDirPath">复制的源目录的路径</param>   
        /// <param name="saveDirPath">复制到指定的目录的路径</param>   
        public static void CopyDirectory(string sourceDirPath, string saveDirPath)
        {
            try
            {
                if (!Directory.Exists(saveDirPath))
                {
                    Directory.CreateDirectory(saveDirPath);
                }

                //创建文件夹中以文件
                foreach (string filePath in Directory.GetFiles(sourceDirPath))
                {
                    string fileSavePath = Path.Combine(saveDirPath, Path.GetFileName(filePath));

                    if (!File.Exists(fileSavePath))
                    {
                        File.Copy(filePath, fileSavePath, true);
                    }
                }

                //创建文件夹中的文件夹中的文件
                foreach (var directoryPath in Directory.GetDirectories(sourceDirPath))
                {
                    CopyDirectory(directoryPath,
                                  Path.Combine(saveDirPath,
                                               Path.GetFileName(directoryPath)));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("复制文件夹中的所有内容方法异常！异常信息：" + ex);
                LogHelper.SaveLogInfo(typeof(UpdateHelper), "复制文件夹中的所有内容方法异常！异常信息：" +ex);
            }
        }
    }
}
