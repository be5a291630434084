/*
 * Defines the reply that lists resource types: an envelope with status, message and a result list.
 * Each ResourceType gives an id, a display name in resTypeName and a sortFieldMap string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Reloader.JsonModel
{
    [DataContract]
    public class Json_ResourceType
    {
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public int status { get; set; }
        [DataMember]
        public List<ResourceType> result { get; set; }
    }

    [DataContract]
    public class ResourceType
    {
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string sortFieldMap { get; set; }
        [DataMember]
        public string resTypeName { get; set; }
    }
}
