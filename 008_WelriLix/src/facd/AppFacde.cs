/*
 * Implements the application-wide facade as one shared instance. Proxies and mediators are kept by
 * key, and each mediator key is listed under every notification name it subscribes to. Each
 * notification name can be bound to one command type. A single lock guards all the dictionaries.
 * SendNotification copies the command type and the target mediators under that lock and then runs
 * them outside it, so handlers may register, remove or send without disturbing the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.core;

namespace WelriLix.facd
{
    /// <summary>
    /// 应用门面（单例）：保存代理、调停者和命令，把通知送到订阅它的调停者并执行注册的命令
    /// </summary>
    public class AppFacde : IFacde
    {
        /// <summary>
        /// Created once when the type initializes. Because the constructor is private, GetInstance
        /// is the only way to reach this instance.
        /// </summary>
        private static readonly AppFacde _instance = new AppFacde();

        /// <summary>
        /// This one lock guards all four dictionaries.
        /// </summary>
        private readonly object _lock = new object();

        private readonly Dictionary<string, IProxy> _proxys = new Dictionary<string, IProxy>();

        private readonly Dictionary<string, IMediator> _mediators = new Dictionary<string, IMediator>();

        /// <summary>
        /// 通知名 → 订阅的调停者key
        /// </summary>
        private readonly Dictionary<string, List<string>> _observers = new Dictionary<string, List<string>>();

        /// <summary>
        /// Only the command type is stored. SendNotification creates a fresh instance for each
        /// notification, so commands keep no state between notifications.
        /// </summary>
        private readonly Dictionary<string, Type> _commands = new Dictionary<string, Type>();

        private AppFacde()
        {
        }

        public static AppFacde GetInstance()
        {
            return _instance;
        }

        public void RegistProxy(string key, IProxy proxy)
        {
            if (string.IsNullOrEmpty(key) || proxy == null)
            {
                return;
            }
            // The proxy is linked to the facade before it is stored. A second proxy under the same
            // key replaces the first.
            proxy.facde = this;
            lock (_lock)
            {
                _proxys[key] = proxy;
            }
        }

        public IProxy GetProxy(string key)
        {
            if (key == null)
            {
                return null;
            }
            lock (_lock)
            {
                IProxy proxy;
                // Leaves the proxy null when the key is unknown.
                _proxys.TryGetValue(key, out proxy);
                return proxy;
            }
        }

        public void RegistMediator(IMediator mediator)
        {
            if (mediator == null)
            {
                return;
            }
            // A mediator that uses an existing key replaces the old one and its subscriptions. A
            // null Key passes RemoveMediator, but the dictionary indexer below then throws
            // ArgumentNullException.
            string key = mediator.Key;
            //同名调停者被新的替换
            RemoveMediator(key);
            lock (_lock)
            {
                _mediators[key] = mediator;
                var names = mediator.LstNotification();
                if (names != null)
                {
                    // Distinct stops a name that is listed twice from delivering twice. For
                    // example, key "A" subscribing to x, y, x yields x → [A] and y → [A].
                    foreach (var name in names.Distinct())
                    {
                        List<string> keys;
                        if (!_observers.TryGetValue(name, out keys))
                        {
                            keys = new List<string>();
                            _observers.Add(name, keys);
                        }
                        keys.Add(key);
                    }
                }
            }
            // The facade is set after the lock is released, once the mediator is already
            // reachable.
            mediator.facde = this;
        }

        public IMediator GetMediator(string key)
        {
            if (key == null)
            {
                return null;
            }
            lock (_lock)
            {
                IMediator mediator;
                _mediators.TryGetValue(key, out mediator);
                return mediator;
            }
        }

        public void RemoveMediator(string key)
        {
            if (key == null)
            {
                return;
            }
            lock (_lock)
            {
                // An unknown key changes nothing.
                if (!_mediators.Remove(key))
                {
                    return;
                }
                // Every observer list is scanned. Lists left empty stay in the dictionary.
                foreach (var keys in _observers.Values)
                {
                    keys.Remove(key);
                }
            }
        }

        public void RegistCommand(string notificationName, Type commandType)
        {
            if (string.IsNullOrEmpty(notificationName) || commandType == null)
            {
                return;
            }
            lock (_lock)
            {
                // A later registration for the same name replaces the earlier command type.
                _commands[notificationName] = commandType;
            }
        }

        public void SendNotification(string notificationName, object body = null)
        {
            SendNotification(new Notification(notificationName, body));
        }

        public void SendNotification(string notificationName, object body, XMPPMsgType msgType)
        {
            SendNotification(new Notification(notificationName, body, msgType));
        }

        private void SendNotification(INotification notification)
        {
            string name = notification.GetNotificationType();
            // A notification without a name reaches neither a command nor any mediator.
            if (name == null)
            {
                return;
            }
            Type commandType;
            // The snapshot taken under the lock stays valid even if a handler below registers or
            // removes mediators.
            List<IMediator> mediators = new List<IMediator>();
            lock (_lock)
            {
                _commands.TryGetValue(name, out commandType);
                List<string> keys;
                if (_observers.TryGetValue(name, out keys))
                {
                    foreach (var key in keys)
                    {
                        IMediator mediator;
                        // Keys whose mediator is no longer registered are skipped.
                        if (_mediators.TryGetValue(key, out mediator))
                        {
                            mediators.Add(mediator);
                        }
                    }
                }
            }
            if (commandType != null)
            {
                // The type needs a public parameterless constructor. A type that is not a
                // CommandBase yields null and is skipped without error.
                var command = Activator.CreateInstance(commandType) as CommandBase;
                if (command != null)
                {
                    command.facde = this;
                    // The command runs before the mediators, on the caller's thread. If it throws,
                    // the exception propagates and no mediator is notified.
                    command.Execute(notification);
                }
            }
            // Mediators are called in the order in which they subscribed to this name.
            foreach (var mediator in mediators)
            {
                mediator.HandNotification(notification);
            }
        }
    }
}
