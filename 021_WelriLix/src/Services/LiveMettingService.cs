using System;
using System.Windows;
using WelriLix.Common;
using System.Collections;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Live;
using WelriLix.PlainObject.Enum;

namespace WelriLix.Services
{
    /// <summary>
    /// Every request starts from GetSubmitBaseParams, adds its own fields and posts them to a
    /// relative endpoint through QueryStrPostWebService.
    /// </summary>
    public class LiveMettingService : V8Service
    {
        /// <summary>
        /// 获取会议权限
        /// </summary>
        public Json_ResposeResultDefault GetMettingRight()
        {
            Hashtable ht = GetSubmitBaseParams();
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/live/getMettingRight.htm?", ht);
        }

        /// <summary>
        /// 获取修改会议权限
        /// </summary>
        public Json_ResposeResultDefault GetMettingEditRight()
        {
            Hashtable ht = GetSubmitBaseParams();
            // The same base parameters as GetMettingRight, plus the isUpdate flag.
            ht["isUpdate"] = "true";
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/live/getMettingRight.htm?", ht);
        }

        /// <summary>
        /// 创建直播
        /// </summary>
        /// <param name="creatdata">
        /// 
        /// title   标题
        /// ,userNo   创建人
        /// ,groupId  所在群组
        /// ,content   描述 
        /// ,beginTime  开始时间 
        /// ,endTime    结束时间
        /// ,type   会议类型 
        /// ,remind   提醒时间 
        /// ,local  会议室/会议地点  
        /// ,presenter  会议主持/演讲人  
        /// ,pwd    会议密码 
        /// ,members 会议成员 
        /// ,mettingId 会议ID
        /// 
        /// </param>
        public Json_ResposeResultDefault CreateMetting(Hashtable creatdata)
        {
            Hashtable ht = GetSubmitBaseParams();
            // Caller entries are copied after the base parameters, so a caller key with the same
            // name as a base parameter replaces the base value.
            foreach (DictionaryEntry item in creatdata)
            {
                ht[item.Key] = item.Value;
            }
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/live/createMetting.htm?", ht);
        }

        /// <summary>
        /// 修改直播
        /// </summary>
        /// <param name="creatdata">
        /// 
        /// title   标题
        /// ,userNo   创建人
        /// ,groupId  所在群组
        /// ,content   描述 
        /// ,beginTime  开始时间 
        /// ,endTime    结束时间
        /// ,type   会议类型 
        /// ,remind   提醒时间 
        /// ,local  会议室/会议地点  
        /// ,presenter  会议主持/演讲人  
        /// ,pwd    会议密码 
        /// ,members 会议成员 
        /// ,mettingId 会议ID
        /// 
        /// </param>
        public Json_ResposeResultDefault UpdateMetting(Hashtable creatdata)
        {
            Hashtable ht = GetSubmitBaseParams();
            foreach (DictionaryEntry item in creatdata)
            {
                ht[item.Key] = item.Value;
            }
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/live/updateMetting.htm?", ht);
        }

        /// <summary>
        /// 人员参加/退出会议
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        /// <param name="userNo">用户工号</param>
        /// <param name="isEnter">1:参加会议 or 0:退出会议</param>
        public Json_PersionInOrOutMetting PersonInOrOutMetting(string mettingId, string groupId, string userNo, bool isEnter)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["mettingId"] = mettingId;
            ht["groupId"] = groupId;
            ht["client"] = 1; //固定：电脑端 ：1
            // The server expects 1 or 0 here, not a boolean.
            ht["status"] = isEnter?1:0;
            ht["user"] = userNo;
            return QueryStrPostWebService<Json_PersionInOrOutMetting>("third/live/personInOrOutMetting.htm?", ht);
        }

        /// <summary>
        /// 会议开始
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        public Json_GetOneMetting MettingStart(string mettingId, string groupId)
        {
            // Status 1 starts the meeting. The raw response text is rewritten before parsing: a
            // literal "result":false becomes "result":null, so a false result reaches the caller
            // as null. Null or empty text becomes an empty string.
            return UpdateMettingStatus<Json_GetOneMetting>(mettingId, groupId, 1, (str) =>
            {
                return !string.IsNullOrEmpty(str) ? str.Replace("\"result\":false", "\"result\":null") : string.Empty;
            });
        }

        /// <summary>
        /// 会议结束
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        public Json_ResposeResultDefault MettingEnd(string mettingId, string groupId)
        {
            return UpdateMettingStatus<Json_ResposeResultDefault>(mettingId, groupId, 2);
        }

        /// <summary>
        /// 会议暂停
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        public Json_ResposeResultDefault MettingPause(string mettingId, string groupId)
        {
            return UpdateMettingStatus<Json_ResposeResultDefault>(mettingId, groupId, 4);
        }

        /// <summary>
        /// 会议取消
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        public Json_ResposeResultDefault MettingCancel(string mettingId, string groupId)
        {
            return UpdateMettingStatus<Json_ResposeResultDefault>(mettingId, groupId, 3);
        }

        /// <summary>
        /// 会议继续
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        public Json_ResposeResultDefault MettingContinue(string mettingId, string groupId)
        {
            return UpdateMettingStatus<Json_ResposeResultDefault>(mettingId, groupId, 5);
        }

        /// <summary>
        /// 开始、结束、取消、暂停、继续会议
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        /// <param name="status">1:开始,2:会议结束,3:取消会议,4:会议暂停,5:会议继续</param>
        private T UpdateMettingStatus<T>(string mettingId, string groupId, int status,Func<string, string> func = null) where T:Json_ResposeBase,new()
        {
            // Start, end, cancel, pause and continue all post to this one endpoint and differ only
            // in the status number. The public wrappers fix those numbers, so each must match the
            // list in the summary above.
            Hashtable ht = GetSubmitBaseParams();
            ht["mettingId"] = mettingId;
            ht["groupId"] = groupId;
            ht["client"] = 1; //固定：电脑端 ：1
            ht["status"] = status;
            // The optional func is passed on unchanged; only MettingStart supplies one.
            return QueryStrPostWebService<T>("third/live/updateMettingStatus.htm?", ht,func);
        }
        /// <summary>
        /// 获取会议信息
        /// </summary>
        /// <param name="mettingId">会议Id</param>
        public Json_GetOneMetting GetOneMetting(string mettingId)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["mettingId"] = mettingId;
            return QueryStrPostWebService<Json_GetOneMetting>("third/live/getOneMetting.htm?", ht);
        }

        /// <summary>
        /// 所有会议信息
        /// </summary>
        /// <param name="groups">多个群组id，逗号分开</param>
        /// <param name="status">0: 预约会议/未开始; 1: 会议开始; 2:会议结束 3:取消会议 4:会议暂停 5:会议继续</param>
        /// <param name="pageNumber">默认开始0</param>
        /// <param name="pageSize">默认20</param>
        public Json_GetALLMettingPage GetALLMettingPage(string groups, int status=0,int pageNumber=0,int pageSize=20)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["groups"] = groups;
            ht["status"] = status;
            ht["pageSize"] = pageSize;
            ht["pageNumber"] = pageNumber;
            return QueryStrPostWebService<Json_GetALLMettingPage>("third/live/getALLMettingPage.htm?", ht);
        }

        /// <summary>
        /// 修改会议主持人
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        /// <param name="presenter">主持人ID</param>
        public Json_ResposeResultDefault UpdateMettingHost(string mettingId, string groupId, string presenter)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["mettingId"] = mettingId;
            ht["groupId"] = groupId;
            ht["client"] = 1; //固定：电脑端 ：1
            ht["presenter"] = presenter;
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/live/updateMettingHost.htm?", ht);
        }

        /// <summary>
        /// 开启音视频
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        /// <param name="speaker">主持人工号</param>
        /// <param name="nowStreamId">主持人发言StreamId</param>
        public Json_ResposeResultDefault SpeakStart(string mettingId, string groupId, string speaker, string nowStreamId)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["mettingId"] = mettingId;
            ht["groupId"] = groupId;
            ht["client"] = 1; //固定：电脑端 ：1
            ht["speaker"] = speaker;
            // Shares its endpoint with UpdateMettingSpeaker, but always sends status 1 and also
            // sends the stream id of the person speaking.
            ht["status"] = 1;//1:开始发言，0:结束发言
            ht["nowStreamId"] = nowStreamId;
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/live/updateMettingSpeaker.htm?", ht);
        }

        /// <summary>
        /// 参会人发言状态
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        /// <param name="speaker">发言人工号</param>
        /// <param name="status">1:发言，0:不发言</param>
        public Json_ResposeResultDefault UpdateMettingSpeaker(string mettingId, string groupId, string speaker, int status)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["mettingId"] = mettingId;
            ht["groupId"] = groupId;
            ht["client"] = 1; //固定：电脑端 ：1
            ht["speaker"] = speaker;
            ht["status"] = status;//1:开始发言，0:结束发言
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/live/updateMettingSpeaker.htm?", ht);
        }

        /// <summary>
        /// 修改会议发言模式
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="groupId">群组id</param>
        /// <param name="spkMode">发言模式 1:自由，2：轮流,0:没有模式，只有会议开始前，有值</param>
        public Json_ResposeResultDefault UpdateMettingSpkMode(string mettingId, string groupId, LiveSchemaEnum spkMode)
        {
            Hashtable ht = GetSubmitBaseParams();
            ht["mettingId"] = mettingId;
            ht["groupId"] = groupId;
            ht["client"] = 1; //固定：电脑端 ：1
            // The enum is sent as its integer value, so LiveSchemaEnum must keep 0, 1 and 2 in
            // line with the codes the server uses.
            ht["spkMode"] = (int)spkMode;
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/live/updateMettingSpkMode.htm?", ht);
        }

        /// <summary>
        /// 强制关闭某个Speaker视频
        /// </summary>
        /// <param name="mettingId">会议id</param>
        /// <param name="streamId">去关闭的视频人id</param>
        public Json_ResposeResultDefault ForceCloseSpeaker(string mettingId, string streamId)
        {
            // Unlike the other meeting calls, no groupId is sent; the target is named only by
            // streamId.
            Hashtable ht = GetSubmitBaseParams();
            ht["mettingId"] = mettingId;
            ht["client"] = 1; //固定：电脑端 ：1
            ht["streamId"] = streamId;
            return QueryStrPostWebService<Json_ResposeResultDefault>("third/live/changeLiveStream.htm?", ht);
        }
    }
}
