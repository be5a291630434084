/*
 * Public outcome codes for update detection, valued from zero in declaration order, so reordering
 * members changes their integer values.
 */
namespace UpdateDetection.Enum
{
    public enum UpdateStatus
    {
        /// <summary>
        /// This is value zero, so a default or unassigned UpdateStatus reads as GetVersionError.
        /// </summary>
        GetVersionError,
        GetTokenError,
        GetDependVersionError,
        NoRefresh,
        VersionHigh,
        VersionUnExist,
        DependVersionError,
        ReminUpdate,
        GetUpdateErrorLogin,
        GetUpdateErrorUnLogin,
        CancelUpdateLogin,
        CancelUpdateExit,
        StartUpdateError,
        TodayJumpUpdate
    }
}
