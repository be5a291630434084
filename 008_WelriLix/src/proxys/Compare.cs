using System.Collections.Generic;

namespace WelriLix.proxys
{
    /// <summary>
    /// 作为Distinct函数去除重复离散值的方法，该类用来表示一个对象两个对象是相等的
    /// </summary>
    /// <typeparam name="T">需要进行离散值计算的类型</typeparam>
    public delegate bool CompareDelegate<T>(T x, T y);

    public class Compare<T> : IEqualityComparer<T>
    {
        CompareDelegate<T> _compare;
        public Compare(CompareDelegate<T> d)
        {
            _compare = d;
        }

        public bool Equals(T x, T y)
        {
            if (_compare != null)
            {
                return _compare(x, y);
            }
            else
            {
                return false;
            }
        }

        public int GetHashCode(T obj)
        {
            return obj.ToString().GetHashCode();
        }
    }
}
