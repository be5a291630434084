/*
 * Converts objects to and from JSON with DataContractJsonSerializer, always as UTF-8 text. Member
 * names come from the DataContract and DataMember attributes on the model classes.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace UpdateDetection.Common
{
    /// <summary>
    /// JSON 序列化
    /// </summary>
    internal static class SerializeHelper
    {
        public static T JsonDeserialize<T>(string json)
        {
            // A null or empty body gives default(T), which is null for the model classes, so
            // callers must check for null.
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            // Malformed JSON makes ReadObject throw; that exception is not caught here.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)serializer.ReadObject(ms);
            }
        }

        public static string JsonSerialize<T>(T obj)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.WriteObject(ms, obj);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
