/*
 * Holds the access_token field of a token reply.
 */
using System.Runtime.Serialization;

namespace UpdateDetection.Model
{
    [DataContract]
    internal class JsonAccessTokenInfo
    {
        [DataMember(Name = "access_token")]
        public string TokenValue { get; set; }
    }
}
