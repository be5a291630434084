using System;
using System.Threading.Tasks;

namespace Reloader.Common
{
    /// <summary>
    /// Starts work on the thread pool.
    /// </summary>
    public static class TaskEx
    {
        public static Task Run(Action action)
        {
            return Task.Run(action);
        }

        public static Task<T> Run<T>(Func<T> function)
        {
            return Task.Run(function);
        }
    }
}
