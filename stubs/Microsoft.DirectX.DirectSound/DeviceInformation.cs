// Stand-in for Managed DirectX DirectSound: a sound device's description.
using System;

namespace Microsoft.DirectX.DirectSound
{
    public struct DeviceInformation
    {
        public Guid DriverGuid { get; set; }

        public string Description { get; set; }

        public string ModuleName { get; set; }
    }
}
