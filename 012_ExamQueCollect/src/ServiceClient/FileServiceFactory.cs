/*
 * Builds an IFileService from the AbstractService registered in SimpleIoc. Its base URL is the
 * client's address plus "/api", and callbacks supply request headers, base parameters and a token
 * reset on unauthorized replies. The address and the unauthorized callback use the instance
 * resolved at creation. The header and parameter callbacks resolve the registered instance again
 * on every call. Log messages from the file service are written through LogHelper.Info.
 */
using System.Collections;
using System.Threading.Tasks;
using ExamQueCollect.Common.Log;
using GalaSoft.MvvmLight.Ioc;
using QuaneVan;
using QuaneVan.Service;

namespace ExamQueCollect.ServiceClient
{
    public static class FileServiceFactory
    {
        public static IFileService CreateFileService(bool isOpenfire,bool isSaveTag)
        {
            var serviceClient = SimpleIoc.Default.GetInstance<AbstractService>();
            IFileService fileService =
                new FileService().SetSignInfo(() => { return GetRequestHeader(); })
                    .SetHttpUrlFormat((_) => { return GetRequestTable(); }).SetOrgHttpUrl(
                        serviceClient.GetAddress() + "/api").SetRequestMethodExtension(".htm").SetSource("drareren")
                    .SetRequestUnauthorizedFunc(() => { return RequestUnauthorized(serviceClient); });
            fileService.Logger += Logger;
            return fileService;
        }

        private static Task RequestUnauthorized(AbstractService serviceClient)
        {
            // Clears the cached token on the thread pool, so the next header request fetches a new
            // one.
            return Task.Run(serviceClient.ClearToken);
        }

        private static void Logger(string msg)
        {
            LogHelper.Info(msg);
        }

        private static Task<Hashtable> GetRequestTable()
        {
            return Task.Run(() => SimpleIoc.Default.GetInstance<AbstractService>().GetSubmitBaseParams());
        }
        private static Task<Hashtable> GetRequestHeader()
        {
            // Copies the Authorization dictionary into a Hashtable on the thread pool; if
            // GetHeaderParam throws because no token can be obtained, the returned task is faulted
            // with that exception.
            return Task.Run(() =>
            {
                var table = SimpleIoc.Default.GetInstance<AbstractService>().GetHeaderParam();
                var tempTable = new Hashtable();
                if (table != null)
                {
                    foreach (var item in table)
                    {
                        tempTable[item.Key] = item.Value;
                    }
                }
                return tempTable;
            });
        }
    }

}
