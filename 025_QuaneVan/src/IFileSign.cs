using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuaneVan
{
    /// <summary>
    /// 文件上传签名设置
    /// </summary>
    internal interface IFileSign
    {
        /// <summary>
        /// 上传服务器地址获取（如：http://fileServerUrl/uploadUrl/{orgId}）
        /// </summary>
        /// <returns></returns>
        Task<Hashtable> GetHttpUrlFormat();
        /// <summary>
        /// 签名字符串，进行md5加密并base64编码 
        /// </summary>
        /// <returns></returns>
        Task<string> GetSource();
        /// <summary>
        /// 签名信息设置
        /// </summary>
        /// <returns></returns>
        Task SetSignInfo(HttpClient http);
    }
}
