// Stand-in for the ManageLiteAV video SDK: the codes and modes the program names.
namespace ManageLiteAV
{
    /// <summary>
    /// Only a few error codes are defined here, while the real SDK's enum names many more, so a
    /// code with no member here shows up as a bare number.
    /// </summary>
    public enum TXLiteAVError
    {
        ERR_NULL = 0,
        ERR_CAMERA_OCCUPIED = -1316,
        ERR_MIC_OCCUPIED = -1319,
        CaptureCameraDeviceUnavaliable = ERR_CAMERA_OCCUPIED,
        ErrAudioRecoding = ERR_MIC_OCCUPIED,
    }

    /// <summary>
    /// Holds only the zero value here; the real SDK defines many warning codes.
    /// </summary>
    public enum TXLiteAVWarning
    {
        WARNING_NULL = 0,
    }

    public enum TRTCLogLevel
    {
        TRTCLogLevel_Verbose = 0,
        TRTCLogLevel_Debug = 1,
        TRTCLogLevel_Info = 2,
        TRTCLogLevel_Warn = 3,
        TRTCLogLevel_Error = 4,
        TRTCLogLevel_None = 6,
        Verbose = TRTCLogLevel_Verbose,
        Info = TRTCLogLevel_Info,
    }

    public enum TRTCQuality
    {
        TRTCQuality_Unknown = 0,
        TRTCQuality_Excellent = 1,
        TRTCQuality_Good = 2,
        TRTCQuality_Poor = 3,
        TRTCQuality_Bad = 4,
        TRTCQuality_Vbad = 5,
        TRTCQuality_Down = 6,
        Unknown = TRTCQuality_Unknown,
        Excellent = TRTCQuality_Excellent,
        Good = TRTCQuality_Good,
        Poor = TRTCQuality_Poor,
        Bad = TRTCQuality_Bad,
        Vbad = TRTCQuality_Vbad,
        Down = TRTCQuality_Down,
    }

    public enum TRTCVideoStreamType
    {
        TRTCVideoStreamTypeBig = 0,
        TRTCVideoStreamTypeSmall = 1,
        TRTCVideoStreamTypeSub = 2,
        Big = TRTCVideoStreamTypeBig,
        Small = TRTCVideoStreamTypeSmall,
        Sub = TRTCVideoStreamTypeSub,
    }

    public enum TRTCVideoFillMode
    {
        TRTCVideoFillMode_Fill = 0,
        TRTCVideoFillMode_Fit = 1,
        Fill = TRTCVideoFillMode_Fill,
        Fit = TRTCVideoFillMode_Fit,
    }

    public enum TRTCDeviceType
    {
        TRTCDeviceTypeUnknow = -1,
        TRTCDeviceTypeMic = 0,
        TRTCDeviceTypeSpeaker = 1,
        TRTCDeviceTypeCamera = 2,
    }

    public enum TRTCDeviceState
    {
        TRTCDeviceStateAdd = 0,
        TRTCDeviceStateRemove = 1,
        TRTCDeviceStateActive = 2,
    }

    public enum TRTCRoleType
    {
        TRTCRoleAnchor = 20,
        TRTCRoleAudience = 21,
    }

    public enum TRTCAppScene
    {
        TRTCAppSceneVideoCall = 0,
        TRTCAppSceneLIVE = 1,
    }

    public enum TXEPlayType
    {
        PLAY_TYPE_LIVE_RTMP = 0,
        PLAY_TYPE_LIVE_FLV = 1,
    }

    public enum TXERenderMode
    {
        RENDER_MODE_ADJUST_RESOLUTION = 0,
        RENDER_MODE_FULL_FILL_SCREEN = 1,
    }

    public enum TRTCScreenCaptureSourceType
    {
        Unknown = -1,
        Window = 0,
        Screen = 1,
    }
}
