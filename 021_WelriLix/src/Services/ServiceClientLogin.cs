using WelriLix.PlainObject.MvcModel;

namespace WelriLix.Services
{
    /// <summary>
    /// Client for the login routes (identification/*, loginRule/*): before login there is no user
    /// token, so it sends none.
    /// </summary>
    public class ServiceClientLogin : ServiceClientCommonToken
    {
        public ServiceClientLogin(string address)
            : base(address)
        {
        }

        /// <summary>
        /// True when the address answers the version route with company code info.
        /// </summary>
        public bool Test()
        {
            var result = QueryStrGetWebService<JsonCompanyCodeInfo>("third/version/getCurVersion.htm");
            return result?.CompanyCodeInfo != null;
        }
    }
}
