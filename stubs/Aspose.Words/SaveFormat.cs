// Plain stand-in for Aspose.Words' SaveFormat (a paid library, not used here): the output formats the callers name.
namespace Aspose.Words
{
    public enum SaveFormat
    {
        HtmlFixed
    }
}
