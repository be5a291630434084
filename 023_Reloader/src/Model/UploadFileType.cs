using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Reloader.Model
{
    /// <summary>
    /// 上传文件类型
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UploadFileType
    {
        /// <summary>
        /// zip格式的文件包
        /// </summary>
        ZIP_FILES,

        /// <summary>
        /// 单个文件
        /// </summary>
        SINGLE_FILE,

        /// <summary>
        /// 文件的一个分片段
        /// </summary>
        SLICE_OF_FILE
    }
}
