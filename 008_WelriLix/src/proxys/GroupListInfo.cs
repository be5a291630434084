/*
 * Holds one group chat's room record and member list as a list entry, and exposes derived values:
 * display text, member and online counts, and whether the current user moderates. Changes are
 * announced through the inherited OnPropertyChanged. Count, OnlineCount and nodeName have no
 * notifying setters, so UpdateShowContent must be called after RoomData or MemberData change to
 * refresh ShowContent, IsModerator and those three bindings. CompareTo orders entries by their
 * inherited Time value.
 */
using System.Linq;

namespace WelriLix.proxys
{
	public class GroupListInfo : WelriLix.proxys.vos.ShowLastMessageVO, WelriLix.core.IShowLastMessage, System.IComparable, WelriLix.core.IHasMessage
	{
		public WelriLix.PlainObject.Sqlite.UsergroupModel RoomData;
		
		public System.Collections.Generic.List<WelriLix.PlainObject.Sqlite.UsermemberModel> MemberData;
		
		private string _nodeName;
		
		private System.Windows.Media.Imaging.BitmapFrame icon;
		
		private bool _hasmsg;
		
		private string showContent;
		
		private bool _isModerator;
		
		private bool _isSelected;
		
		public bool RemoveTag
		{get;set;}
		
		public string GroupName
		{
			get
			{
				return RoomData.GroupName;
			}
			
		}
		
		public agsXMPP.protocol.client.MessageType Type
		{
			get
			{
				return agsXMPP.protocol.client.MessageType.groupchat;
			}
			
			set
			{
			}
			
		}
		
		public string id
		{
			get
			{
				return RoomData.GroupName;
			}
			
			set
			{
			}
			
		}
		
		public string LastIcon
		{get;set;}
		
		/// <summary>
		/// Falls back to RoomData.Subject until a name is set, and assigning null brings the
		/// fallback back. The setter raises no change notification; UpdateShowContent raises it
		/// instead.
		/// </summary>
		public string nodeName
		{
			get
			{
				if (this._nodeName == null)
				{
					return RoomData.Subject;
				}
				
				return _nodeName;
			}
			
			set
			{
				if (value != this._nodeName)
				{
					this._nodeName = value;
				}
				
			}
			
		}
		
		public GroupListInfo()
		{
		} // end constructor GroupListInfo
		public System.Windows.Media.Imaging.BitmapFrame Icon
		{
			get
			{
				return icon;
			}
			
			set
			{
				if (icon != value)
				{
					icon = value;
					OnPropertyChanged("Icon");
				}
				
			}
			
		}
		
		public bool hasMessage
		{
			get
			{
				return _hasmsg;
			}
			
			set
			{
				if (_hasmsg != value)
				{
					_hasmsg = value;
					this.OnPropertyChanged("hasMessage");
					// Clearing the flag also drops LastIcon, so the icon only lives while a
					// message is pending.
					if (!_hasmsg)
					{
						LastIcon = null;
					}
					
				}
				
			}
			
		}
		
		public override string MsgTo
		{
			get
			{
				return RoomData.GroupName;
			}
			
		}
		
		public string ShowContent
		{
			get
			{
				return showContent;
			}
			
			set
			{
				if (showContent != value)
				{
					showContent = value;
					this.OnPropertyChanged("ShowContent");
				}
				
			}
			
		}
		
		public bool IsModerator
		{
			get
			{
				return _isModerator;
			}
			
			set
			{
				if (_isModerator == value)
				{
					return;
				}
				
				_isModerator = value;
				OnPropertyChanged("IsModerator");
			}
			
		}
		
		/// <summary>
		/// Gives 0 when MemberData is null, so it can be bound before members load.
		/// </summary>
		public int Count
		{
			get
			{
				if (MemberData == null)
					return 0;
				else
				{
					return MemberData.Count;
				}
				
			}
			
		}
		
		/// <summary>
		/// Asks UserStatusProxy for each member's status on every read and counts the Online ones.
		/// Gives 0 when MemberData or the status proxy instance is null.
		/// </summary>
		public int OnlineCount
		{
			get
			{
				if (MemberData == null)
					return 0;
				else
				{
					int olinenum = 0;
					var userStatusProxy = UserStatusProxy.Instance;
					if (userStatusProxy == null)
						return 0;
					foreach (var member in MemberData)
					{
						var status = userStatusProxy.GetUserStatus(member.UserNo);
						if (status.UserState == WelriLix.PlainObject.Enum.UserState.Online)
							olinenum++;
					} // end foreach
					return olinenum;
				}
				
			}
			
		}
		
		public void UpdateShowContent()
		{
			// With nodeName "Dev" and 5 members, ShowContent becomes "Dev(5)".
			ShowContent = string.Format("{0}({1})", this.nodeName, Count);
			UpdateModeratorStatus();
			// Count, nodeName and OnlineCount are computed, so their bindings only refresh through
			// these explicit notifications.
			OnPropertyChanged("Count");
			OnPropertyChanged("nodeName");
			OnPropertyChanged("OnlineCount");
		}
		
		public void UpdateModeratorStatus()
		{
			// A null MemberData counts as not being in the list, like Count and OnlineCount.
			WelriLix.PlainObject.Sqlite.UsermemberModel currentUser = (this.MemberData == null) ? null : (this.MemberData.FirstOrDefault((m) => {return m.UserNo == UserProxy.Instance.CurrentUserNo;}));
			// Any role other than User, held by the current user in the member list, makes them a
			// moderator.
			if ((currentUser == null) || (currentUser.UserRole == WelriLix.PlainObject.Enum.GroupUserRole.User))
			{
				IsModerator = false;
				return;
			}
			
			IsModerator = true;
		}
		
		public bool ContainMember(string userNo)
		{
			return MemberData.Exists((m) => {return m.UserNo == userNo;});
		}
		
		public WelriLix.PlainObject.Sqlite.UsermemberModel GetMember(string userNo)
		{
			return this.MemberData.FirstOrDefault((m) => {return m.UserNo == userNo;});
		}
		
		/// <summary>
		 	/// 检测成员列表是否全部一样
		 	/// </summary>
		 	/// <param name="users"></param>
		 	/// <returns></returns>
		 public bool IsHasSameMember(System.Collections.Generic.List<string> users)
		{
			// The counts must match first, then both set differences must be empty. Except
			// compares distinct values, so [a,a,b] against [a,b,b] also returns true.
			if (this.MemberData.Count != users.Count)
			{
				return false;
			}
			
			var myUsers = (from m in this.MemberData select m.UserNo);
			return ((users.Except(myUsers).Count() + myUsers.Except(users).Count() == 0));
		}
		
		public int CompareTo(object obj)
		{
			// Any object that is not a GroupListInfo compares as -1.
			if (!(obj is GroupListInfo))
				return -1;
			try
			{
				string otherTime = (obj as GroupListInfo).Time;
				// The DateTimeCompare result is negated, which reverses its ordering of the two
				// Time values.
				return WelriLix.Common.DateTimeUtil.DateTimeCompare(Time, otherTime) * -1;
			}
			catch
			{
				// If the two Time values can't be compared, the pair is logged and treated as
				// equal.
				System.Console.WriteLine("#GoupProxy 2#Error 比较出错，日期类型无法转换#" + this.Time + " ," + (obj as GroupListInfo).Time);
				return 0;
			}
			
		}
		
		public bool IsPrompt
		{get;set;}
		
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			
			set
			{
				if (_isSelected == value)
				{
					return;
				}
				
				_isSelected = value;
				this.OnPropertyChanged("IsSelected");
			}
			
		}
		
	} // end class GroupListInfo
	
} // end namespace WelriLix.proxys
