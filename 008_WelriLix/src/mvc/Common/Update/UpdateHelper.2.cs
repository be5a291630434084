/*
 * Keeps the installed program's parts current: it swaps in a newer Update.exe, copies a staged
 * update over the install folder, steps the local database schema forward one version at a time,
 * and runs the bundled .NET Framework installer when the registry shows an older runtime. The
 * UpdateTemp folder under the application base directory is the shared staging area. CheckUpdate
 * and MoveUpdateExe take only Update.exe from it, while StartSelfUpdate copies everything in it
 * and then deletes it. The file work runs on background tasks after a short delay, and most
 * failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WelriLix.PlainObject;
using System.Diagnostics;
using WelriLix.Common;
using WelriLix.DataAccess.Sqlite;
using WelriLix.mvc.Common.Header;
using WelriLix.proxys;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace WelriLix.mvc.Common.Update
{
    public class UpdateHelper
    {
        //本地数据库的内部版本号，当数据库有更新时，此版本号需要加1
        const int innerVersion = 17;

        //显示在界面上的版本号
        public static string ShowVersion = "V8.0";

        //产品编码
        public static string ProductCode = "welrilix_pc_v8";

        //当前的升级文件的版本
        private static string curUpdateVersion = "3.2.9.2";
        /// <summary>
        /// 升级文件名称
        /// </summary>
        private static string updateExeName = "Update";
        /// <summary>
        /// The process lookup in CheckUpdate uses updateExeName without the extension, because
        /// Process.GetProcessesByName matches names without ".exe"; file paths use this full name.
        /// </summary>
        private static string updateExeExName = updateExeName + ".exe";

        /// <summary>
        /// 实际上能升级的只有Update.exe
        /// </summary>
        /// <param name="previousVersion"></param>
        /// <returns></returns>
        public static bool UpdateProgram(string previousVersion)
        {
            //这里只判断是否写Update.exe空
            CheckUpdate();
            return true;
        }

        private static void CheckUpdate()
        {
            try
            {
                // A swap is needed when Update.exe is missing from the base directory, or when its
                // ProductVersion string differs from curUpdateVersion in any way, older or newer.
                bool needMove = false;
                string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, updateExeExName);
                if (File.Exists(exePath))
                {
                    FileVersionInfo version = FileVersionInfo.GetVersionInfo(exePath);
                    if (version.ProductVersion != curUpdateVersion)
                    {
                        needMove = true;
                    }
                }
                else
                {
                    needMove = true;
                }
                if (needMove)
                {
                    // The copy runs off the calling thread. The one-second wait and the closing of
                    // running Update processes free the file so that File.Copy can overwrite it.
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(1000);
                        Process[] ps = Process.GetProcessesByName(updateExeName);
                        foreach (var p in ps)
                        {
                            // CloseMainWindow returns false when the process has no main window or
                            // the close message cannot be sent, and the process is then killed
                            // outright.
                            if (!p.CloseMainWindow())
                            {
                                p.Kill();
                            }
                        }
                        MoveUpdateExe(updateExeExName);
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(UpdateHelper), "移动更新程序出错:" + ex);
            }
        }


        /// <summary>
        /// Copies UpdateTemp\name over the file of the same name in the base directory and deletes
        /// the staged copy. If no staged file exists, nothing happens.
        /// </summary>
        private static void MoveUpdateExe(string name)
        {
            bool needDo = false;
            int i = 0;
            do
            {
                // The loop makes at most 21 attempts, for i from 0 to 20. A failure sets needDo,
                // which keeps the loop running with no pause between attempts.
                if (i > 20)
                {
                    break;
                }
                try
                {
                    // The path is built by plain concatenation, so it only points inside the base
                    // directory when BaseDirectory ends with a separator.
                    string srcPath = string.Format("{0}UpdateTemp", AppDomain.CurrentDomain.BaseDirectory);
                    if (Directory.Exists(srcPath))
                    {
                        string filePath = string.Format(@"{0}\{1}", srcPath, name);
                        if (File.Exists(filePath))
                        {
                            string descPath = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, name);
                            // Copy with overwrite followed by Delete is used rather than a move,
                            // so the target is replaced even when it already exists.
                            File.Copy(filePath, descPath, true);
                            File.Delete(filePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    needDo = true;
                    LogHelper.WriteLog(typeof(UpdateHelper), "移动文件失败：" + name + ":" + ex);
                }
                i++;
            } while (needDo);
        }



        /// <summary>
        /// Runs every schema step from the stored DbVersion up to, but not including, DbCurVersion,
        /// in ascending order. For example, with DbVersion 3 and DbCurVersion 7, cases 3, 4, 5 and
        /// 6 run and 7 is stored. Versions without a case just advance.
        /// </summary>
        public static void UpdateDb()
        {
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
            // The new version is written only after every step has finished. If a step throws, the
            // exception leaves the method before this line, so the next run starts again from the
            // old version.
            AppInitProxy.Instance.DbVersion = curDbver;
        }

        public static KeyValuePair<bool, string> Uploading()
        {
            bool isYn = false;
            const string result = "更新失败";
            try
            {
                isYn = true;

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.ToString());
            }
            return new KeyValuePair<bool, string>(isYn, result);
        }



        /// <summary>
        /// 复制文件夹中的所有内容到指定的文件夹中
        /// </summary>
        /// <param name="sourceDirPath">原始文件夹路径</param>
        /// <param name="saveDirPath">要复制到的指定文件夹路径</param>
        public static void CopyDirectory(string sourceDirPath, string saveDirPath)
        {
            try
            {
                // Files that already exist at the target are skipped, so existing files are never
                // overwritten here even though Copy is called with overwrite. Subfolders are
                // handled by a recursive call.
                Directory.CreateDirectory(saveDirPath);
                foreach (string filePath in Directory.GetFiles(sourceDirPath))
                {
                    string newFilePath = Path.Combine(saveDirPath, Path.GetFileName(filePath));
                    if (!File.Exists(newFilePath))
                    {
                        File.Copy(filePath, newFilePath, true);
                    }
                }
                //递归
                foreach (string path in Directory.GetDirectories(sourceDirPath))
                {
                    CopyDirectory(path, Path.Combine(saveDirPath, Path.GetFileName(path)));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("复制文件夹中的所有内容方法异常！异常信息：" + ex);
                LogHelper.SaveLogInfo(typeof(UpdateHelper), "复制文件夹中的所有内容方法异常！异常信息：" + ex,
                                      LogHelper.LogLevel.Error);
            }
        }

        public static void MoveUpdateProgram()
        {
            // StartSelfUpdate runs on a background task, so this call returns immediately.
            Task.Factory.StartNew(StartSelfUpdate);
        }

        private static void StartSelfUpdate()
        {
            // The two-second wait comes before reading UpdateTemp. Without that folder there is
            // nothing to do.
            System.Threading.Thread.Sleep(2000);
            string srcDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp");
            if (!Directory.Exists(srcDir)) return;

            string destDir = Path.Combine(new string[] { AppDomain.CurrentDomain.BaseDirectory });
            // The trailing separator is removed so that the regex swap below does not double it.
            // For example, base "C:\App\" gives srcDir "C:\App\UpdateTemp" and destDir "C:\App",
            // and "C:\App\UpdateTemp\x\a.dll" maps to "C:\App\x\a.dll".
            if (destDir.EndsWith("\\"))
            {
                destDir = destDir.Substring(0, destDir.Length - 1);
            }


            // The pattern is anchored and escaped, so only the leading srcDir prefix of each path
            // is replaced, and backslashes in the path are taken literally.
            var regex = new Regex("^" + Regex.Escape(srcDir));
            string[] fileNames = Directory.GetFiles(srcDir, ".", SearchOption.AllDirectories);
            bool hasError = false;
            foreach (var srcFileName in fileNames)
            {
                var destFileName = regex.Replace(srcFileName, destDir);
                // The target subfolder is created before the copy, because File.Copy does not
                // create missing directories.
                Directory.CreateDirectory(Path.GetDirectoryName(destFileName));
                try
                {
                    File.Copy(srcFileName, destFileName, true);
                }
                catch (Exception ex)
                {
                    hasError = true;
                    LogHelper.Error(ex);
                }
            }

            // UpdateTemp is deleted only when every copy succeeded, so a partly applied update
            // stays staged for a later run.
            if (hasError) return;

            try
            {
                Directory.Delete(srcDir, true);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }


        /// <summary>
        /// 安装.Net Framework 4.5.2
        /// </summary>
        public static void SetupFramework452()
        {
            try
            {
                // The installer runs only when the registry check does not find a qualifying
                // runtime. Any exception is logged and not rethrown.
                var hasSetup = CheckFrameworkOver452();
                if (hasSetup) return;
                RunFrameworkSetup();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }


        /// <summary>
        /// 检查.Net Framework是否大于等于4.5.2
        /// </summary>
        /// <returns></returns>
        private static bool CheckFrameworkOver452()
        {
            var subKey =
                Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full", false);
            // A missing key means no .NET 4.x full profile is registered, so the result is false.
            if (subKey == null)
            {
                return false;
            }
            // The default of 0 and the Int32 test make a missing or non-DWORD Release value count
            // as not installed. Otherwise the value must reach the threshold.
            var releaseValue = subKey.GetValue("Release", 0);
            if (releaseValue is Int32)
            {
                var releaseKey = (Int32)releaseValue;
                return releaseKey >= 379893;
            }
            return false;
        }

        private static void RunFrameworkSetup()
        {
            var subSetupName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Support", "NDP452-KB2901954-Web.exe");
            // The installer is optional: if it is not present under Support, the method returns
            // without a message.
            if (!File.Exists(subSetupName)) return;
            var process = new Process()
               {
                   StartInfo =
                       {
                           FileName = subSetupName,
                           Arguments = "/q /norestart",
                           WindowStyle = ProcessWindowStyle.Hidden
                       }
               };
            // The installer starts quiet, hidden and without a restart, and the method does not
            // wait for it to finish.
            process.Start();
        }
    }

}
