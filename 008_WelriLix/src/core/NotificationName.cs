/*
 * Holds the string constants used as notification names, plus the enum of pop-up window kinds.
 * Each constant's value equals its identifier, including any leading underscore and its casing.
 * The facade matches names as exact, case-sensitive dictionary keys, so changing a value silently
 * disconnects every sender and subscriber that uses a different string.
 */
namespace WelriLix.Common
{
    /// <summary>
    /// 通知名称
    /// </summary>
    public static class NotificationName
    {
        public const string UnKownUserStatusChange = "UnKownUserStatusChange";
        public const string _userStatusChange = "_userStatusChange";
        public const string UserHeaderChanged = "UserHeaderChanged";
        public const string _memberChanged = "_memberChanged";
        public const string _subjectChanged = "_subjectChanged";
        public const string _groupChanged = "_groupChanged";
        public const string _orgDataUpdateOk = "_orgDataUpdateOk";
        public const string _showUserInfo = "_showUserInfo";
        public const string _screenShot = "_screenShot";
        public const string OpenShieldMessageSet = "OpenShieldMessageSet";
        public const string _systemHotKey = "_systemHotKey";
        public const string _readMessage = "_readMessage";
        public const string OpenMessageBoxWindows = "OpenMessageBoxWindows";
    }

    /// <summary>
    /// 主窗口发出的通知名称
    /// </summary>
    public static class NotificationsEnum
    {
        public const string loadUserInfo = "loadUserInfo";
        public const string QuickReplyNavigation = "QuickReplyNavigation";
        public const string OpenGroupWindow = "OpenGroupWindow";
        public const string ProjectGroupTalking = "ProjectGroupTalking";
        public const string OpenReceiveNoticeWindow = "OpenReceiveNoticeWindow";
    }

    /// <summary>
    /// 弹出窗口类型，PopWindowMangerProxy 按 "WelriLix." + 名称 创建窗口
    /// </summary>
    public enum POPWindowType
    {
        /// <summary>
        /// Members take implicit values counting up from 0 in declaration order, so inserting or
        /// reordering a member changes the number of every later member. The name itself forms the
        /// window type name, so SystemSettings gives "WelriLix.SystemSettings" and renaming a
        /// member changes which window is created.
        /// </summary>
        AddPersonToNotice,
        AppCenter,
        AppCentor,
        CREATE_GROUP,
        ChangeSkin,
        ChatTalk,
        CloseWindowTip,
        DicussGroupTalkwin,
        DiscussionGroupTalking,
        GROUP_FILE,
        UserGroupTalking,
        GroupTalkWin,
        MessageManage,
        ProjectGroupTalking,
        ProjectGroupTalkWin,
        SendNotice,
        SkinForm,
        SystemSettings,
        TalkWin,
        TransFileWarn,
        UpdateDiscussGroupSubject,
        UserInfoForm,
        WinAppCenter,
        WinChangeSkin,
        WinClearUserFile,
        WinGroupFileShare,
        GroupFileShareView,
        WinSystemSettings,
        Win_Talking,
        popPictureViewerWindow
    }
}
