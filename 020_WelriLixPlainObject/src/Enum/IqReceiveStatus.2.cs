/*
 * Reply receive states: still receiving, success, failure or timeout.
 */
namespace WelriLix.PlainObject.Enum
{
	public enum IqReceiveStatus
	{
		Receiveing = 0,
		Success = 1,
		Fail =2,
		TimeOut =3
	}
}
