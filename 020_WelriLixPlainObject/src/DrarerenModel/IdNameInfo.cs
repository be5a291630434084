/*
 * Base for items read from "id"/"name" JSON keys; it serves IGetId and IGetName through virtual
 * methods, so subclasses such as GradeInfo can answer from other fields.
 */
namespace WelriLix.PlainObject.DrarerenModel
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 基础数据：id和名称
    /// </summary>
    public class IdNameInfo : IGetId, IGetName
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        public virtual string GetId()
        {
            return Id;
        }

        public virtual string GetName()
        {
            return Name;
        }
    }
}
