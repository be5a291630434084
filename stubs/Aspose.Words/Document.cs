// Plain stand-in for Aspose.Words' Document (a paid library, not used here): no document can be opened, so every conversion fails.
using System;

namespace Aspose.Words
{
    public class Document
    {
        public Document(string fileName)
        {
            throw new NotSupportedException("Word documents cannot be converted in this build: " + fileName);
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            throw new NotSupportedException("Word documents cannot be converted in this build.");
        }
    }
}
