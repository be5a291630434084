/*
 * Group storage kinds; Discuss takes the implicit value 2, one after Group.
 */
namespace WelriLix.PlainObject.Enum
{
    public enum GroupDbType
    {
        Group =1,
        Discuss
    }
}
