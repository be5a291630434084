using System.Collections.Generic;

namespace Reloader.Model
{
    /// <summary>
    /// Document settings from the platform: the allowed file types ("*.doc,*.pdf" or "*.*") and
    /// the resource and material type lists.
    /// </summary>
    public class DocumentConfigInfo
    {
        public string FiletypeLimit { get; set; }
        public List<DocumentType> ResourceTypeList { get; set; }
        public List<DocumentType> MaterialTypeList { get; set; }
    }
}
