/*
 * Keeps the long token given to its constructor but not the service address, and GetTokenStr
 * returns an empty string whatever was stored.
 */
using System;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Model;
using QuaneVan.Service;

namespace ExamQueCollect.Service
{
    class LongToken
    {
        private readonly string _longToken;

        public LongToken(string serviceAddress,string longToken)
        {
            _longToken = longToken;
        }

        public string GetTokenStr()
        {
            return String.Empty;
        }
    }
}
