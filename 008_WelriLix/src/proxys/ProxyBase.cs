/*
 * Base for data proxies: each proxy gets a key that defaults to its class name, an optional data
 * object, and an optional facade through which it sends notifications.
 */
using WelriLix.core;

namespace WelriLix.proxys
{
    /// <summary>
    /// 数据处理基础类
    /// </summary>
    public abstract class ProxyBase : IProxy
    {
        public IFacde facde { get; set; }
        protected object _data;
        public object Data { get { return _data; } }
        protected string _key;
        public virtual string Key
        {
            get
            {
                if (_key == null)
                {
                    // Computed on first read and cached in _key.
                    _key = GetType().Name;
                }
                return _key;
            }
        }

        public ProxyBase(object data)
        {
            this._data = data;
            // Init runs inside the base constructor, before the body of a subclass constructor.
            this.Init();
        }
        protected void SendNotification(string cmd, object body, XMPPMsgType msgtype)
        {
            // Without a facade, notifications are silently dropped.
            if (facde != null)
            {
                facde.SendNotification(cmd, body, msgtype);
            }
        }
        protected void SendNotification(string cmd, object body)
        {
            if (facde != null)
            {
                facde.SendNotification(cmd, body);
            }
        }
        protected abstract void Init();
    }
}
