/*
 * Builds configured QuaneVan file services bound to one AbstractService. Each service takes its
 * signing headers, URL parameters and base address from that service. It clears the service's
 * token on unauthorized responses and logs through LogHelper.
 */
using System.Collections;
using System.Threading.Tasks;
using QuaneVan;
using QuaneVan.Service;
using WelriLix.Common;

namespace WelriLix.Services.FileService
{
    public class FileServiceFactory
    {
        readonly AbstractService _service;
        readonly string _fileRequestAddress;

        public FileServiceFactory(AbstractService service)
        {
            _service = service;
            // An address X becomes X/api, and requests then use the .htm extension set below.
            _fileRequestAddress = service.GetAddress()+ @"/api";
        }

        public IFileService CreateFileService(bool isOpenfire, bool isSaveTag)
        {
            // A new instance is created on every call, so progress and logger handlers are
            // attached to that instance only.
            var fileService = new global::QuaneVan.Service.FileService().
                SetSignInfo(GetRequestHeader).
                SetHttpUrlFormat(_ => GetRequestTable()).
                SetOrgHttpUrl(_fileRequestAddress).
                SetRequestMethodExtension(".htm").
                SetSource(GetSource(isOpenfire)).
                SetRequestUnauthorizedFunc(RequestUnauthorized);
            fileService.Logger += Logger;
            return fileService;
        }

        private Task RequestUnauthorized()
        {
            return Task.Run(() =>
            {
                _service.ClearToken();
            });

        }

        private string GetSource(bool isOpenfire)
        {
            // The flag selects the source string sent with requests: true gives openfire and false
            // gives smesis.
            return isOpenfire ? "openfire" : "smesis";
        }

        private void Logger(string msg)
        {
            LogHelper.Info(msg);
        }

        /// <summary>
        /// Copies the service's header dictionary into a Hashtable on a pool thread; a null
        /// dictionary yields an empty table rather than null.
        /// </summary>
        private Task<Hashtable> GetRequestHeader()
        {
            return Task.Run(() =>
            {
                var dic = _service.GetHeaderParam();
                var ret = new Hashtable();

                if (dic != null)
                {
                    foreach (var keyValuePair in dic)
                    {
                        ret[keyValuePair.Key] = keyValuePair.Value;
                    }
                }
                return ret;
            });
        }

        private Task<Hashtable> GetRequestTable()
        {
            return Task.Run(() =>
            {

                var arg = _service.GetSubmitBaseParams();

                return arg;
            });
        }
    }
}
