/*
 * Sign-in modes, no sign-in or sign-in without sign-out, each with a Description label.
 */
using System.ComponentModel;

namespace WelriLix.PlainObject.Meeting
{
	public enum MeetingSignType
	{
		[Description("均不用")]
		AllNot = 0,
		[Description("只签到，不签退")]
		InOnly = 1
	}
}
