// Plain stand-in for Aspose.Words' License (a paid library, not used here): no licence is ever accepted.
using System;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No Aspose.Words licence is available in this build.");
        }
    }
}
