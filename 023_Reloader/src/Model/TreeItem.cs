using System.Collections.Generic;

namespace Reloader.Model
{
    /// <summary>
    /// A node of the cloud sales category tree kept in user_&lt;id&gt;.json.
    /// </summary>
    public class TreeItem
    {
        public string id { get; set; }
        public string name { get; set; }
        public List<TreeItem> child { get; set; }
    }
}
