/*
 * File usage contexts numbered from 1, so the value 0 has no name.
 */
namespace WelriLix.PlainObject.Enum
{
	/// <summary>
	/// 文件用户类型
	/// </summary>
	public enum FileUserType
	{
		P2P = 1,
		Group = 2,
		GroupShare = 3,
		UpdateBag = 4,
		HeadIcon = 5,
    }
}
