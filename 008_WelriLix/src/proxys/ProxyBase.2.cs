using System;
using WelriLix.core;
using WelriLix.core.impl;

namespace WelriLix.proxys
{
    /// <summary>
    /// 代理类
    /// </summary>
    public abstract class ProxyBase : IProxy
    {
        #region constructor
        /// <summary>
        /// 代理类基类构建函数
        /// </summary>
        /// <param name="data">代理封装数据对象</param>
        public ProxyBase(object data)
        {
            this._data = data;
            // Init runs inside the base constructor, before the derived constructor body. Derived
            // field initializers have already run by then.
            this.Init();
        }

        #endregion

        #region private_property
        /// <summary>
        /// 数据对象
        /// </summary>
        protected object _data;

        /// <summary>
        /// 代理类的唯一标识
        /// </summary>
        protected string _key;

        #endregion

        #region  private method
        /// <summary>
        /// override this method to do specify job!
        /// 初始化方法
        /// </summary>
        protected abstract void Init();
        #endregion

        #region IProxy 成员
        /// <summary>
        /// 应用程序外观对象
        /// </summary>
        public IFacde facde
        {
            get;
            set;
        }

        /// <summary>
        /// 代理类包含的数据
        /// </summary>
        public object Data
        {
            get { return _data; }
        }

        /// <summary>
        /// 代理类的唯一标识
        /// </summary>
        public virtual string Key
        {
            get
            {
                // Defaults to the runtime type name and is cached, so each proxy class registers
                // under its own class name.
                if (_key == null)
                {
                    _key = GetType().Name;
                }
                return _key;
            }
        }

        /// <summary>
        /// 发送通知
        /// </summary>
        /// <param name="cmd">通知的唯一标识</param>
        /// <param name="body">通知包含的数据</param>
        protected void SendNotification(String cmd, object body, XMPPMsgType msgtype)
        {
            // With no facade set, the notification is silently dropped.
            if (this.facde != null)
                this.facde.SendNotification(cmd, body, msgtype);
        }
        /// <summary>
        /// 发送通知
        /// </summary>
        /// <param name="cmd">通知的唯一标识</param>
        /// <param name="body">通知包含的数据</param>
        protected void SendNotification(String cmd, object body)
        {
            if (this.facde != null)
                this.facde.SendNotification(cmd, body);
        }
        #endregion
    }
}
