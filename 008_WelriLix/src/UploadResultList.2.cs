/*
 * Static lists, shared across the application, that sort UploadEventArgs into succeeded, cancelled
 * and failed uploads. Each property returns its backing list and creates an empty one on read if
 * the field is null. FinishFileHandlerCount adds up the three counts, and ClearAllNameList empties
 * all three lists.
 */
using System.Collections.Generic;

namespace WelriLix
{
    public class UploadResultList
    {
        /// <summary>
        /// 上傳成功列表
        /// </summary>
        public static List<UploadControl.UploadEventArgs> SuccessFileName
        {
            get
            {
                if (_SuccessFileName == null)
                {
                    _SuccessFileName = new List<UploadControl.UploadEventArgs>();
                }
                return _SuccessFileName;
            }
            set
            {
                // After the setter, the field holds value exactly as given, including null. A
                // later get then replaces a null with a new empty list.
                if (_SuccessFileName == null)
                {
                    _SuccessFileName = new List<UploadControl.UploadEventArgs>();
                }
                _SuccessFileName = value;
            }

        }

        /// <summary>
        /// 上傳中斷列表
        /// </summary>
        public static List<UploadControl.UploadEventArgs> ConsoleFileName
        {
            get
            {
                if (_ConsoleFileName == null)
                {
                    _ConsoleFileName = new List<UploadControl.UploadEventArgs>();
                }
                return _ConsoleFileName;
            }
            set
            {
                if (_ConsoleFileName == null)
                {
                    _ConsoleFileName = new List<UploadControl.UploadEventArgs>();
                }
                _ConsoleFileName = value;
            }

        }

        /// <summary>
        /// 上傳失敗列表
        /// </summary>
        public static   List<UploadControl.UploadEventArgs> ErrorFileName
        {
            get
            {
                if (_ErrorFileName == null)
                {
                    _ErrorFileName = new List<UploadControl.UploadEventArgs>();
                }
                return _ErrorFileName;
            }
            set
            {
                if (_ErrorFileName == null)
                {
                    _ErrorFileName = new List<UploadControl.UploadEventArgs>();
                }
                _ErrorFileName = value;
            }

        }
        /// <summary>
        /// 已經完成上傳的數量
        /// </summary>
        /// <returns></returns>
        public static int FinishFileHandlerCount()
        {
            // Reads the backing fields directly rather than through the properties, so all three
            // must be non-null. For example, 3 successes, 1 failure and 2 cancels give 6.
            int count = _SuccessFileName.Count + _ErrorFileName.Count + _ConsoleFileName.Count;
            return count;
        }

        /// <summary>
        /// 清空所有列表
        /// </summary>
        public static void ClearAllNameList()
        {
            // Empties the lists in place, so code holding references to them sees them empty too.
            // Requires all three fields to be non-null, like the count above.
            _SuccessFileName.Clear();
            _ConsoleFileName.Clear();
            _ErrorFileName.Clear();
        }


        /// <summary>
        /// Initialised when the class is first used, so the getters' null checks only matter after
        /// a setter has stored null.
        /// </summary>
        private static List<UploadControl.UploadEventArgs> _SuccessFileName = new List<UploadControl.UploadEventArgs>();
        private static List<UploadControl.UploadEventArgs> _ConsoleFileName = new List<UploadControl.UploadEventArgs>();
        private static List<UploadControl.UploadEventArgs> _ErrorFileName = new List<UploadControl.UploadEventArgs>();
    }
}
