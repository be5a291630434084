namespace WelriLix.Common
{
    /// <summary>
    /// 登录用户设置常量配置
    /// </summary>
    public class LoginUserSetting
    {
        /// <summary>
        /// 服务器时间
        /// </summary>
        public const string ORGANIZATIONSERVERTIME = "servertime";
        /// <summary>
        /// 自定义皮肤配置
        /// </summary>
        public const string SKIN = "skin";
        /// <summary>
        /// 登录状态
        /// </summary>
        public const string ISLOGIN = "isLogin";
        /// <summary>
        /// 是否显示组织机构部门名称节点
        /// </summary>
        public const string SHOWORGTYPENAME = "show_orgtype_name";
        /// <summary>
        /// 默认群组可容纳用户数
        /// </summary>
        public const string GROUPMAXUSER = "group_max_user";
        /// <summary>
        /// 默认讨论组可容纳用户数
        /// </summary>
        public const string DISGROUPMAXUSER = "disgroup_max_user";
        /// <summary>
        /// 默认组织机构更新状态
        /// </summary>
        public const string ORGUPDATETYPE = "org_update_type";

        /// <summary>
        /// 关闭提示行为
        /// </summary>
        public const string CLOSEPROMPTACTION = "close_prompt_action";
        /// <summary>
        /// 消息发送快捷键方式
        /// </summary>
        public const string SENDMESSAGEKEYBOARDWAY = "send_message_keyboard_way";
        /// <summary>
        /// 是否自动回复
        /// </summary>
        public const string ISAUTOREPLY = "IsAutoReply";
        /// <summary>
        /// 是否处于全屏(包含截图)时,提示消息
        /// </summary>
        public const string ISFULLSCREEN = "IsFullScreen";

        /// <summary>
        /// 是否检测用户无操作
        /// </summary>
        public const string ISNOACTIONOFMOUSE = "IsNoActionOfMouse";
        /// <summary>
        /// 无操作时间
        /// </summary>
        public const string NOACTIONTIME = "NoActionTime";
        /// <summary>
        /// 无操作时用户状态
        /// </summary>
        public const string NOACTIONSTATE = "NoActionState";


        /// <summary>
        /// 全局的文字样式
        /// </summary>
        public const string FONTSTYLE_FONTFAMILY = "FontStyleFontFamily";
        /// <summary>
        /// Each key stores one part of the global text style, alongside FONTSTYLE_FONTFAMILY. As
        /// with every key here, change only the constant name, never the string, or values saved
        /// earlier stay under the old key.
        /// </summary>
        public const string FONTSTYLE_FONTSIZE = "FontStyleFontSize";
        public const string FONTSTYLE_ISUNDERLINE = "FontStyleIsUnderline";
        /// <summary>
        /// This stored name is "FontStyleItalic", without the "Is" that the underline and bold keys
        /// carry; use the value as written.
        /// </summary>
        public const string FONTSTYLE_ISITALIC = "FontStyleItalic";
        public const string FONTSTYLE_ISBOLD = "FontStyleIsBold";
        public const string FONGSTYLE_FOREGROUND = "FontStyleForeground";

        /// <summary>
        /// 已屏蔽用户
        /// </summary>
        public const string SHIELD_USER = "ShieldUser";
        /// <summary>
        /// 已屏蔽群组
        /// </summary>
        public const string SHIELD_GROUP = "ShieldGroup";
        /// <summary>
        /// 已屏蔽讨论组
        /// </summary>
        public const string SHIELD_DISCUSS = "ShieldDiscuss";
    }
}
