/*
 * Stores third-party business messages in the local SQLite store through one lazily created
 * instance; insert failures are logged and swallowed, so callers never see the exception.
 */
using System;
using WelriLix.Common;
using WelriLix.Common.Receive.msginfo;
using WelriLix.DataAccess.Sqlite;

namespace WelriLix.proxys
{
    /// <summary>
    /// 第三方业务消息（待办、通知）：存入本地库
    /// </summary>
    public class ThirdMessageProxy
    {
        private static ThirdMessageProxy _instance;

        public static ThirdMessageProxy Instance
        {
            // Created on first read of Instance and reused afterwards.
            get { return _instance ?? (_instance = new ThirdMessageProxy()); }
        }

        private ThirdMessageProxy()
        {
        }

        /// <summary>
        /// 缓存第三方消息
        /// </summary>
        public void InCacheMessage(ThirdMessageData data)
        {
            try
            {
                ThirdMessageDal.Insert(data);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetType(), "保存第三方消息失败：" + ex);
            }
        }
    }
}
