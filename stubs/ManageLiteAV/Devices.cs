// Stand-in for the ManageLiteAV video SDK: device lists; this machine reports no devices.
namespace ManageLiteAV
{
    public interface ITRTCDeviceInfo
    {
        string getDeviceName();
        string getDevicePID();
        void release();
    }

    public interface ITRTCDeviceCollection
    {
        uint getCount();
        string getDeviceName(uint index);
        string getDevicePID(uint index);
        void release();
    }

    internal class TRTCDeviceInfo : ITRTCDeviceInfo
    {
        public string getDeviceName() { return string.Empty; }
        public string getDevicePID() { return string.Empty; }
        public void release() { }
    }

    internal class TRTCDeviceCollection : ITRTCDeviceCollection
    {
        /// <summary>
        /// Always reports zero devices here, unlike the real SDK, which counts the devices present
        /// on the machine.
        /// </summary>
        public uint getCount() { return 0; }
        public string getDeviceName(uint index) { return string.Empty; }
        public string getDevicePID(uint index) { return string.Empty; }
        public void release() { }
    }
}
