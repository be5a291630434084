/*
 * Treats a token as expired once the seconds elapsed since its Time, by the local clock, exceed
 * ExpiresIn.
 */
using System;
using ExamQueCollect.Model.JsonModel;

namespace ExamQueCollect.Extension.Extensions
{
    public static class JsonAccessTokenExtension
    {
        public static bool IsTimeOut(this JsonAccessToken accessToken)
        {
            var seconds = DateTime.Now.Subtract(accessToken.Time).TotalSeconds;
            return seconds > accessToken.ExpiresIn;
        }
    }
}
