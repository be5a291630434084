using System.Collections.Generic;

namespace WelriLix.Services
{
    /// <summary>
    /// Client for the platform's public routes (version, company code): it sends no user token.
    /// </summary>
    public class ServiceClientCommonToken : AbstractService
    {
        public ServiceClientCommonToken(string address)
            : base(address)
        {
        }

        protected override string GetTokenResult()
        {
            return string.Empty;
        }

        public override Dictionary<string, string> GetHeaderParam()
        {
            // The public routes need no Authorization header.
            return new Dictionary<string, string>();
        }
    }
}
