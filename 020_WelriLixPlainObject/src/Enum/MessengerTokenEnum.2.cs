using System;

namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// All members use implicit values starting at 0. They act as MVVM Light message tokens. Adding
    /// a member in the middle only renumbers the ones after it, which is harmless only as long as
    /// the numbers are never persisted. To be safe, append new tokens at the end.
    /// </summary>
    public enum MessengerTokenEnum
    {
        /// <summary>
        /// 切换登录方式
        /// </summary>
        ChangeLoginWay,
        /// <summary>
        /// 历史地址加载
        /// </summary>
        ServerAddressLoad,

        /// <summary>
        /// 产值更新
        /// </summary>
        PDCAPageUpdate,

        /// <summary>
        /// 更新地址列表显示
        /// </summary>
        UpdateServerAddress,

        /// <summary>
        /// 设置短信验证输入区
        /// </summary>
        SetValidCodeInput,

        /// <summary>
        /// 打开多账户选择页面
        /// </summary>
        JumpMuticPage,

        /// <summary>
        /// 页面跳转
        /// </summary>
        JumpPage,

        /// <summary>
        /// 多账户完成
        /// </summary>
        MuticAccountSelectCompleted,

        /// <summary>
        /// 登录状态改变
        /// </summary>
        LoginStatus,

        /// <summary>
        /// 读取超时
        /// </summary>
        LoginReadTimeOut,

        /// <summary>
        /// 连接成功
        /// </summary>
        LoginConnectSuccess,
 
        /// <summary>
        /// Token for showing the status text while logging in.
        /// </summary>
        ShowLoginingText,

        /// <summary>
        /// 登录页面关闭
        /// </summary>
        CloseLoginView,

        /// <summary>
        /// Token asking for the logged-in account to be saved.
        /// </summary>
        SaveUserInfo,

        /// <summary>
        /// Token for checking whether auto-login has timed out.
        /// </summary>
        CheckAutoLoginTimeout,

        /// <summary>
        /// 取消登录
        /// </summary>
        CancelLogin,

        RefreshTodayPDCAData,

        OpenTodayPDCAView,

        LoadPDCAProject,

        MessengerInitComplete,

        PDCAPageChange,

        PDCASummary,

        /// <summary>
        /// Token for the handshake reply of an online file transfer.
        /// </summary>
        OnLineFileHandShakeReturn,

        GetOnLineReceiveInfo,

        ShowMessage,

        ShowMessageResult,

        GetFileReceivingCount,

        SetFileReceiveCancel,

        UserStatusChanged,

        ShowBubble,

        DiscussTop,

        DiscussSort,

        ExitDiscussHint,

        MessageCacheUpdate,

        /// <summary>
        /// 组织架构更新完成
        /// </summary>
        OrganUpdateOk,

        /// <summary>
        /// 组织架构初始化加载完成
        /// </summary>
        OrganInitOk,

        /// <summary>
        /// 头像资源更新了
        /// </summary>
        UserHeaderChanged,

        /// <summary>
        /// 群组、讨论组主题修改
        /// </summary>
        ChangeSubject,

        /// <summary>
        /// 接收到聊天消息
        /// </summary>
        GetChatMessage,

        OpenNoticePersonSelectWindow,

        OpenWorkAssistView,

        OpenParticipantSelectView,

        ParticipantSelectViewCompleted,

        /// <summary>
        /// Marked obsolete, but it still holds its place, so removing it would shift the values of
        /// every later token.
        /// </summary>
        [Obsolete]
        OpenCreateLiveView,

        OpenEditLiveView,

        EditLiveInfoComplete,

        SendLiveMessage,

        SendLiveStatusMessage,

        OpenLiveMainView,

        ShowChatMessage,

        ScreenShotCompleted,

        MessageReceiptCompleted,

        GetLiveInfoCompleted,

        GroupMemberChanged,

        UpdateSmsCount,

        UpdateLiveCount,

        FileReSend,

        RevokeMessage,

        /// <summary>
        /// Last member. Add new tokens after this one.
        /// </summary>
        RemoveOnlineFileMessage
    }
}
