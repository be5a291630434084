/*
 * Header variants numbered from 1, so default zero matches none.
 */
namespace WelriLix.PlainObject.Enum
{
    public enum HeaderType
    {
        Nomal = 1,
        Size100 = 2,
        Size50 = 3
    }
}
