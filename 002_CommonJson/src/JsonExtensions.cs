/*
 * Converts objects to and from JSON strings, files and other object types through Newtonsoft.Json
 * extension methods. The static constructor installs global default settings the first time any
 * member runs, so serialization writes dates as "yyyy-MM-dd HH:mm:ss" unless the caller passes a
 * format. Null input, and a missing or empty file, return null or default(T) without calling the
 * serializer.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace CommonJson
{
    public static class JsonExtensions
    {
        static JsonExtensions()
        {
            JsonSerializerSettings setting = new JsonSerializerSettings();
            // DefaultSettings is process-wide, so this changes every JsonConvert call in the
            // application; the lambda hands back the same settings instance on each call.
            JsonConvert.DefaultSettings = () =>
            {
                setting.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                setting.DateFormatString = "yyyy-MM-dd HH:mm:ss";
                return setting;
            };
        }
        public static string JsonSerializeObject(this object obj)
        {
            if (obj == null)
                return null;

            return JsonConvert.SerializeObject(obj);
        }
        public static string JsonSerializeObject(this object obj, string datetimeFormat)
        {
            if (obj == null)
                return null;

            // The converter replaces the default date format for this call only; "yyyyMMdd", for
            // example, writes each DateTime as eight digits.
            var datetimeConverter = new IsoDateTimeConverter { DateTimeFormat = datetimeFormat };

            return JsonConvert.SerializeObject(obj, datetimeConverter);
        }

        public static void JsonSerializeObjectToFile(this object obj, string filePath)
        {
            if (obj == null)
                return;

            // A bare name such as "data.json" has an empty directory part, so nothing is created
            // and the file goes to the current directory.
            var path = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(path))
                Directory.CreateDirectory(path);

            using (var sw = new StreamWriter(filePath))
            {
                JsonToStreamWriter(obj, sw);
            }
        }
        private static void JsonToStreamWriter(this object obj, StreamWriter sw)
        {
            if (obj == null || sw == null)
                return;

            // CreateDefault applies the global settings, so file output uses the same date format
            // as JsonSerializeObject.
            JsonSerializer serializer = JsonSerializer.CreateDefault();
            serializer.Serialize(sw, obj);
        }
        public static T JsonDeserializeObject<T>(this string json)
        {
            if (json == null)
                return default(T);

            return JsonConvert.DeserializeObject<T>(json);
        }
        public static object JsonDeserializeObject(this string json, Type type)
        {
            if (json == null)
                return null;

            return JsonConvert.DeserializeObject(json, type);
        }

        private static T JsonFromStreamReader<T>(this StreamReader sr)
        {
            if (sr == null)
                return default(T);

            using (var reader = new JsonTextReader(sr))
            {
                JsonSerializer serializer = JsonSerializer.CreateDefault();
                return serializer.Deserialize<T>(reader);
            }
        }
        public static T JsonDeserializeObjectFromFile<T>(this string filePath)
        {
            if (!File.Exists(filePath))
                return default(T);

            if (new FileInfo(filePath).Length == 0)
                return default(T);

            using (var sr = new StreamReader(filePath))
            {
                return JsonFromStreamReader<T>(sr);
            }
        }

        public static T JsonDeserializeObjectFromObject<T>(this object obj)
        {
            if (obj == null)
                return default(T);

            JsonSerializer serializer = JsonSerializer.CreateDefault();
            // Maps one type onto another by matching JSON property names; obj must serialize to a
            // JSON object, because JObject.FromObject rejects arrays and primitive values.
            return JObject.FromObject(obj, serializer).ToObject<T>(serializer);
        }
    }
}
