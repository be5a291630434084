/*
 * Sets up a user's local storage under MyXmppObject.Userdirectorypath plus the user number: a
 * SQLite database, and folders for images, thumbnails, temp files, voice, received files and
 * header images. CopySqliteFile points both data-access layers at the user's database. When the
 * file is absent, it creates it from a bundled SQL script and then builds the per-user folders.
 * The string-returning Create methods give the folder path with a trailing backslash, or an empty
 * string when an exception is caught.
 */
using System;
using System.IO;
using System.Windows;
using WelriLix.Common;
using WelriLix.DataAccess;
using WelriLix.DataAccess.Db;
using WelriLix.DataAccess.Sqlite;
using WelriLix.DataAccess.XMPP;
using WelriLix.Services;
using WelriLix.SQLite;

namespace WelriLix
{
    public class LoginUserHelper
    {
        /// <summary>
        /// Read once when the class is first used. Paths built from it append directly, without
        /// adding a separator.
        /// </summary>
        public static string AppDirectory = ConfigService.GetAppDirectory();

        public static string GetDefaultUserDirectoryPath()
        {
            return string.Concat(AppDirectory, "UserData\\");
        }

        public static string GetUserDirectoryPath(string userNo)
        {
            return GetDefaultUserDirectoryPath();
        }

        public static bool CopySqliteFile(string userNo)
        {
            // Returns false if the SQLite folder cannot be created. Otherwise both
            // SqliteConnectionDataSource and DbContext get the user's file as their data source
            // before the existence check, so an existing database becomes the current one as well.
            string userDirectoryPath = MyXmppObject.Userdirectorypath + userNo + "\\SQLite";
            if (!IoHelper.CreateDir(userDirectoryPath))
            {
                return false;
            }
            string text = userDirectoryPath + "\\WelriLix.db";
            SqliteConnectionDataSource.DataSource = text;
            DbContext.DbConnectString = text;
            if (IoHelper.Exists(text))
            {
                return true;
            }
            // A fresh database is created by the schema script shipped under the application base
            // directory; the per-user folders below are created only on this first-creation path.
            SQLiteHelper.ExecuteNonQuery(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "SQLite\\WelriLix.db.sql"));
            // Success is judged by whether the database file exists after the script has run.
            bool flag2 = IoHelper.Exists(text);
            if (flag2)
            {
                // Runs right after the creation so the new database records which user owns it.
                userInfoDAL.UpdaterSysSettingUserNo(userNo);
                CreateReceiveImageDirectory(userNo);
                CreateSmallImageDirectory(userNo);
                CreateUserTempFileDirectory(userNo);
                CreateReceiveFileDirectory(userNo);
            }
            return flag2;
        }

        public static string CreateUserTempFileDirectory(string userNo)
        {
            string text = string.Empty;
            try
            {
                // Each call empties the temp folder. Top-level files are deleted one by one, and a
                // file that cannot be deleted is skipped; subfolders are left as they are.
                text = MyXmppObject.Userdirectorypath.Trim() + userNo + "\\temp\\";
                IoHelper.CreateDir(text);
                string[] files = Directory.GetFiles(text);
                for (int i = 0; i < files.Length; i++)
                {
                    string path = files[i];
                    try
                    {
                        File.Delete(path);
                        continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
                return text;
            }
            catch
            {
                text = string.Empty;
                return text;
            }
        }

        public static string CreateReceiveImageDirectory(string userNo)
        {
            string result = "";
            try
            {
                string text = MyXmppObject.Userdirectorypath.Trim();
                // The folder is created without the trailing backslash but returned with it. Any
                // exception leaves the result empty.
                IoHelper.CreateDir(text + userNo + "\\image");
                result = text + userNo + "\\image\\";
            }
            catch
            {
            }
            return result;
        }

        public static string CreateSmallImageDirectory(string userNo)
        {
            string text = string.Empty;
            try
            {
                text = MyXmppObject.Userdirectorypath.Trim() + userNo + "\\smallImage\\";
                IoHelper.CreateDir(text);
            }
            catch
            {
                text = string.Empty;
            }
            return text;
        }

        public static string CreateVoiceImageDirectory(string userNo)
        {
            string text = string.Empty;
            try
            {
                // Same pattern as the other Create methods, for the Voice folder: the path is
                // returned with a trailing backslash, or empty if an exception is caught.
                text = MyXmppObject.Userdirectorypath.Trim() + userNo + "\\Voice\\";
                IoHelper.CreateDir(text);
                return text;
            }
            catch
            {
                text = string.Empty;
                return text;
            }
        }

        public static string CreateReceiveFileDirectory(string userNo)
        {
            string text = string.Empty;
            try
            {
                string text2 = MyXmppObject.Userdirectorypath.Trim();
                text = text2 + userNo + "\\file\\";
                IoHelper.CreateDir(text2 + userNo + "\\file");
                return text;
            }
            catch
            {
                text = string.Empty;
                return text;
            }
        }

        public static bool CreateHeaderDirectory(string userNo, out string downloadDir, out string nomalDir, out string size100Dir, out string size50Dir)
        {
            string text = string.Empty;
            // This method has no catch, so errors from building the path or from IoHelper
            // propagate. It returns true whenever it completes, and the out parameters carry the
            // subfolder paths under HeaderImage.
            text = MyXmppObject.Userdirectorypath.Trim() + userNo + "\\HeaderImage\\";
            downloadDir = text + "Download\\";
            IoHelper.CreateDir(downloadDir);
            nomalDir = text + "Download\\";
            IoHelper.CreateDir(nomalDir);
            size100Dir = text + "Size100\\";
            IoHelper.CreateDir(size100Dir);
            size50Dir = text + "Size50\\";
            IoHelper.CreateDir(size50Dir);
            return true;
        }
    }
}
