/*
 * Sends tracking data to GarmeNixManager.ServiceUrl with a blocking HTTP POST. The static
 * constructor runs once, before the first HttpPost, and sets process-wide ServicePointManager
 * options: a certificate callback, and TLS 1.2 added to the enabled protocols. These options apply
 * to every other web request in the process as well.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace AlreRa
{
    /// <summary>
    /// HTTP 请求类
    /// </summary>
    internal class WebRequestHelper
    {
        /// <summary>
        /// 静态构造方法
        /// </summary>
        static WebRequestHelper()
        {
            // 配置网络请求验证证书
            ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;

            // ServerCertificateValidationCallback 在 Windows 7/8 系统中如果不添加下面支持的话，有可能会报请求错误的异常
            // 需要提前设置 SecurityProtocol ，之后还可以通过 Enum.GetNames(typeof(SecurityProtocolType)) 看一个支持的协议
            // 需要引用 System.Security.dll 程序集，否则部分系统会提示 System.Net 未包含 SecurityProtocolType 
            // 但是引入以后，Windows 7 会提示 SSL3、Tls11、Tls12 不支持的问题，但是据用户反馈支持 Tls 。。。 

            // 配置 Tls1.2 协议支持
            SetTls12Support();
        }

        /// <summary>
        /// 回调验证证书问题
        /// </summary>
        /// <param name="sender">流对象</param>
        /// <param name="certificate">证书</param>
        /// <param name="chain">X509 链</param>
        /// <param name="errors">错误</param>
        /// <returns></returns>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Any SslPolicyErrors flag, such as a name mismatch or an untrusted chain, fails the
            // handshake.
            return errors == System.Net.Security.SslPolicyErrors.None; // 仅接受验证通过的证书
        }

        /// <summary>
        /// 配置对 Tls1.2 新安全协议的支持
        /// </summary>
        private static void SetTls12Support()
        {
            // ORs Tls12 into the current flags so protocols that are already enabled stay on; if
            // setting it throws, the previous setting remains.
            try
            {
                // 增加安全协议支持
                var securityProtocol = ServicePointManager.SecurityProtocol;
                // 添加 Tls12 协议支持
                ServicePointManager.SecurityProtocol = securityProtocol | SecurityProtocolType.Tls12;
            }
            catch (Exception)
            {
                //在 win 7 等系统中，无论怎么设定 SecurityProtocolType ，什么都不可用，所以只能捕获异常忽略了
            }
        }

        /// <summary>
        /// HTTP-POST 方式请求数据
        /// </summary>
        /// <param name="requestBody">请求的 JSON 数据</param>
        public static void HttpPost(string requestBody)
        {
            // Creates a new request on each call. Both timeouts are in milliseconds, giving 15
            // seconds for obtaining the stream and response and 15 seconds for each read or write.
            var request = (HttpWebRequest)WebRequest.Create(GarmeNixManager.ServiceUrl);
            request.Method = "POST";
            request.ReadWriteTimeout = 15000;
            request.Timeout = 15000;
            request.UserAgent = "SensorsAnalytics DotNET SDK";

            // POST data
            var data = Encoding.ASCII.GetBytes(requestBody);
            // The request stream is written and closed before GetResponse is called.
            using (var stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            // Get result
            var response = (HttpWebResponse)request.GetResponse();
            // GetResponse itself throws WebException for error statuses, so this check catches any
            // other non-200 success code, such as 204; callers see either case as an exception.
            var respContent = new StreamReader(response.GetResponseStream()).ReadToEnd();
            // HTTP 需要以 200 返回
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new SystemException("Sensors Analytics SDK send response is not 200, content: " + respContent);
            }
        }
    }
    
}
