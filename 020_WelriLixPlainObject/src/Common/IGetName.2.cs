/*
 * Contract for objects that can report a display name as a string.
 */
namespace WelriLix.PlainObject.Common
{
    public interface IGetName
    {
        string GetName();
    }
}
