/*
 * Serializes objects to JSON with Json.NET default settings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelriLix.Common
{
    /// <summary>
    /// 对象转JSON
    /// </summary>
    public class ObjectToJson
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 列表转为 {"名称":[...]} 形式的JSON
        /// </summary>
        public static string ListToJson<T>(IList<T> list, string name)
        {
            // Wraps the list under a single key: name "users" with two items gives
            // {"users":[item1,item2]}.
            return JsonConvert.SerializeObject(new Dictionary<string, IList<T>> { { name, list } });
        }
    }
}
