/*
 * Declares an empty public class with no members in the extension namespace.
 */
namespace ExamQueCollect.Extension
{
    public class ExtensionPlaceholder
    {
    }
}
