/*
 * Holds one app-center entry read from JSON. Name and Icon raise change notifications through the
 * MVVM Light base so that bound views refresh. Id, Url, SourceTerminal and IsRecommend are plain
 * auto-properties mapped to JSON keys.
 */
using GalaSoft.MvvmLight;
using System.ComponentModel;

using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.Model
{
    public class AppCenterInfoModel : ViewModelBase
    {
        private string name;

        /// <summary>
        /// App名字
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("name")]
        public string Name
        {
            set
            {
                // Assigning the same string returns early, so a set that changes nothing raises no
                // PropertyChanged.
                if (name == value)
                {
                    return;
                }
                name = value;
                RaisePropertyChanged(() => this.Name);
            }
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Id
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("id")]
        public string Id { get; set; }

        private object objIcon;

        /// <summary>
        /// Logo
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public object Icon
        {
            get
            {
                // While no icon has been assigned, the getter returns a pack URI string for
                // test.png in the theme assembly's AppCenter image folder. The field stays null,
                // so this fallback is built again on each read, and because Icon is ignored by
                // JSON it can only be set from code.
                if (objIcon == null)
                {
                    return string.Format(@"pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/AppCenter/{0}.png", "test");
                }
                else
                {
                    return objIcon;
                }
            }
            set
            {
                // On object this is a reference comparison, so a different instance with equal
                // content still raises Icon's change notification.
                if (objIcon == value)
                {
                    return;
                }
                objIcon = value;
                RaisePropertyChanged(() => this.Icon);
            }
        }


        /// <summary>
        /// URL
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("reqUrl")]
        public string Url { get; set; }

        /// <summary>
        /// 来源终端
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("sourceSys")]
        [DefaultValue(SourceTerminalType.PC)]
        public SourceTerminalType SourceTerminal { get; set; }

        /// <summary>
        /// 是否推荐
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("recommend")]
        public bool IsRecommend { get; set; }
    }
}
