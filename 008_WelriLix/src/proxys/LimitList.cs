using System.Collections;
using System.Collections.Generic;

namespace WelriLix.proxys
{
    /// <summary>
    /// 限长列表：超过最大长度时移除最早加入的项
    /// </summary>
    public class LimitList<T> : IEnumerable<T>
    {
        private readonly List<T> _list = new List<T>();

        public LimitList(int maxLength)
        {
            MaxLength = maxLength;
        }

        public int MaxLength { get; private set; }

        public int Count
        {
            get { return _list.Count; }
        }

        public void Add(T item)
        {
            _list.Add(item);
            while (_list.Count > MaxLength && _list.Count > 0)
            {
                _list.RemoveAt(0);
            }
        }

        public bool Remove(T item)
        {
            return _list.Remove(item);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
