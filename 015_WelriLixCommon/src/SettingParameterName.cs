using System;

namespace WelriLix.Common
{
    /// <summary>
    /// These values are the names under which settings are stored and read back. Renaming a value
    /// leaves earlier saved entries under the old name, so change only the constant name, never the
    /// string. Several values equal keys in LoginUserSetting: "servertime", "skin",
    /// "group_max_user", "disgroup_max_user", "org_update_type", "IsAutoReply",
    /// "IsNoActionOfMouse", "NoActionTime" and "NoActionState". Both classes therefore address the
    /// same entries, and a change must be made on both sides. STARTCOMPUTERAUTOREGISTER stores
    /// under "AutoRegister", not its own name, so search stored data by that value.
    /// </summary>
    public class SettingParameterName
    {
        /// <summary>
        /// 服务器时间
        /// </summary>
        public const string SERVERTIME = "servertime";
        /// <summary>
        /// 请求服务端的头部时间
        /// </summary>
        public const string HEADERSERVERTIME = "headerServerTime";

        /// <summary>
        /// 自定义皮肤配置
        /// </summary>
        public const string SKIN = "skin";
        /// <summary>
        /// 默认群组可容纳用户数
        /// </summary>
        public const string GROUP_MAX_USER = "group_max_user";
        /// <summary>
        /// 默认讨论组可容纳用户数
        /// </summary>
        public const string DISGROUP_MAX_USER = "disgroup_max_user";
        /// <summary>
        /// 组织机构更新状态(黑名单)
        /// </summary>
        public const string ORG_UPDATE_TYPE = "org_update_type";
        /// <summary>
        /// 当前是否处于自动回复模式
        /// </summary>
        public const string ISAUTOREPLY="IsAutoReply";

        /// <summary>
        /// 接收文件或图片的保存路径
        /// </summary>
        public const string USERDIRECTORYPATH = "userdirectorypath";
        /// <summary>
        /// 是否提示清理超过容量的文件
        /// </summary>
        public const string ISPROMPTCLEARUSERDIR = "ispromptClearUserDir";
        /// <summary>
        /// 文件保存的最大容量(MB)
        /// </summary>
        public const string MAXUSERSPACE = "maxuserspace";
        /// <summary>
        /// 是否自动清理临时文件
        /// </summary>
        public const string ISAUTOCLEARTEMP = "isAutoClearTemp";

        /// <summary>
        /// 无操作最短时间
        /// </summary>
        public const string NOACTIONTIME = "NoActionTime";

        /// <summary>
        /// 是否检测鼠标无操作
        /// </summary>       
        public const string ISNOACTIONOFMOUSE = "IsNoActionOfMouse";

        /// <summary>
        /// 设置无操作状态
        /// </summary> 
        public const string NOACTIONSTATE = "NoActionState";
        /// <summary>
        /// 设置开机启动
        /// </summary>
        public const string STARTCOMPUTERSTARTSYSTEM = "StartComputerStartSystem";

        /// <summary>
        /// 设置自动登录
        /// </summary>
        public const string STARTCOMPUTERAUTOREGISTER = "AutoRegister";

        /// <summary>
        /// 设置是否记住密码
        /// </summary>
        public const string ISREMEMBERPWD = "IsRememberPwd";

        /// <summary>
        /// 设置是否窗口置顶
        /// </summary>
        public const string ISWINDOWTOP = "IsWindowTop";
        /// <summary>
        /// 是否自动隐藏窗口
        /// </summary>
        public const string AUTOHIDEFORMS = "AutoHideForms";
        /// <summary>
        /// 关闭主窗口审核方式
        /// </summary>
        public const string CLOSEMAINFORMACTION = "closeMainFormAction";
        /// <summary>
        /// 拖到边缘问题修正
        /// </summary>
        public const string CUTWINDOWSHIDEFORMS = "CutWindowsHideForms";

        #region 快捷键
        /// <summary>
        /// 快捷键 查看会话消息
        /// </summary>
        public const string HOTKEYREADMESSAGE = "HotKeyReadMessage";
        /// <summary>
        /// 快捷键 打开消息
        /// </summary>
        public const string HOTKEYOPENMESSAGEBOX = "HotKeyOpenMessageBox";
        /// <summary>
        /// 快捷键 截屏
        /// </summary>
        public const string HOTKEYSCREENSHOT = "HotKeyScreenShot";
        #endregion

        #region 定时清理消息数据库
        /// <summary>
        /// 定时清理消息数据库.数据库版本
        ///  String
        /// 默认：“”
        /// </summary>
        public const string DBVERSION = "DBVersion";
        /// <summary>
        /// 定时清理消息数据库.数据库清理标识
        /// dbUpdateTag 
        /// String
        /// 默认：“0”
        /// </summary>
        public const string DBUPDATETTAG = "dbUpdateTag";
        #endregion
        /// <summary>
        /// 图片另存为目录
        /// </summary>       
        public const string ImageSaveAsPath = "ImageSaveAsPath";
        /// <summary>
        /// 文件另存为目录
        /// </summary>
        public const string FileSaveAsPath = "FileSaveAsPath";
    }
}
