using System.Collections.Generic;

namespace WelriLix.Services.Helper
{
    /// <summary>
    /// Client for the smesis routes: the host of the user's client plus "/smesis", with that
    /// client's token.
    /// </summary>
    public class ServiceClientSmesis : AbstractService
    {
        private readonly AbstractService _service;

        public ServiceClientSmesis(AbstractService service)
            : base(service.GetInitAddress())
        {
            _service = service;
        }

        public override string GetAddress()
        {
            var url = base.GetAddress();
            // The host part only: the first "/" after the scheme's "//".
            var index = url.Replace("//", "99").IndexOf('/');
            if (index > 0)
            {
                url = url.Substring(0, index);
            }
            return url + "/smesis";
        }

        protected override string GetTokenResult()
        {
            return _service.Token;
        }
    }
}
