// Stand-in for the ManageLiteAV video SDK: the value types its calls and callbacks carry.
using System;

namespace ManageLiteAV
{
    public struct TRTCQualityInfo
    {
        public string userId;
        public TRTCQuality quality;
    }

    public class TRTCVolumeInfo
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

    public class RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public class SIZE
    {
        public int cx;
        public int cy;
    }

    public class TRTCScreenCaptureSourceInfo
    {
        public TRTCScreenCaptureSourceType type;
        public IntPtr sourceId;
        public string sourceName;
    }

    public interface ITRTCScreenCaptureSourceList
    {
        uint getCount();
        TRTCScreenCaptureSourceInfo getSourceInfo(uint index);
        void release();
    }

    internal class TRTCScreenCaptureSourceList : ITRTCScreenCaptureSourceList
    {
        private readonly TRTCScreenCaptureSourceInfo[] _sources;

        public TRTCScreenCaptureSourceList(TRTCScreenCaptureSourceInfo[] sources)
        {
            _sources = sources;
        }

        public uint getCount() { return (uint)_sources.Length; }
        public TRTCScreenCaptureSourceInfo getSourceInfo(uint index) { return _sources[index]; }
        /// <summary>
        /// Empty in this stub, where the SDK frees the list's native memory.
        /// </summary>
        public void release() { }
    }

    public class TRTCParams
    {
        public uint sdkAppId;
        public string userId;
        public string userSig;
        public uint roomId;
        public TRTCRoleType role;
    }

    /// <summary>
    /// Has no fields in this stub, unlike the SDK's mixing and transcoding settings.
    /// </summary>
    public class TRTCTranscodingConfig
    {
    }
}
