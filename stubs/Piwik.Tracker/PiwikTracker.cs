// Stand-in for the Piwik.Tracker client library (not served): sends a page view to the tracker's piwik.php over HTTP.
using System;
using System.Net;

namespace Piwik.Tracker
{
    public class PiwikTracker
    {
        private readonly int idSite;
        private readonly string apiUrl;
        private string userAgent;
        private string pageUrl;

        public PiwikTracker(int idSite, string apiUrl)
        {
            this.idSite = idSite;
            this.apiUrl = apiUrl;
        }

        public void SetUserAgent(string userAgent)
        {
            this.userAgent = userAgent;
        }

        public void SetUrl(string url)
        {
            this.pageUrl = url;
        }

        /// <summary>
        /// Records one page view with the given title; returns the tracker's HTTP status.
        /// </summary>
        public HttpStatusCode DoTrackPageView(string documentTitle)
        {
            string url = string.Format("{0}/piwik.php?idsite={1}&rec=1&apiv=1&rand={2}&url={3}&action_name={4}",
                apiUrl.TrimEnd('/'), idSite, new Random().Next(),
                Uri.EscapeDataString(pageUrl ?? string.Empty), Uri.EscapeDataString(documentTitle ?? string.Empty));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            if (userAgent != null)
                request.UserAgent = userAgent;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                return response.StatusCode;
            }
        }
    }
}
