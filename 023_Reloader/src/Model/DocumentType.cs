namespace Reloader.Model
{
    /// <summary>
    /// A document resource or material type offered in the edit forms.
    /// </summary>
    public class DocumentType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
