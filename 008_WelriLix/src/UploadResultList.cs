/*
 * Keeps three process-wide lists of upload completion records, split into successful, cancelled
 * and failed uploads. The static properties expose the lists for callers to read or replace.
 * FinishFileHandlerCount sums the three lists to give a count of finished uploads, and
 * ClearAllNameList empties them all.
 */
using System.Collections.Generic;

namespace WelriLix
{
    /// <summary>
    /// 存放上传之后的结果
    /// </summary>
    public class UploadResultList
    {
        /// <summary>
        /// The lists are static and created eagerly, so they live for the whole process and are
        /// shared by every caller.
        /// </summary>
        private static List<UploadControl.UploadEventArgs> _SuccessFileName =
            new List<UploadControl.UploadEventArgs>();

        private static List<UploadControl.UploadEventArgs> _ConsoleFileName =
            new List<UploadControl.UploadEventArgs>();

        private static List<UploadControl.UploadEventArgs> _ErrorFileName =
            new List<UploadControl.UploadEventArgs>();

        /// <summary>
        /// 用来完成上传成功的文件夹
        /// </summary>
        public static List<UploadControl.UploadEventArgs> SuccessFileName
        {
            // The getter recreates the list if it was set to null, so readers going through the
            // property never get null.
            get
            {
                if (_SuccessFileName == null)
                {
                    _SuccessFileName = new List<UploadControl.UploadEventArgs>();
                }
                return _SuccessFileName;
            }
            // The null check runs before the assignment, so the setter stores value exactly as
            // given, including null.
            set
            {
                if (_SuccessFileName == null)
                {
                    _SuccessFileName = new List<UploadControl.UploadEventArgs>();
                }
                _SuccessFileName = value;
            }
        }

        /// <summary>
        /// 主动取消上传的文件夹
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
        /// 完成上传失败的文件夹
        /// </summary>
        public static List<UploadControl.UploadEventArgs> ErrorFileName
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
        /// Reads the fields directly, bypassing the properties' null recreation; the sum counts
        /// every finished upload whatever its outcome.
        /// </summary>
        public static int FinishFileHandlerCount()
        {
            return _SuccessFileName.Count + _ErrorFileName.Count + _ConsoleFileName.Count;
        }

        /// <summary>
        /// 清理上传或者下载完成之后的文件夹列表缓存
        /// </summary>
        public static void ClearAllNameList()
        {
            // Clears the existing list objects in place, so any reference a caller obtained
            // earlier is emptied too.
            _SuccessFileName.Clear();
            _ConsoleFileName.Clear();
            _ErrorFileName.Clear();
        }
    }
}
