// Stand-in for the analytics server that AlreRa's GarmeNix posts its event batches to (GarmeNixManager.ServiceUrl, here <BaseAddress>sa/).
namespace PlatformServer
{
    using System.Web;
    using Newtonsoft.Json.Linq;

    /// <summary>Each post's form fields (gzip, data_list: the Base64 batch) are kept in "analytics", in order.</summary>
    public class RoutesAnalytics : IRouteModule
    {
        public void Register(Server server)
        {
            server.Map("sa", r =>
            {
                var form = HttpUtility.ParseQueryString(r.BodyText);
                server.Data.Add("analytics", new JObject { ["gzip"] = form["gzip"], ["data_list"] = form["data_list"] });
                return Response.Json(new JObject());
            });
        }
    }
}
