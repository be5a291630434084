/*
 * Builds a file service that targets the server's "/api" base with ".htm" request extension and
 * source "drareren". Its headers, base request parameters and unauthorized handling are all
 * delegated to the shared service client from ServiceV8Helper, each wrapped in a background task.
 */
using System.Collections;
using System.Threading.Tasks;

using QuaneVan;
using QuaneVan.Service;

namespace Reloader.Common
{
    public static class FileServiceFactory
    {
        public static IFileService CreateFileService()
        {
            var fileService = new FileService();
            fileService.SetOrgHttpUrl(Reloader.Model.CONSTANT.V8ServerUrl + "/api")
                .SetSignInfo(SetHeaderParam)
                .SetRequestMethodExtension(".htm")
                .SetHttpUrlFormat(GetHttpParam)
                .SetSource("drareren")
                .SetRequestUnauthorizedFunc(RequestUnauthorized)
                ;
            return fileService;
        }

        private static Task RequestUnauthorized()
        {
            // When the server answers unauthorized, the shared client's cached token is cleared.
            return TaskEx.Run(() => ServiceV8Helper.GetServiceClient().ClearToken());
        }

        private static Task<Hashtable> SetHeaderParam()
        {
            // The client's header dictionary is copied into a new Hashtable because the sign-info
            // callback must return that type.
            return TaskEx.Run(() => new Hashtable(ServiceV8Helper.GetServiceClient().GetHeaderParam()));
        }

        private static Task<Hashtable> GetHttpParam(IFileService arg)
        {
            return TaskEx.Run(() => ServiceV8Helper.GetServiceClient().GetSubmitBaseParams());
        }
    }
}
