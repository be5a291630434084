/*
 * Builds the address strings the client uses to reach server endpoints: upload and download URLs
 * over plain http with an optional port, a JSON-in-query URL for avatar downloads, and relative
 * hash-route paths for project, task, password, software-download and live-meeting pages. Every
 * method is static, and the only shared value is the read-only live-meeting route template. The
 * file download and avatar methods first get a token through
 * RequestJsonFileSend.GetUserTokenValue, so no string is assembled until that call returns.
 * Argument values are pasted in as given, so callers must pass text that is already valid inside a
 * URL.
 */
namespace WelriLix.Common
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using WelriLix.PlainObject.MvcModel;
    using WelriLix.PlainObject.Enum;
    using WelriLix.Common.Request;
    using Newtonsoft.Json;
    using WelriLix.Common.Receive;
    using System.Linq;
    public class GetFileURL
    {
        /// <summary>
        /// Route template shared by the create and edit live methods: {0} takes the group id and
        /// {1} the meeting id, and each caller fills one and leaves the other empty.
        /// </summary>
        private static string _liveUrl = "/index#/site/xtbg/myVideoConference/myConferenceAdd?groupId={0}&meetingId={1}&isMessenger=true";
        /// <summary>
        /// 获取上传文件的url
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="userType"></param>
        /// <returns></returns>
        public static string getUploadFileURL(string ip, string port, WelriLix.PlainObject.Enum.FileUserType userType)
        {
            StringBuilder urlBuilder = new StringBuilder();
            urlBuilder.Append("http://");
            urlBuilder.Append(ip.Trim());
            if (!string.IsNullOrEmpty(port) && port != "0")
            {
                urlBuilder.Append(":");
                urlBuilder.Append(port.Trim());
            }
            urlBuilder.Append("/plugins/orgmanager/welrilix/upload");
            return urlBuilder.ToString().Trim();
        }

        /// <summary>
        /// 生成下载文件的url
        /// </summary>
        /// <param name="arg"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string getDownFileURL(imgUrlArg arg, string code)
        {
            // The token is requested before the URL is built, using the trimmed user number; the
            // password is passed untrimmed.
            string token = RequestJsonFileSend.GetUserTokenValue(arg.userNo.Trim(), arg.password, "100");
            StringBuilder urlBuilder = new StringBuilder();
            urlBuilder.Append("http://");
            urlBuilder.Append(arg.ip.Trim());
            // Same port rule as the upload URL, except that here the port is appended without
            // trimming.
            if (!string.IsNullOrEmpty(arg.port) && arg.port != "0")
            {
                urlBuilder.Append(":");
                urlBuilder.Append(arg.port);
            }
            urlBuilder.Append("/plugins/orgmanager/welrilix/download?");
            urlBuilder.Append("token=");
            urlBuilder.Append(token.Trim());
            urlBuilder.Append("&fileId=");
            urlBuilder.Append(arg.fileId.Trim());
            urlBuilder.Append("&code=").Append(code);
            return urlBuilder.ToString().Trim();
        }

        /// <summary>
        /// 生成下载文件的url
        /// </summary>
        /// <returns></returns>
        public static string GetProjectFileUrl()
        {
            // Returns a string.Format template rather than a finished URL; the caller supplies the
            // base address, the access token and the file id for placeholders 0, 1 and 2.
            return "{0}/third/file/download?access_token={1}&fileId={2}";
        }

        /// <summary>
        /// 获取下载头像URL
        /// </summary>
        ///<param name="userNo">用户编号</param>
        ///<param name="password">用户密码</param>
        ///<param name="userItems">需要获取头像信息的列表</param>
        ///<param name="headerType">头像的类型 100小图  165中图  400大图</param>
        ///<param name="ipaddress">ip地址不能空</param>
        /// <param name="port">端口</param>
        public static string GetDownloadHeaderUrl(string userNo, string password, List<string> userItems, int headerType, string ipaddress, string port, string serverTime)
        {
            // Uses the same token call and the same third argument "100" as the file download URL.
            string token = RequestJsonFileSend.GetUserTokenValue(userNo, password, "100");
            //Json头像实体
            JsonGetHeader jsonHeader = new JsonGetHeader()
            {
                Token = token,
                UserNoList = userItems.ToList(),
                HeadType = headerType,
                ServerTime = serverTime
            };
            // ToList above copies the caller's list, so later changes to userItems do not reach
            // the request, and a null list throws there; the whole object is then serialized and
            // placed in the params query value without URL encoding.
            string jsonStr = JsonConvert.SerializeObject(jsonHeader);
            // Unlike the other builders, the port is always written, so an empty port yields
            // "host:/plugins/...".
            string url = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                "http://{0}:{1}/plugins/orgmanager/welrilix/headdownload?params={2}", ipaddress, port, jsonStr);
            return url;
        }
        /// <summary>
        /// 打开SMEsis任务的URL
        /// </summary>
        /// <param name="pId"></param>
        /// <param name="pName"></param>
        /// <param name="managerId"></param>
        /// <param name="creatorId"></param>
        /// <returns></returns>
        public static string GetSMEsisProjectURLStr(string pId, string pName, string managerId, string creatorId)
        {
            // numberAES carries the integer values of three ProjectPage members joined by commas,
            // in the order task, task editor, info; the project name is inserted as given.
            return string.Format("/index#/site/xtbg/myProject/myProjectTask?id={0}&projectName={1}&managerId={2}&creatorId={3}&numberAES={4}", pId, pName, managerId, creatorId, ((int)ProjectPage.MY_PROJECT_TASK).ToString() + "," + ((int)ProjectPage.MY_PROJECT_TASK_EDITOR).ToString() + "," + ((int)ProjectPage.MY_PROJECT_INFO).ToString());
        }
        /// <summary>
        /// 打开SMEsis任务详情
        /// </summary>
        /// <param name="pId"></param>
        /// <param name="managerId"></param>
        /// <param name="helpUserIds"></param>
        /// <returns></returns>
        public static string GetSMEsisProjectTaskURLStr(string pId, string managerId, string helpUserIds)
        {
            // Only the manager id (as mainUserId) and the helper user ids appear in the route;
            // isMessage and isMessenger are fixed flags.
            return string.Format("/index#/site/xtbg/myWorkTask/myWorkTaskDetail?isMessage=1&mainUserId={0}&helpUserIds={1}&isMessenger=true", managerId, helpUserIds);
        }
        /// <summary>
        /// 打开SMEsis创建直播的URL
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public static string GetCreateLiveUrlStr(string groupId)
        {
            // Fills the group id and leaves the meeting id empty, giving
            // "...groupId=G&meetingId=&isMessenger=true".
            return string.Format(_liveUrl, groupId, "");
        }
        /// <summary>
        /// 打开SMEsis编辑直播的URL
        /// </summary>
        /// <param name="meetingId"></param>
        /// <returns></returns>
        public static string GetEditLiveUrlStr(string meetingId)
        {
            // The reverse of the create route: groupId is left empty and only the meeting id is
            // filled.
            return string.Format(_liveUrl, "", meetingId);
        }


        public static string GetUpdatePasswordUrl(string url, string token, bool isUpdate = false)
        {
            // The base url is concatenated directly, so a trailing slash on it produces a doubled
            // slash; client=P is always present.
            string urlStr = url + "/pages/platform/login/resetPwd.html?access_token=" + token + "&client=P";
            if (isUpdate)
            {
                // Added only for the update case, after the fixed parameters.
                urlStr += "&from=update";
            }
            return urlStr;
        }

        public static string GetDownloadSoftwareUrl(string address)
        {
            // Appends the fixed page path to the given address with no separator handling.
            string urlStr = address + "/pages/platform/download/download_index.html";
            return urlStr;
        }
    }
}
