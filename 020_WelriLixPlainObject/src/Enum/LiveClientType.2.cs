/*
 * Live client platforms; values are explicit, so declaration order differs from numbering.
 */
namespace WelriLix.PlainObject.Enum
{
	public enum LiveClientType
	{
        PC = 1,
        Web = 4,
        Android = 2,
        Ios = 3
    }
}
