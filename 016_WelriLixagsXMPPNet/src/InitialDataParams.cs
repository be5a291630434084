/*
 * Wraps one value of any type as a request's only type property.
 */
namespace WelriLix.agsXMPPNet
{
	/// <summary>
	/// 初始化信息请求的参数：一个值，序列化为 {"type":值}
	/// </summary>
	internal sealed class InitialDataParams<T>
	{
		public InitialDataParams(T type)
		{
			this.type = type;
		}

		public T type { get; private set; }
	}
}
