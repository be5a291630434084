/*
 * Holds the string keys that name local notifications. LoginSuccessCommand passes ORGDATA_INIT_OK
 * and ORGDATA_UPDATE_OK to SendNotification, and the literal it sends when a load fails equals
 * LOGINTIMEOUT. A Notification carries such a key as its type, so what travels is the string
 * value, not the constant's name. Values mix underscore-prefixed camelCase and PascalCase forms,
 * so a sender and a receiver must spell a key exactly alike.
 */
namespace WelriLix.core
{
    /// <summary>
    /// 本地指令类型
    /// </summary>
    public class LocalCmdType
    {
        /// <summary>
        /// 主窗体启动
        /// </summary>
        public const string MAIN_START_UP = "_mainWinStartUp";
        /// <summary>
        /// 设置登录状态，一般你由登录窗口调用，根据登录状态决定登录失败之后的操作
        /// </summary>
        public const string LoginStatus = "_loginStatus";
        /// <summary>
        /// 弹出窗口的通知信号，当有TX服务器通知时，由服务器调用此接口UI弹出窗口当第一次调用时，是刷新消息列表
        /// </summary>
        public const string PromptMsg = "_promptMsgByUI";
        /// <summary>
        /// 加载皮肤
        /// </summary>
        public const string LOAD_SKIN = "_loadSkin";
        /// <summary>
        /// 机构数据加载完成的通知，初始化完成的通知，由机构代理对外发出
        /// </summary>
        public const string ORGDATA_INIT_OK = "_orgDataInitOk";
        /// <summary>
        /// 机构数据改变时，需要重新加载机构树时，机构代理对外发出
        /// </summary>
        public const string ORGDATA_UPDATE_OK = "_orgDataUpdateOk";

        /// <summary>
        /// 群个性化设置改变方法名称
        /// </summary>
        public const string GROUP_MEMBER_CHANGED = "_groupMemberChanged_iq";
        public const string CHANGE_FONTSTYLE = "ChangeFontStyle";

        #region 打开窗口
        /// <summary>
        /// In this region a value often differs from its constant name in spelling and casing
        /// (OPEN_CHAT_WIN is "OpenChatWindow", for example), so search by value when tracing who
        /// sends or handles a key.
        /// </summary>
        public const string OPEN_DISCUSS_WIN = "_openDiscussWindow";//打开讨论组窗口
        public const string OPEN_PROJECTGROUP_WIN = "ProjectGroupTalking";//打开项目组窗口
        public const string OPEN_CHAT_WIN = "OpenChatWindow";//打开聊天窗口
        public const string OPEN_GROUP_WIN = "OpenGroupWindow";//打开群窗口
        public const string OPEN_MESSAGE_MANAGER = "_openMessageManager";//打开快捷短语设置窗口
        public const string OPEN_RECEIVENOTICE_WIN = "OpenReceiveNoticeWindow";

        public const string OPEN_MESSAGEBOX_WIN = "OpenMessageBoxWindow";//打开消息记录窗口
        /// <summary>
        /// Its value differs from OPEN_MESSAGEBOX_WIN's only by a trailing "s", so the two are
        /// distinct keys even though they share a description.
        /// </summary>
        public const string OPEN_MESSAGEBOX_WINDOWN = "OpenMessageBoxWindows";//打开消息记录窗口
        public const string CLOSE_MESSAGEBOX_WIN = "CloseMessageBoxWindow";//关闭消息记录窗口
        public const string REFRESH_USERINFO = "_refreshUserInfo";//刷新某用户信息
        public const string RECIVE_MESSAGE = "_reciveMssage";//收到信息
        public const string SHOW_USER_INFO = "_showUserInfo";//显示用户信息
        public const string REFRESH_GROUP_DATA = "_refreshGroupData";//刷新群窗口信息
        public const string WRITE_HISTORY = "_writeHistory";//写历史记录
        public const string CHANGE_CHAT_WINDOW_SISE = "_changeChatWindowSize";//改变聊天窗口大小
        #endregion

        public const string CANCEL_MESSAGE_PROMPT = "_cancelMessagePrompt";//取消消息提示

        public const string CHANGE_CUTWINDOWSHIDEFORMS = "_cutWindowShideFroms";//改变截屏窗口隐藏列表
        public const string CHANGE_SENDSHORTCUTKEY = "_sendShortcutKey";//开关发送热键 来自消息处理

        /// <summary>
        /// Paired with CHANGE_SENDSHORTCUTKEY: the same hotkey switch gets a separate key depending
        /// on whether it comes from message handling or from settings.
        /// </summary>
        public const string CHANGE_SENDSHORTCUTKEY_SET = "_sendShortcutKeySet";//开关发送热键 来自设置
        public const string OTHERADDRESS_LOGIN = "_otherAddressLogin";//其他地点登录

        public const string CHANGE_ISWINDOWTOP = "_isWindowTop";//改变窗体是否最前端

        public const string CHANGE_ISAUTOHIDEWINDOW = "_isAutoHideWindow";//改变程序是否自动隐藏主窗体

        public const string CHANGE_SYSTEMHOTKEY = "_systemHotKey";//改变系统快捷键设置
        public const string READMESSAGE = "_readMessage";//未读消息列表

        public const string SCREENSHOT= "_screenShot";//截屏命令
        public const string SCREENSHOTCOMPLETE= "_screenShotComplete";//截屏完成命令

        public const string READOFFLINEMESSAGE= "_readOfflineMessage";//读取离线消息


        public const string UPDATESIGATURE = "_updateSigature";//更新用户签名

        public const string WRITEHISTORYMESSAGE= "_writeHistoryMessage";//将历史消息写入聊天窗口

        public const string SEND_MESSAGE_RESULT = "_sendMessageResult";//发送消息的结果，如果发送失败，在聊天窗口会有闪烁

        public const string UPDATEPASSWORD_NAVIGATION = "UpdatePasswordNavigation";

        public const string ONLINEUPDATE = "OnLineUpdate";
        /// <summary>
        /// Same text as the literal "LoginTimeOut" that LoginSuccessCommand sends when initial data
        /// fails to load, so changing this value alone would leave that sender out of step.
        /// </summary>
        public const string LOGINTIMEOUT = "LoginTimeOut";

        public const string UpdateError = "UpdateError";

        public const string UnKownUserStatusChange = "UnKownUserStatusChange";


        public const string UpdateOrgTreeCount = "UpdateOrgTreeCount";
        public const string UserHeaderChanged = "UserHeaderChanged";
        public const string OpenAbout = "OpenAboutWindow";


        public const string OpenShieldMessageSet = "OpenShieldMessageSet";
    }
}
