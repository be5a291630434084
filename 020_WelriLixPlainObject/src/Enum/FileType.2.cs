/*
 * Broad file categories with explicit values, where 0 is Default.
 */
namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 文件类型
    /// </summary>
	public enum FileType
	{
		Default = 0,
		Image = 1,
		Audio = 2,
		Video = 3,
        Office = 4
	}
}
