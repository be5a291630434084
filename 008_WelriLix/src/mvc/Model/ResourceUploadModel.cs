/*
 * Carries one resource upload entry bound to the JSON keys type, name and url, without change
 * notifications.
 */
using System;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace WelriLix.mvc.Model
{
   public class ResourceUploadModel :ViewModelBase
    {
       [JsonProperty("type")]
        public int Type { set; get; }

       [JsonProperty("name")]
       public string Name { set; get; }

       [JsonProperty("url")]
       public string Url { set; get; }

    }
}
