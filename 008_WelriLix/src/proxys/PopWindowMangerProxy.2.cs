/*
 * Keeps a singleton registry of WPF windows keyed by a caller-chosen string. CreateInstance builds
 * a window by reflection from a POPWindowType name and caches it, later calls with the same key
 * return the cached window, and Dispose drops the entry.
 */
using System;
using System.Collections.Generic;
using WelriLix.Common;
using System.Windows;
using WelriLix.core;

namespace WelriLix.proxys
{
  public class PopWindowMangerProxy :ProxyBase
    {
        private static PopWindowMangerProxy Thisobj;
        private Dictionary<string, Window> _windows = new Dictionary<string, Window>();
        private PopWindowMangerProxy()
            :base(null)
        {
        }
        public static PopWindowMangerProxy Instance
        {
            get
            {
                if (Thisobj == null)
                {
                    Thisobj = new PopWindowMangerProxy();
                }
                return Thisobj;
            }
        }

        public Window CreateInstance(POPWindowType type, string key)
        {
            // An existing key returns the cached window even when a different type is asked for.
            if(_windows.ContainsKey(key))
                return GetWindow(key);
            // The type name is "WelriLix." plus the enum name. With no assembly name, Type.GetType
            // searches only the calling assembly and mscorlib. An unresolved name returns null and
            // stores nothing.
            var windowType = Type.GetType("WelriLix." + type.ToString());
            Window window=null;
            if (default(Type) != windowType)
            {
                // Uses the type's parameterless constructor from its own assembly; a type that is
                // not a Window gives null, which is still stored under the key.
                window = windowType.Assembly.CreateInstance(windowType.ToString()) as Window;
                _windows.Add(key, window);
            }

            return window;
        }

        /// <summary>
        /// 获取当前活动窗口
        /// </summary>
        /// <returns></returns>
        public Window GetActiveWindow()
        {
            // Returns the first active window in dictionary order, or null.
            foreach (KeyValuePair<string, Window> keyvalue in _windows)
            {
                if (keyvalue.Value.IsActive)
                {
                    return keyvalue.Value;
                }
            }
            return null;
        }

        public Window GetWindow(string key)
        {
            Window win=null;
            if (_windows.ContainsKey(key))
            {
                return _windows[key];
            }
            return win;
        }

        /// <summary>
        /// The window is not closed here; Dispose is called only if the stored object implements
        /// IDisposable, and the entry is then removed.
        /// </summary>
        public void Dispose(string Key)
        {
            if (_windows.ContainsKey(Key))
            {
                var disposable = _windows[Key] as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                _windows.Remove(Key);
            }
        }

        protected override void Init()
        {
        }
    }
}
