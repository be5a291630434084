/*
 * Turns a SASL failure element into a LoginAuthErrorInfo that carries the failure's msg attribute.
 * MessageBase's auth-error handler uses the result.
 */
using agsXMPP.protocol.sasl;
using agsXMPP.Xml.Dom;
using WelriLix.Common;
using WelriLix.PlainObject.MvcModel;

namespace WelriLix.agsXMPPNet
{
    public class LoginLimit
    {
        /// <summary>
        /// 获取验证异常
        /// </summary>
        public LoginAuthErrorInfo GetLoginAuthErrorInfo(Element element)
        {
            if (element == null)
            {
                return null;
            }
            try
            {
                // Any element that is not a Failure gives null. So does a Failure whose msg
                // attribute is missing or empty, so callers must accept a null result.
                Failure failure = element as Failure;
                if (failure == null)
                {
                    return null;
                }
                string failMessage = failure.GetAttribute("msg");
                if (string.IsNullOrEmpty(failMessage))
                {
                    return null;
                }
                return new LoginAuthErrorInfo()
                {
                    ErrorMessage = failMessage
                };
            }
            catch (System.Exception ex)
            {
                // Failures are logged with the element text and reported as null, the same as "no
                // error detail".
                LogHelper.WriteLog(this.GetType(), "获取验证异常失败" + element.ToString());
                return null;
            }
        }
    }
}
