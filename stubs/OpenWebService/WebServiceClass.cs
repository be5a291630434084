// Stand-in for the OpenWebService SDK: the vendor's customer-service page is not rebuilt; a message box tells whom it would be opened for.
using System.Windows.Forms;

namespace OpenWebService
{
    public class WebServiceClass
    {
        public void OpenWebService(Json_WebServicePara para, int type, string appKey)
        {
            MessageBox.Show(string.Format("在线客服将为 {0}（{1}），{2}（{3}）打开。", para.c_name, para.c_cf_userCode, para.c_cf_cusFullName, para.c_cf_cusCode), "在线客服");
        }
    }
}
