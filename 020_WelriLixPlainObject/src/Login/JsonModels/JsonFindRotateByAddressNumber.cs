/*
 * Response model for a list of images. The shared envelope's result is a list of ImageInfo
 * entries, each describing a stored file together with the link and display settings used to open
 * it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using WelriLix.PlainObject.Common;

namespace WelriLix.PlainObject.Login.JsonModels
{
	/// <summary>
	/// Adds no members of its own; it only fixes the result type to List&lt;ImageInfo&gt;, so
	/// deserialization fills Result from the JSON "result" array.
	/// </summary>
	public class JsonFindRotateByAddressNumber : Json_ResposeResultBase<List<ImageInfo>>
	{
	}

    /// <summary>
    /// Method and Orderby are held as strings. Any numeric sort or open-mode check must parse them
    /// first, or the comparison happens on text.
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        [JsonProperty("filePath")]
        public string FilePath { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        [JsonProperty("FileName")]
        public string FileName { get; set; }

        /// <summary>
        /// url
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// 提示消息
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// 打开方式：0=新窗口，1=新标签，2=Webview打开
        /// </summary>
        [JsonProperty("method")]
        public string Method { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty("remark")]
        public string Remark { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [JsonProperty("orderby")]
        public string Orderby { get; set; }
    }
}
