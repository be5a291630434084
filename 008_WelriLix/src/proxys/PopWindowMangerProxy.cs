using System;
using System.Windows;
using System.Collections.Generic;
using WelriLix.Common;

namespace WelriLix.proxys
{
    public class PopWindowMangerProxy : ProxyBase
    {
        private static PopWindowMangerProxy Thisobj;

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

        private Dictionary<String, Window> _windows = new Dictionary<String, Window>();

        private PopWindowMangerProxy() : base(null) { }

        //存储与获取窗体对象数据，提供给发送数据协议时调用

        /// <summary>
        /// 获取窗体
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="key">key</param>
        /// <returns></returns>
        public Window CreateInstance(POPWindowType type, string key)
        {

            // An existing key returns the cached window, and type is then ignored.
            if (_windows.ContainsKey(key))
            {
                return GetWindow(key);
            }

            Window wind = null;
            // The class must be named "WelriLix." plus the enum name. Without an assembly name,
            // Type.GetType searches only the calling assembly and mscorlib. If no type is found,
            // null is returned and nothing is cached.
            Type sty = Type.GetType("WelriLix." + type.ToString());

            //反射获取类对象
            if (null != sty)
            {
                // If the created object is not a Window, null is stored under the key, and later
                // calls with that key return null.
                wind = sty.Assembly.CreateInstance(sty.ToString()) as Window;
                _windows.Add(key, wind);
            }

            return wind;
        }

        /// <summary>
        /// 获取激活窗口
        /// </summary>
        /// <returns></returns>
        public Window GetActiveWindow()
        {
            // Returns the first active window in the cache, or null if none is active.
            foreach (var item in _windows)
            {
                if (item.Value.IsActive)
                {
                    return item.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// 获取窗体
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public Window GetWindow(string key)
        {
            Window wind = null;
            if (_windows.ContainsKey(key))
            {
                return _windows[key];
            }
            return wind;
        }
        /// <summary>
        /// 释放
        /// </summary>
        /// <param name="Key"></param>
        public void Dispose(string Key)
        {
            if (_windows.ContainsKey(Key))
            {
                // Only windows whose class implements IDisposable are disposed. The entry is
                // removed either way.
                if (_windows[Key] is IDisposable)
                {
                    (_windows[Key] as IDisposable).Dispose();
                }
                _windows.Remove(Key);
            }
        }

        protected override void Init()
        {

        }
    }
}
