/*
 * Builds the update service's GET addresses from the configured base address, URL-encoding every
 * parameter value.
 */
using System.Web;

namespace UpdateDetection.Common
{
    /// <summary>
    /// 云中心地址
    /// </summary>
    internal static class UrlHelper
    {
        /// <summary>
        /// 获取更新信息的地址
        /// </summary>
        /// <param name="address">云中心地址（UpdateConfig.ini 的 Address）</param>
        public static string GetUpdateInfoUrl(string address, string productCode, string proVersionCode, string dependProductCode, string dependProVersionCode, string localDependProVersionCode)
        {
            return string.Format("{0}/productUpdate/getUpdateInfo.htm?productCode={1}&proVersionCode={2}&dependProductCode={3}&dependProVersionCode={4}&localDependProVersionCode={5}",
                (address ?? string.Empty).TrimEnd('/'),
                HttpUtility.UrlEncode(productCode),
                HttpUtility.UrlEncode(proVersionCode),
                HttpUtility.UrlEncode(dependProductCode),
                HttpUtility.UrlEncode(dependProVersionCode),
                HttpUtility.UrlEncode(localDependProVersionCode));
        }

        /// <summary>
        /// 获取安装包下载地址
        /// </summary>
        public static string GetDownloadFileUrl(string address, string attachmentId)
        {
            // attachmentId comes from the update result and is encoded the same way.
            return string.Format("{0}/productUpdate/download.htm?attachmentId={1}", (address ?? string.Empty).TrimEnd('/'), HttpUtility.UrlEncode(attachmentId));
        }
    }
}
