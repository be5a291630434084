/*
 * Static holder for the service address, user number, company code, version and cached access
 * token that ServiceV8 reads and updates between calls.
 */
using ExamQueCollect.Model.JsonModel;

namespace ExamQueCollect.ServiceClient
{                
    internal class ServiceConst
    {
        public static JsonAccessToken AccessToken { get; set; }

        public static string ServiceAddress { get; set; }

        public static string UserNo { get; set; }

        public static string Version { get; set; }

        public static string CompanyCode { get; set; }

        static ServiceConst()
        {
            Version = "V1.0";
        }
    }
}
