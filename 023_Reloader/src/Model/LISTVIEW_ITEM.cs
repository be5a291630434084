namespace Reloader.Model
{
    /// <summary>
    /// One tile of the resource list as the bind service hands it to the form.
    /// </summary>
    public class LISTVIEW_ITEM
    {
        public int id { get; set; }
        public string imgPath { get; set; }
        public string sourcetype { get; set; }
        public string sourcepath { get; set; }
        public string text { get; set; }
        public string keyword { get; set; }
        public string contributor { get; set; }
        public string sourcefilesize { get; set; }
        public string indexurl { get; set; }
    }
}
