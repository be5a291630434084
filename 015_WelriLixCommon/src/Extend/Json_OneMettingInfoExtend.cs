/*
 * Reads live-stream details out of a meeting record whose Streams property holds a JSON array of
 * Json_LiveStream. Each public method parses that text again through GetStreams and takes a stream
 * by position or by id. The first stream is used as the presenter's and the last as the user's, so
 * with a single stream both resolve to the same addresses. Null or empty Streams text becomes an
 * empty list, so positional lookups return an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using CommonJson;
using WelriLix.PlainObject.Live;

namespace WelriLix.Common.Extend
{
    public static class Json_OneMettingInfoExtend
    {
        private static List<Json_LiveStream> GetStreams(Json_OneMettingInfo info)
        {
            // Deserializing on every call means changes to info.Streams are seen right away, at
            // the cost of parsing each time; a null info throws here.
            if (string.IsNullOrEmpty(info.Streams)) return new List<Json_LiveStream>(); //空的
            return info.Streams.JsonDeserializeObject<List<Json_LiveStream>>();
        }

        /// <summary>
        /// 获得房间里面所有的流
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static List<string> GetStreamIds(this Json_OneMettingInfo info)
        {
            // Order follows the JSON array; duplicate ids are kept.
            return GetStreams(info).Select(m => m.StreamId).ToList();
        }

        /// <summary>
        /// 获得主播的拉流地址
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static string GetPresenterPullStreamAddress(this Json_OneMettingInfo info)
        {
            // FirstOrDefault gives null on an empty list, which GetPullStreamAddress turns into an
            // empty string.
            return GetPullStreamAddress(GetStreams(info).FirstOrDefault());
        }

        /// <summary>
        /// 获得主播的推流地址
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static string GetPresenterPushStreamAddress(this Json_OneMettingInfo info)
        {
            return GetPushStreamAddress(GetStreams(info).FirstOrDefault());
        }

        /// <summary>
        /// 获得用户的拉流地址(如果有多个流的话获得最后一个）
        /// 现在的流为主播跟屏幕各1个，后续可能会增加其他流。但是暂时都是主播的流在数组中的第一位，而用户的流则在最后一位
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static string GetUserPullStreamAddress(this Json_OneMettingInfo info)
        {
            // LastOrDefault picks the final array entry; with only one stream this is the
            // presenter's stream too.
            return GetPullStreamAddress(GetStreams(info).LastOrDefault());
        }

        /// <summary>
        /// 获得用户的推流地址(如果有多个流的话获得最后一个）
        /// 现在的流为主播跟屏幕各1个，后续可能会增加其他流。但是暂时都是主播的流在数组中的第一位，而用户的流则在最后一位
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static string GetUserPushStreamAddress(this Json_OneMettingInfo info)
        {
            return GetPushStreamAddress(GetStreams(info).LastOrDefault());
        }

        /// <summary>
        /// 获得拉流地址
        /// </summary>
        /// <param name="info"></param>
        /// <param name="streamId"></param>
        /// <returns></returns>
        public static string GetPullStreamAddress(this Json_OneMettingInfo info, string streamId)
        {
            var stream = info.GetStream(streamId);
            if (stream != null) return stream.RtmpPullAddr;
            return string.Empty;
        }

        /// <summary>
        /// 获得推流地址
        /// </summary>
        /// <param name="info"></param>
        /// <param name="streamId"></param>
        /// <returns></returns>
        public static string GetPushStreamAddress(this Json_OneMettingInfo info, string streamId)
        {
            var stream = info.GetStream(streamId);
            if (stream != null) return stream.RtmpPushAddr;
            return string.Empty;
        }

        /// <summary>
        /// 获得流信息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="streamId"></param>
        /// <returns></returns>
        public static Json_LiveStream GetStream(this Json_OneMettingInfo info, string streamId)
        {
            // Never returns null: if no stream has this id, including when the list is empty, a
            // new Json_LiveStream is returned and callers read its default field values. With
            // duplicate ids the first one wins.
            return GetStreams(info).FirstOrDefault(m => m.StreamId == streamId) ?? new Json_LiveStream();
        }

        /// <summary>
        /// Private overloads taking a stream; only these handle a null stream by returning an empty
        /// string.
        /// </summary>
        private static string GetPullStreamAddress(Json_LiveStream stream)
        {
            if (stream == null) return string.Empty;
            return stream.RtmpPullAddr;
        }

        private static string GetPushStreamAddress(Json_LiveStream stream)
        {
            if (stream == null) return string.Empty;
            return stream.RtmpPushAddr;
        }
    }
}
