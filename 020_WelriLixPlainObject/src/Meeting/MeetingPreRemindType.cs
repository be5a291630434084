/*
 * Reminder lead times before a meeting. Each value equals its lead time in minutes and 0 means no
 * reminder, so the number can be used directly as a minute count.
 */
using System.ComponentModel;

namespace WelriLix.PlainObject.Meeting
{
    /// <summary>
    /// 会前再次提醒类型 SYS_NOTICETIME-4.0
    /// </summary>
	public enum MeetingPreRemindType
	{
        [Description("不提醒")]
		Not = 0,
		[Description("会前5分钟再次提醒")]
		Minute5 = 5,
		[Description("会前10分钟再次提醒")]
		Minute10 = 10,
		[Description("会前15分钟再次提醒")]
		Minute15 = 15,
		[Description("会前30分钟再次提醒")]
		Minute30 = 30
	}
}
