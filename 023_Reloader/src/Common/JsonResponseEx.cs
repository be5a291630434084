using System;
using System.Collections.Generic;
using Reloader.JsonModel;

namespace Reloader.Common
{
    public static class JsonResponseEx
    {
        /// <summary>
        /// Succeeds on Status 200 or trueValue, which defaults to 1. A null response gives false.
        /// </summary>
        public static bool GetIsSuccess(this Json_ResposeBase jsonRespose, int trueValue = 1)
        {
            return jsonRespose?.Status == 200 || jsonRespose?.Status == trueValue;
        }

        public static bool GetIsInvalidToken(this Json_ResposeBase jsonRespose)
        {
            string invlidMsg;
            return GetIsInvalidToken(jsonRespose, out invlidMsg);
        }

        /// <summary>
        /// The status codes are checked first, and then the older invalid_token field.
        /// </summary>
        public static bool GetIsInvalidToken(this Json_ResposeBase jsonRespose, out string invalidTokenMsg)
        {
            invalidTokenMsg = null;
            var isNewInvlidToken = jsonRespose != null && GetIsNewInvalidToken(jsonRespose, out invalidTokenMsg);
            if (isNewInvlidToken)
            {
                return true;
            }
            return GetIsOldInvalidToken(jsonRespose, out invalidTokenMsg);
        }

        private static bool GetIsOldInvalidToken(this Json_ResposeBase jsonRespose, out string invalidTokenMsg)
        {
            var isInvalidToken = jsonRespose?.InvalidToken == "error";
            if (isInvalidToken)
            {
                invalidTokenMsg = jsonRespose?.InvalidTokenMsg;
                return isInvalidToken;
            }

            invalidTokenMsg = null;
            return isInvalidToken;
        }

        /// <summary>
        /// Statuses 3001, 3002 and 3005 mean an invalid token. jsonResponse must not be null.
        /// </summary>
        public static bool GetIsNewInvalidToken(this Json_ResposeBase jsonResponse, out string invalidTokenMsg)
        {
            invalidTokenMsg = jsonResponse.Message;
            var resultCode = jsonResponse.Status;
            return resultCode == 3005 ||
                resultCode == 3002 ||
                resultCode == 3001;
        }

        /// <summary>
        /// t is null whenever the reply is not a success.
        /// </summary>
        public static bool TryGetResult<T>(this Json_ResposeResultBase<T> result, out T t,int trueValue = 1) where T : class
        {
            if (!GetIsSuccess(result, trueValue))
            {
                t = default (T);
                return false;
            }
            t = result.Result;
            return true;
        }

        internal static bool TryGetToken(this Dictionary<string, string> dict, out string token)
        {
            return TryGetToken(dict, "authorization", out token);
        }

        internal static bool TryGetLongToken(this Dictionary<string, string> dict, out string longToken)
        {
            return TryGetToken(dict, "x-long-token", out longToken);
        }

        /// <summary>
        /// Header names match case-insensitively, and the first match wins.
        /// </summary>
        private static bool TryGetToken(Dictionary<string, string> dict, string name,out string token)
        {
            if (dict == null)
            {
                token = null;
                return false;
            }

            foreach (var item in dict)
            {
                if (String.Equals(item.Key, name, StringComparison.OrdinalIgnoreCase))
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
