/*
 * Live states numbered 1 to 4, so default zero matches none.
 */
namespace WelriLix.PlainObject.Enum
{
    public enum LiveStatusType
    {
        Running = 1,
        NoStart = 2,
        Cancel = 3,
        End = 4
    }
}
