/*
 * Sort orders for shared files by upload time, size or name, ascending or descending.
 */
namespace WelriLix.PlainObject.Enum
{
	public enum ShareFileCompareType
	{
		UploadTimeDown,
		UploadTimeUp,
		FileSizeUp,
		FileSizeDown,
		UploadNameUp,
		UploadNameDown
	}
}
