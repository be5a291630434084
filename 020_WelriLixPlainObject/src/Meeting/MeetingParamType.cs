namespace WelriLix.PlainObject.Meeting
{
	/// <summary>
	/// 会议对象类型 Meeting_ObjectType-4.0
	/// </summary>
	public enum MeetingParamType
	{
		/// <summary>
		/// All is 0, so an unset value means all object types.
		/// </summary>
		All=0,
		Room = 1,
		User = 2,
	}
}
