/*
 * Carries one uploaded resource as a JSON object with the keys type, name and url; none of its
 * setters raises change notifications.
 */
using System;
using GalaSoft.MvvmLight;

namespace WelriLix.mvc.Model
{
    public class ResourceUploadModel : ViewModelBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("type")]
        public int Type { get; set; }

        /// <summary>
        /// 名字
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Url
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("url")]
        public string Url { get; set; }
    }
}
