/*
 * Contract for objects that return their name as a string.
 */
namespace WelriLix.PlainObject.Common
{
    public interface IGetName
    {
        string GetName();
    }
}
