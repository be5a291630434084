// Stand-in for Managed DirectX DirectSound: the exception thrown for an operation that is not supported.
using System;

namespace Microsoft.DirectX.DirectSound
{
    public class UnsupportedException : Exception
    {
        public UnsupportedException()
        {
        }

        public UnsupportedException(string message)
            : base(message)
        {
        }
    }
}
