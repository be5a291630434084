/*
 * Minute5 and Minute10 come after Custom, so values are not in time order.
 */
namespace WelriLix.PlainObject.Enum
{
    public enum LiveStartTimeType
    {
        Now = 1,
        Minute30 = 2,
        Minute60 = 3,
        Custom = 4,
        Minute5 = 5,
        Minute10 = 6

    }
}
