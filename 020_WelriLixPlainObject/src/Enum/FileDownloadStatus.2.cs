/*
 * Download progress states, from not started through completed or failed.
 */
namespace WelriLix.PlainObject.Enum
{
	public enum FileDownloadStatus
	{
		NotDownload = 0,
		StartDownload = 1,
		Downloading = 2,
		DownloadCompleted = 3,
		DownloadFail = 4,
	}
}
