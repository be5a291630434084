/*
 * Identifies meeting fields such as time, place and subject, numbered 0 to 5.
 */
namespace WelriLix.PlainObject.Meeting
{
	public enum MeetingFieldType
	{
		Time = 0,
		FromType = 1,
		Place = 2,
		Presenter = 3,
		Members = 4,
		Subject = 5
	}
}
