/*
 * Contract for objects that expose a string identifier, as IdEquality compares them.
 */
namespace WelriLix.PlainObject.Common
{
    public interface IGetId
    {
        string GetId();
    }
}
