using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;

namespace WelriLix.Services
{
    /// <summary>
    /// 会议（预约会议、视频会议）的平台接口：每个请求从 GetSubmitBaseParams 开始，加上自己的参数后提交
    /// </summary>
    public class MeetingService : V8Service
    {
        /// <summary>
        /// 会议列表
        /// </summary>
        /// <param name="dataType">列表类型（0 全部、1 我创建的…，由平台解释）</param>
        /// <param name="pageIndex">页号，从0开始</param>
        /// <param name="pageSize">每页条数</param>
        public Json_GetAllMeetingPage GetAllMeetingPage(int dataType, int pageIndex, int pageSize)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["dataType"] = dataType;
            ht["pageNumber"] = pageIndex;
            ht["pageSize"] = pageSize;
            return QueryStrPostWebService<Json_GetAllMeetingPage>("third/meeting/getAllMeetingPage.htm?", ht);
        }

        /// <summary>
        /// 一个会议的信息
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <param name="queryType">查询类型（0 带参会人）</param>
        public Json_GetMeetingInfo GetMeetingInfo(string meetingId, int queryType)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["meetingId"] = meetingId;
            ht["queryType"] = queryType;
            return QueryStrPostWebService<Json_GetMeetingInfo>("third/meeting/getMeetingInfo.htm?", ht);
        }

        /// <summary>
        /// 预约会议（有会议ID时为修改），返回会议ID
        /// </summary>
        public Json_ResposeResultDefault ScheduleMeeting(ScheduleMeetingInfo meetingInfo)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["meetingInfo"] = JsonConvert.SerializeObject(meetingInfo);
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/meeting/scheduleMeeting.htm?", ht);
        }

        /// <summary>
        /// 参会人（分页）
        /// </summary>
        public Json_GetMeetingMembers GetMeetingMembers(string meetingId, int pageIndex, int pageSize)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["meetingId"] = meetingId;
            ht["pageNumber"] = pageIndex;
            ht["pageSize"] = pageSize;
            return QueryStrPostWebService<Json_GetMeetingMembers>("third/meeting/getMeetingMembers.htm?", ht);
        }

        /// <summary>
        /// 已签到的人（分页）
        /// </summary>
        public Json_GetSignUsers GetSignUsers(string meetingId, int pageIndex, int pageSize)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["meetingId"] = meetingId;
            ht["pageNumber"] = pageIndex;
            ht["pageSize"] = pageSize;
            return QueryStrPostWebService<Json_GetSignUsers>("third/meeting/getSignUsers.htm?", ht);
        }

        /// <summary>
        /// 这段时间内已被其他会议占用的会议室与参会人
        /// </summary>
        public Json_GetConflictInfo GetConflictInfo(DateTime startTime, DateTime endTime, IEnumerable<string> userIds, IEnumerable<string> roomIds, string ignoreMeetingId)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["startTime"] = startTime.ToString("yyyy-MM-dd HH:mm:ss");
            ht["endTime"] = endTime.ToString("yyyy-MM-dd HH:mm:ss");
            ht["userIds"] = string.Join(",", userIds ?? Enumerable.Empty<string>());
            ht["roomIds"] = string.Join(",", roomIds ?? Enumerable.Empty<string>());
            ht["ignoreMeetingId"] = ignoreMeetingId ?? string.Empty;
            return QueryStrPostWebService<Json_GetConflictInfo>("third/meeting/getConflictInfo.htm?", ht);
        }

        /// <summary>
        /// 会议室，及其在这段时间内是否已被其他会议占用
        /// </summary>
        public Json_GetMeetingRooms GetMeetingRooms(DateTime startTime, DateTime endTime)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["startTime"] = startTime.ToString("yyyy-MM-dd HH:mm:ss");
            ht["endTime"] = endTime.ToString("yyyy-MM-dd HH:mm:ss");
            return QueryStrPostWebService<Json_GetMeetingRooms>("third/meeting/getMeetingRooms.htm?", ht);
        }

        /// <summary>
        /// 修改参会人（第三方用户号）
        /// </summary>
        public bool UpdateMeetingUsers(string meetingId, List<string> userIds)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["meetingId"] = meetingId;
            ht["userIds"] = string.Join(",", userIds ?? new List<string>());
            return IsSuccess(QueryStrPostWebService<Json_ResposeResultDefault>("third/meeting/updateMeetingUsers.htm?", ht));
        }

        /// <summary>
        /// 开始会议，onlineUserIds 为开始时在线的参会人（第三方用户号）
        /// </summary>
        public bool StartMeeting(string meetingId, List<string> onlineUserIds)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["meetingId"] = meetingId;
            ht["onlineUserIds"] = string.Join(",", onlineUserIds ?? new List<string>());
            return IsSuccess(QueryStrPostWebService<Json_ResposeResultDefault>("third/meeting/startMeeting.htm?", ht));
        }

        /// <summary>
        /// 结束会议
        /// </summary>
        public bool EndMeeting(string meetingId)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["meetingId"] = meetingId;
            return IsSuccess(QueryStrPostWebService<Json_ResposeResultDefault>("third/meeting/endMeeting.htm?", ht));
        }

        /// <summary>
        /// 进入会议室（签到）
        /// </summary>
        public Json_ResposeResultDefault EnterMeeting(string meetingId)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["meetingId"] = meetingId;
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/meeting/enterMeeting.htm?", ht);
        }

        private static bool IsSuccess(Json_ResposeBase result)
        {
            return result != null && result.Status == 0;
        }
    }
}
