/*
 * Holds process-wide static settings and the per-user paths derived from them. LoginParams,
 * ServiceAddress, UserNo and SourceServerType are plain stored values. The path members are built
 * from UserDirectory, which sits under the roaming ApplicationData folder. UserTempDir and
 * GetImageLocalDir also insert UserNo, so UserNo has to be assigned before they are read. Reading
 * UserTempDir, directly or through UserMemoryFileName, creates the folder on disk, while
 * GetImageLocalDir only formats a path.
 */
using System;
using System.IO;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Extension
{
    public class CommonConst
    {
        private static string[] param = null;
        private static string serviceAddress;
        private static string userNo;
        private static SourceServerType sourceServerType;

        /// <summary>
        /// 登录向web服务器app传的参数
        /// </summary>
        public static string[] LoginParams
        {
            get { return param; }
            set { param = value; }
        }

        /// <summary>
        /// Milliseconds: 2 * 60 * 1000 = 120000, which is two minutes.
        /// </summary>
        public static int BatchAutoSaveTime = 2 * 60 * 1000;

        public static int QuestionIndexMaxValue = 200;

        public static string UserDirectory
        {
            get
            {
                // Built on the first read and cached in userDirectory. The result ends with a
                // backslash, which GetImageLocalDir relies on because it appends UserData without
                // a separator.
                if (string.IsNullOrEmpty(userDirectory))
                {
                    userDirectory = string.Format("{0}\\ElleTia\\ExamQueCollect\\",
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                }
                return userDirectory;
            }
        }

        private static string userDirectory = null;

        public static string UserTempDir
        {
            get
            {
                // Path.Combine throws ArgumentNullException while UserNo is still null.
                string tempPath = Path.Combine(UserDirectory, "UserData", UserNo, "Temp");
                // Checked on every read, so a deleted folder is recreated and each read of this
                // property touches the disk.
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                return tempPath;
            }
        }

        public static string UserMemoryFileName
        {
            // Reading this creates the temp folder through UserTempDir, but the file itself is not
            // created.
            get { return Path.Combine(UserTempDir, "memoryTtile.txt"); }
        }

        /// <summary>
        /// 得到本地存储图片的目录
        /// </summary>
        /// <param name="questionId"></param>
        /// <returns></returns>
        public static string GetImageLocalDir(string questionId = null)
        {
            // A null or empty id falls back to a shared Common folder.
            if (string.IsNullOrEmpty(questionId))
            {
                questionId = "Common";
            }
            // Unlike UserTempDir, this neither creates the folder nor throws on a null UserNo,
            // which formats as an empty segment. For example, UserNo 1001 and id q1 give
            // UserDirectory followed by UserData\1001\Image\q1.
            var dir = string.Format("{0}UserData\\{1}\\Image\\{2}", UserDirectory, UserNo, questionId);
            return dir;
        }

        /// <summary>
        /// 访问软件服务器的地址
        /// </summary>
        public static string ServiceAddress
        {
            get
            {
                return serviceAddress;
            }
            set
            {
                serviceAddress = value;
            }
        }

        /// <summary>
        /// 用户工号
        /// </summary>
        public static string UserNo
        {
            get
            {
                return userNo;
            }
            set
            {
                userNo = value;
            }
        }
        /// <summary>
        /// 试卷的来源类型，比如作业帮，精准学，作业通
        /// </summary>
        public static SourceServerType SourceServerType
        {
            get
            {
                return sourceServerType;
            }
            set { sourceServerType = value; }
        }
    }
}
