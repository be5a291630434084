/*
 * Generic list response that extends the MvcModel PageInfo base with a typed item list read from
 * the JSON "content" key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using WelriLix.PlainObject.MvcModel;

namespace WelriLix.PlainObject.Common
{
    /// <summary>
    /// Json列表通用模型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PageInfo<T> : WelriLix.PlainObject.MvcModel.PageInfo
    {
        [JsonProperty("content")]
        public List<T> Content { get; set; }
    }
}
