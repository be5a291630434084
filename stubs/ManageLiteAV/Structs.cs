// Stand-in for the ManageLiteAV video SDK: the value types its calls and callbacks carry.
using System;

namespace ManageLiteAV
{
    public struct TRTCQualityInfo
    {
        public string userId;
        public TRTCQuality quality;
    }

    public struct TRTCVolumeInfo
    {
        public string userId;
        public uint volume;
    }

    public struct TRTCSpeedTestResult
    {
        public string ip;
        public TRTCQuality quality;
        public float upLostRate;
        public float downLostRate;
        public int rtt;
    }

    public struct TRTCStatistics
    {
        public uint upLoss;
        public uint downLoss;
        public uint rtt;
    }

    public struct SIZE
    {
        public int cx;
        public int cy;
    }

    public class TRTCScreenCaptureSourceInfo
    {
        public IntPtr sourceId;
        public string sourceName;
    }

    public class TRTCParams
    {
        public uint sdkAppId;
        public string userId;
        public string userSig;
        public uint roomId;
        public TRTCRoleType role;
    }

    public class TRTCTranscodingConfig
    {
    }
}
