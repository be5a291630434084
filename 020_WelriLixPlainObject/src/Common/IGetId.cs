/*
 * Contract for objects that expose a string id, which IdEquality compares.
 */
namespace WelriLix.PlainObject.Common
{
    public interface IGetId
    {
        string GetId();
    }
}
