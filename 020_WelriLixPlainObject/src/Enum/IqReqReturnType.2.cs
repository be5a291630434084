/*
 * IQ request kinds. Only MessageReceipt has an explicit value, 0, and each later member takes the
 * next integer in declaration order: GetInitData is 1 and RevokeMessage is 26. Inserting or
 * reordering members shifts every value that follows.
 */
using System;

namespace WelriLix.PlainObject.Enum
{
    public enum IqReqReturnType
    {
        MessageReceipt = 0,
        GetInitData,
        GetOrganData,
        GetGroupInfo,
        GetDiscussInfo,
        GetProjectInfo,
        GetGroupOrDiscuss,
        UpdateGroupSubject,
        GetUserInfo,
        CreateGroup,
        CreateDissGroup,
        GroupAddUser,
        GroupKickOutUser,
        GroupDismiss,
        ExitGroup,
        GetGroupShareFileList,
        DeleteGroupShareFile,
        GetOffLineMessage,
        GetUserStatus,
        UpdateUserPassword,
        UpdateUserSignature,
        GetUserRelation,
        SetAdmin,
        GetChatHistory,
        GetChatHistoryList,
        GetMessageForId,
        RevokeMessage
    }
}
