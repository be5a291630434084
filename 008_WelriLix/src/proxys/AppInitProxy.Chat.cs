using WelriLix.Common;
using WelriLix.Common.Receive;

namespace WelriLix.proxys
{
    /// <summary>
    /// 聊天的设置：文字样式、发送快捷键、自动回复、另存为目录
    /// </summary>
    public partial class AppInitProxy
    {
        /// <summary>
        /// 未设置时的字体
        /// </summary>
        private const string DefaultFontFamily = "微软雅黑";

        /// <summary>
        /// 未设置时的字号
        /// </summary>
        private const int DefaultFontSize = 12;

        /// <summary>
        /// 未设置时的文字颜色
        /// </summary>
        private const string DefaultForeground = "#FF000000";

        public string FontFamily
        {
            get { return GetString(LoginUserSetting.FONTSTYLE_FONTFAMILY, DefaultFontFamily); }
            set { UpdateParameterValue(LoginUserSetting.FONTSTYLE_FONTFAMILY, value); }
        }

        public int FontSize
        {
            get
            {
                int size;
                return int.TryParse(GetParameterValue(LoginUserSetting.FONTSTYLE_FONTSIZE), out size) ? size : DefaultFontSize;
            }
            set { UpdateParameterValue(LoginUserSetting.FONTSTYLE_FONTSIZE, value.ToString()); }
        }

        public string Foreground
        {
            get { return GetString(LoginUserSetting.FONGSTYLE_FOREGROUND, DefaultForeground); }
            set { UpdateParameterValue(LoginUserSetting.FONGSTYLE_FOREGROUND, value); }
        }

        public bool IsBold
        {
            get { return GetBool(LoginUserSetting.FONTSTYLE_ISBOLD); }
            set { UpdateParameterValue(LoginUserSetting.FONTSTYLE_ISBOLD, value.ToString()); }
        }

        public bool IsItalic
        {
            get { return GetBool(LoginUserSetting.FONTSTYLE_ISITALIC); }
            set { UpdateParameterValue(LoginUserSetting.FONTSTYLE_ISITALIC, value.ToString()); }
        }

        public bool IsUnderline
        {
            get { return GetBool(LoginUserSetting.FONTSTYLE_ISUNDERLINE); }
            set { UpdateParameterValue(LoginUserSetting.FONTSTYLE_ISUNDERLINE, value.ToString()); }
        }

        /// <summary>
        /// 当前的文字样式（随消息发出）
        /// </summary>
        public FontStyleInfo GetCurrentFontStyle()
        {
            return new FontStyleInfo
            {
                FontFamily = FontFamily,
                FontSize = FontSize,
                Foreground = Foreground,
                IsBold = IsBold,
                IsItalic = IsItalic,
                IsUnderline = IsUnderline
            };
        }

        /// <summary>
        /// 回车发送（否则 Ctrl+回车 发送）；未设置时回车发送
        /// </summary>
        public bool IsSendEnter
        {
            get
            {
                bool value;
                return !bool.TryParse(GetParameterValue(LoginUserSetting.SENDMESSAGEKEYBOARDWAY), out value) || value;
            }
            set { UpdateParameterValue(LoginUserSetting.SENDMESSAGEKEYBOARDWAY, value.ToString()); }
        }

        /// <summary>
        /// 离开、忙碌时自动回复
        /// </summary>
        public bool IsAutoReply
        {
            get { return GetBool(SettingParameterName.ISAUTOREPLY); }
            set { UpdateParameterValue(SettingParameterName.ISAUTOREPLY, value.ToString()); }
        }

        /// <summary>
        /// 图片另存为目录
        /// </summary>
        public string ImageSaveAsPath
        {
            get { return GetParameterValue(SettingParameterName.ImageSaveAsPath); }
            set { UpdateParameterValue(SettingParameterName.ImageSaveAsPath, value); }
        }

        /// <summary>
        /// 文件另存为目录
        /// </summary>
        public string FileSaveAsPath
        {
            get { return GetParameterValue(SettingParameterName.FileSaveAsPath); }
            set { UpdateParameterValue(SettingParameterName.FileSaveAsPath, value); }
        }

        /// <summary>
        /// 保存一项设置
        /// </summary>
        public void SetAppParameter(string parameterName, string parameterValue)
        {
            UpdateParameterValue(parameterName, parameterValue);
        }

        private string GetString(string parameterName, string defaultValue)
        {
            string value = GetParameterValue(parameterName);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
