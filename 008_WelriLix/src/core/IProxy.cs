/*
 * Declares a keyed data holder that the facade stores and links to itself.
 */
namespace WelriLix.core
{
    /// <summary>
    /// 数据代理
    /// </summary>
    public interface IProxy
    {
        IFacde facde { get; set; }

        string Key { get; }

        object Data { get; }
    }
}
