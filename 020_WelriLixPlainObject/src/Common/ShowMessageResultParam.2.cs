namespace WelriLix.PlainObject.Common
{
	/// <summary>
	/// Passes a message box request out and carries the choice back. The handler sets Result.
	/// </summary>
	public class ShowMessageResultParam
	{
		/// <summary>
		/// 消息内容
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// 消息标题
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// 确认按钮
		/// </summary>
		public string OkButtonStr { get;set;}

		/// <summary>
		/// 取消按钮
		/// </summary>
		public string CancelButtonStr { get; set; }

		/// <summary>
		/// 返回结果
		/// </summary>
		public bool Result { get; set; }
	}
}
