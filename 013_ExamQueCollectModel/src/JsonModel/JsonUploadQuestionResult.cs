using Newtonsoft.Json;

namespace ExamQueCollect.Model.JsonModel
{
    /// <summary>
    /// 试题上传结果
    /// </summary>
    public class JsonUploadQuestionResult
    {
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
        /// <summary>
        /// 题目Id
        /// </summary>
        [JsonProperty("questionId")]
        public string QuestionId { get; set; }
    }
}
