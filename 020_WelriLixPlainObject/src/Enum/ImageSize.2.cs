/*
 * Image size variants numbered 0 to 3, in descending order of the size in their names.
 */
namespace WelriLix.PlainObject.Enum
{
	public enum ImageSize
	{
		Size126 = 0,
		Size80 = 1,
		Size40 = 2,
		Size20 = 3,
	}
}
