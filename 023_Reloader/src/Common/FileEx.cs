using System.Collections.Generic;
using System.IO;

namespace Reloader.Common
{
    public static class FileEx
    {
        /// <summary>
        /// The files among the given paths, with every folder replaced by all files below it.
        /// </summary>
        public static IEnumerable<string> GetAllFiles(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                if (Directory.Exists(path))
                {
                    foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    {
                        yield return file;
                    }
                }
                else if (File.Exists(path))
                {
                    yield return path;
                }
            }
        }
    }
}
