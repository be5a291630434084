/*
 * Extension helpers for reading Json_ResposeBase replies. They test for success and detect
 * invalid-token replies, which AbstractService uses for its retry. They also extract Result only
 * on success, and look up token headers by name, ignoring case, in response-header dictionaries.
 */
using System;
using System.Collections.Generic;
using WelriLix.PlainObject.Common;

namespace WelriLix.Services
{
    public static class JsonResponseEx
    {
        /// <summary>
        /// 判断响应是否正确
        /// </summary>
        /// <param name="jsonRespose"></param>
        /// <param name="trueValue"></param>
        /// <returns></returns>
        public static bool GetIsSuccess(this Json_ResposeBase jsonRespose, int trueValue = 0)
        {
            //200 是 交换学习中心的接口标识
            //0 是大班课的接口标识
            return (jsonRespose?.Status == 200) || (jsonRespose?.Status == trueValue);
        }
        /// <summary>
        /// 表示是token失效
        /// </summary>
        /// <returns></returns>
        public static bool GetIsInvalidToken(this Json_ResposeBase jsonRespose)
        {
            return jsonRespose.GetIsInvalidToken(out _);
        }
        /// <summary>
        /// 表示是token失效
        /// 包括老版本oauthv0.1 token失效和 oa0.2token失效
        /// </summary>
        /// <returns></returns>
        public static bool GetIsInvalidToken(this Json_ResposeBase jsonRespose, out string invalidTokenMsg)
        {
            // The new-style status check runs only for a non-null response. When it fails, its out
            // message is overwritten by the old-style check.
            if (jsonRespose != null && jsonRespose.GetIsNewInvalidToken(out invalidTokenMsg))
            {
                return true;
            }

            return jsonRespose.GetIsOldInvalidToken(out invalidTokenMsg);
        }

        private static bool GetIsOldInvalidToken(this Json_ResposeBase jsonRespose, out string invalidTokenMsg)
        {
            // The old style counts as invalid only when InvalidToken equals "error" exactly
            // (case-sensitive). The message then comes from InvalidTokenMsg.
            var b = jsonRespose?.InvalidToken == "error";
            if (b)
            {
                invalidTokenMsg = jsonRespose?.InvalidTokenMsg;
                return b;
            }

            invalidTokenMsg = null;
            return b;
        }

        public static bool GetIsNewInvalidToken(this Json_ResposeBase jsonResponse, out string invalidTokenMsg)
        {
            // The message is copied out even when the status is not an invalid-token code. The
            // response is used without a null check, so callers must pass a non-null one.
            invalidTokenMsg = jsonResponse.Message;
            var status = jsonResponse.Status;
            // Only statuses 3001, 3002 and 3005 count as an invalid token.
            return (status == 3005 || status == 3002 || status == 3001);
        }

        /// <summary>
        /// 尝试去获取值
        /// </summary>
        public static bool TryGetResult<T>(this Json_ResposeResultBase<T> result, out T t, int trueValue = 0) where T : class
        {
            // A null result is handled because GetIsSuccess tolerates null. In that case, or on
            // any non-success status, t is null and false is returned.
            if (result.GetIsSuccess(trueValue))
            {
                t = result.Result;
                return true;
            }

            t = default(T);
            return false;
        }

        internal static bool TryGetToken(this Dictionary<string, string> dict, out string token)
        {
            return TryGetToken(dict, "authorization", out token);
        }



        /// <summary>
        /// 获取长效token
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="longToken"></param>
        /// <returns></returns>
        internal static bool TryGetLongToken(this Dictionary<string, string> dict, out string longToken)
        {
            return TryGetToken(dict, "x-long-token", out longToken);
        }

        /// <summary>
        /// A linear scan is used so the name matches regardless of case, whatever comparer the
        /// dictionary has. The first matching key wins, and true is returned even when its value is
        /// empty.
        /// </summary>
        private static bool TryGetToken(Dictionary<string, string> dict, string name, out string token)
        {
            if (dict == null)
            {
                token = null;
                return false;
            }

            foreach (var item in dict)
            {
                if (string.Equals(item.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    token = item.Value;
                    return true;
                }
            }

            token = null;
            return false;
        }
    }
}
