/*
 * Holds the page count and total item count of a paged server reply, read from totalPages and
 * totalElements.
 */
namespace WelriLix.PlainObject.MvcModel
{
    using Newtonsoft.Json;

    /// <summary>
    /// 分页信息
    /// </summary>
    public class PageInfo
    {
        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }

        [JsonProperty("totalElements")]
        public int TotalElements { get; set; }
    }
}
