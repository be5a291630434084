using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WelriLix
{
    /// <summary>
    /// 绑定集合的排序
    /// </summary>
    public static class ObservableCollectionExtension
    {
        /// <summary>
        /// 按元素自身的比较（IComparable）就地排序；用 Move 调整位置，绑定的界面随之更新
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection)
        {
            var sorted = collection.OrderBy(item => item, Comparer<T>.Default).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int index = collection.IndexOf(sorted[i]);
                if (index != i)
                {
                    collection.Move(index, i);
                }
            }
        }

        /// <summary>
        /// 按给定的比较就地排序
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, System.Comparison<T> comparison)
        {
            var sorted = collection.ToList();
            sorted.Sort(comparison);
            for (int i = 0; i < sorted.Count; i++)
            {
                int index = collection.IndexOf(sorted[i]);
                if (index != i)
                {
                    collection.Move(index, i);
                }
            }
        }
    }
}
