namespace WelriLix.PlainObject.Enum.MeetingEnum
{
	/// <summary>
	/// world means Word documents. default(FileTypeEnum) is Excel, not other.
	/// </summary>
	public enum FileTypeEnum
	{
		/// <summary>
		/// excel
		/// </summary>
		Excel = 0,
		/// <summary>
		/// jpg jpeg png gif
		/// </summary>
		jpg = 1,
		/// <summary>
		/// mp3
		/// </summary>
		music = 2,
		/// <summary>
		/// pdf
		/// </summary>
		pdf = 3,
		/// <summary>
		/// ppt pptx
		/// </summary>
		ppt = 4,
		/// <summary>
		/// rar zip
		/// </summary>
		rar = 5,
		/// <summary>
		/// txt
		/// </summary>
		txt = 6,
		/// <summary>
		/// mp4 avi
		/// </summary>
		video = 7,
		/// <summary>
		/// doc docx
		/// </summary>
		world = 8,
		/// <summary>
		///  其他类型
		/// </summary>
		other = 9,
	}
}
