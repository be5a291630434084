/*
 * Describes one app-center entry read from JSON: Name, Id, Url, SourceTerminal and IsRecommend map
 * to JSON keys, while Icon is kept out of JSON. Name and Icon raise property-change notifications
 * through the MvvmLight base class so bound views refresh, and their setters skip the notification
 * when the value is unchanged.
 */
using System;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace WelriLix.mvc.Model
{
    public class AppCenterInfoModel : ViewModelBase
    {
        private string name;
        [JsonProperty("name")]
        public string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                    return;
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        [JsonProperty("id")]
        public string Id { get; set; }
        private object objIcon;
        [JsonIgnore]
        public object Icon
        {
            get
            {
                // With no icon assigned, the getter returns a pack URI string for a fixed PNG in
                // the theme assembly instead of null.
                if (objIcon == null)
                    return string.Format(@"pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/AppCenter/{0}.png", "test");
                return objIcon;
            }
            set
            {
                if (objIcon == value)
                    return;
                objIcon = value;
                RaisePropertyChanged("Icon");
            }
        }
        [JsonProperty("reqUrl")]
        public string Url { get; set; }
        [JsonProperty("sourceSys")]
        [System.ComponentModel.DefaultValueAttribute(WelriLix.PlainObject.Enum.SourceTerminalType.desktop)]
        public WelriLix.PlainObject.Enum.SourceTerminalType SourceTerminal
        {
            get;
            set;
        }
        [JsonProperty("recommend")]
        public bool IsRecommend
        {
            get;
            set;
        }
    }
}
