/*
 * Header display variants numbered 1 to 3; the value 0 has no name.
 */
namespace WelriLix.PlainObject.Enum
{
	public enum HeaderType
	{
		Nomal = 1, Size100 = 2, Size50 = 3
	}
}
