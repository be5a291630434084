/*
 * Declares a public class whose only member is an empty parameterless constructor, so constructing
 * it has no effect.
 */
using Reloader.Upload;
using CommonLib;
using CommonLib.Common;
using Reloader.Upload.Core;
using Reloader.Model;


namespace Reloader.Common
{
    /// <summary>
    /// 文件上传控制器，将待上传的文件控制起来
    /// 根据配置的参数对文件进行切片
    /// </summary>
    public class FileUploadController
    {       

        public FileUploadController()
        {
           
        }


    }
}
