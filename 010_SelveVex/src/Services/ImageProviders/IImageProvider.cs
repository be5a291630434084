using System.Collections.Generic;

namespace SelveVex.Services.ImageProviders
{
    /// <summary>
    /// 图片来源
    /// </summary>
    public interface IImageProvider
    {
        /// <summary>
        /// 目录下可浏览的图片路径，按顺序
        /// </summary>
        /// <param name="directory">图片所在目录</param>
        /// <param name="imageGroup">文件名前缀（如聊天对象ID），为空时取目录下全部图片</param>
        List<string> LoadImagesAsync(string directory, string imageGroup);
    }
}
