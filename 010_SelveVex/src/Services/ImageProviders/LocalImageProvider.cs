/*
 * Lists the image files in one directory, without subfolders. It keeps only the five listed
 * extensions and, when a group prefix is given, only names that start with it. Results are sorted
 * by path. A null, empty or missing directory yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelveVex.Services.ImageProviders
{
    /// <summary>
    /// 本地目录中的图片
    /// </summary>
    public class LocalImageProvider : IImageProvider
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif" };

        public List<string> LoadImagesAsync(string directory, string imageGroup)
        {
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return new List<string>();
            }

            // Both the extension and prefix checks ignore case, so "A.PNG" passes and matches the
            // group "a". The sort is ordinal, so "img10.png" comes before "img2.png".
            return Directory.GetFiles(directory)
                .Where(file => ImageExtensions.Contains(Path.GetExtension(file).ToLower()))
                .Where(file => string.IsNullOrEmpty(imageGroup) || Path.GetFileName(file).StartsWith(imageGroup, StringComparison.OrdinalIgnoreCase))
                .OrderBy(file => file, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
    }
}
