/*
 * Adds a typed item list, read from the "content" key, to MvcModel page info.
 */
namespace WelriLix.PlainObject.Common
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class PageInfo<T> : WelriLix.PlainObject.MvcModel.PageInfo
    {
        [JsonProperty("content")]
        public List<T> Content { get; set; }
    }
}
