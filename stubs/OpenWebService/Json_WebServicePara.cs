// Stand-in for the OpenWebService SDK: the company and user the customer-service page is opened for.
namespace OpenWebService
{
    public class Json_WebServicePara
    {
        public string c_cf_pdName { get; set; }
        public string c_cf_zdName { get; set; }
        public string c_cf_cusCode { get; set; }
        public string c_cf_cusFullName { get; set; }
        public string c_org { get; set; }
        public string c_tags { get; set; }
        public string c_cf_userCode { get; set; }
        public string c_cf_city { get; set; }
        public string c_cf_orgName { get; set; }
        public string c_cn_title { get; set; }
        public string c_name { get; set; }
    }
}
