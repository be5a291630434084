/*
 * Extension for showing a version code: "1.2.0" becomes "V1.2.0", while "V1.2.0" is returned
 * unchanged and null gives "".
 */
namespace UpdateDetection.Common
{
    internal static class CommonHelper
    {
        /// <summary>
        /// 显示用的版本号：版本编码前加 V
        /// </summary>
        public static string GetShowVersion(this string versionCode)
        {
            if (string.IsNullOrEmpty(versionCode))
            {
                return string.Empty;
            }
            return versionCode.StartsWith("V") ? versionCode : "V" + versionCode;
        }
    }
}
