/*
 * Defines the DataContract payload for one knowledge-point unit sent to the LMS: a command code,
 * the LMS id, the Reloader id and a nested metadata object. Without a Name on DataMember, each
 * JSON key is the property name as written, so the lowercase names must stay unchanged.
 */
using System.Runtime.Serialization;

namespace Reloader.JsonModel
{
    /// <summary>
    /// The Description attributes only carry documentation text; DataContract serialization reads
    /// DataContract and DataMember, not these.
    /// </summary>
    [DataContract, System.ComponentModel.Description("上传的知识点积件")]
    public class Json_LoLms
    {
        /// <summary>
        /// 操作命令
        /// </summary>
        [DataMember, System.ComponentModel.Description("操作命令,'00'表示新增加，'11'表示全部更新")]
        public string command { get; set; }
        
        /// <summary>
        /// 知识点积件ID
        /// </summary>
        [DataMember, System.ComponentModel.Description("LMS单个知识点积件ID,如果是更新操作，该项非空，如果是增加操作，需返回该值")]
        public string id { get; set; }
        
        /// <summary>
        /// ReloaderID
        /// </summary>
        [DataMember, System.ComponentModel.Description("单个知识点积件ReloaderID")]
        public string reloaderId { get; set; }

        /// <summary>
        /// LMS_SCORM_Knowleage表的Json类
        /// </summary>
        [DataMember,System.ComponentModel.Description("单个知识点积件元数据")]
        public LMS_SCORM_KNOWLEAGE_JSON knowleageVo { get; set; }
    }
}
