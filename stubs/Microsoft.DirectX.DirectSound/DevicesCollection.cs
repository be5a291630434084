// Stand-in for Managed DirectX DirectSound: the playback and capture device lists. This machine has no
// DirectSound devices, so both lists are empty.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.DirectX.DirectSound
{
    public class DevicesCollection : IEnumerable<DeviceInformation>
    {
        private readonly List<DeviceInformation> _devices = new List<DeviceInformation>();

        public int Count
        {
            get { return _devices.Count; }
        }

        public DeviceInformation this[int index]
        {
            get { return _devices[index]; }
        }

        public IEnumerator<DeviceInformation> GetEnumerator()
        {
            return _devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class CaptureDevicesCollection : DevicesCollection
    {
    }
}
