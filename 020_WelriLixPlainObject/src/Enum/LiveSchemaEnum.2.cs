/*
 * Talk permission modes, declared with values descending from 3 to 1.
 */
namespace WelriLix.PlainObject.Enum
{
	public enum LiveSchemaEnum
	{
		FreeTalk = 3,
		ApplyTalk = 2,
		ProhibitTalk = 1
	}
}
