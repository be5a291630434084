/*
 * Defines the base for commands that the facade creates for each notification. The facade sets
 * facde before it calls Execute, and SendNotification does nothing while facde is null.
 */
namespace WelriLix.core
{
    /// <summary>
    /// 命令基类：门面收到注册的通知时新建命令并执行
    /// </summary>
    public abstract class CommandBase
    {
        public IFacde facde { get; set; }

        public abstract void Execute(INotification action);

        /// <summary>
        /// 发送通知；没有门面时丢弃
        /// </summary>
        protected void SendNotification(string cmd, object body = null)
        {
            if (facde != null)
            {
                facde.SendNotification(cmd, body);
            }
        }
    }
}
