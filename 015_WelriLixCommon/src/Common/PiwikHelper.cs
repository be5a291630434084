/*
 * Reports a page view to a Piwik tracker. Load reduces the given URL to its host with
 * GetUrlAddress, appends product code, category code and name as the tracked action, and sets the
 * tracker's page URL to the original url plus "/productCode/home".
 */
using System;
using Piwik.Tracker;

namespace WelriLix.Common.Common
{
    /// <summary>
    /// 统计助手类
    /// </summary>
    public class PiwikHelper
    {
        /// <summary>
        /// 加载后上传统计
        /// </summary>
        /// <param name="url">打开网址</param>
        /// <param name="code">分类编码</param>
        /// <param name="productCode">产品编码</param>
        public static void Load(string url, string code, string name,string productCode)
        {
            string fullUrl = string.Format("{0}/{1}/{2}/{3}", GetUrlAddress(url), productCode, code,name);

            PiwikTracker piwikTracker = new PiwikTracker(1,"http://stats.example");

            piwikTracker.SetUserAgent(Environment.OSVersion.VersionString);
            piwikTracker.SetUrl(string.Format("{0}/{1}/home",url,productCode));
            piwikTracker.DoTrackPageView(fullUrl);//上传统计
        }

        private static string GetUrlAddress(string url)
        {
            // Drops everything up to and including the first "//", then keeps text before the next
            // '/'; a url starting with '/' (index 0) is returned whole.
            int index = url.IndexOf("//");
            if (index >= 0)
            {
                url = url.Substring(index + 2);
            }
            var index2 = url.IndexOf('/');
            if (index2 > 0)
            {
                return url.Substring(0, index2);
            }
            return url;
        }
    }
}
