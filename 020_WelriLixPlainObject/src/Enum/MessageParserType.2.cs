/*
 * Kinds of segment a message is parsed into, numbered 0 to 12, with None as 0.
 */
namespace WelriLix.PlainObject.Enum
{
	/// <summary>
	/// 消息解析枚举
	/// </summary>
	public enum MessageParserType
	{
		None =0,
		Text=1,
		Face=2,
		Image=3,
		NewLine=4,
		Url = 5,
		File = 6,
		Shake= 7,
		Amark = 8,
		Voice = 9,
		FileReceipt = 10,
		OnLineFile = 11,
		Video = 12
	}
}
