/*WelriLix.proxys.MemberChangedArgs*/
namespace WelriLix.proxys
{
	public class MemberChangedArgs
	{
		public string GroupName;
		
		public WelriLix.PlainObject.Enum.GroupUserRole UserRole
		{get;set;}
		
		public string UserJid;
		
		/// <summary>
		/// Derived from UserJid through GroupProxy.GetUserNoFromJid on each read; a null or empty
		/// UserJid gives an empty string.
		/// </summary>
		public string UserNo
		{
			get
			{
				if (string.IsNullOrEmpty(UserJid))
					return string.Empty;
				return GroupProxy.GetUserNoFromJid(UserJid);
			}
			
		}
		
		/// <summary>
		/// Defaults to true, so an instance describes an addition unless set otherwise.
		/// </summary>
		public bool Add = true;
		
	} // end class MemberChangedArgs
	
	/*WelriLix.proxys.GroupChangedArgs*/
	public class GroupChangedArgs
	{
		public string GroupName;
		
		/// <summary>
		/// Defaults to true, like Add above.
		/// </summary>
		public bool IsAdd = true;
		
	} // end class GroupChangedArgs
} // end namespace WelriLix.proxys
