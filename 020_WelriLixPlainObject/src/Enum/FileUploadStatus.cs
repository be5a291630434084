/*
 * Upload lifecycle states, including cancellation and a size-out-of-range outcome.
 */
namespace WelriLix.PlainObject.Enum
{
	public enum FileUploadStatus
	{
		StartUpload = 0,
		Uploading = 1,
		UploadFail = 2,
		UploadSuccess = 3,
		CancelUpload = 4,
		SizeOutRange = 5,
	}
}
