namespace Reloader.Model
{
    /// <summary>
    /// One file of a resource in ScormFile / ScoFile / WebSiteFile.
    /// </summary>
    public class SourceFile
    {
        public int ID { get; set; }
        public string FileLocalID { get; set; }
        public string FileServerID { get; set; }
        public string FilePath { get; set; }
        public int SourceId { get; set; }
        public int UploadStatus { get; set; }
        public string FileKeyInDFS { get; set; }
        public string DFSGroupName { get; set; }
    }
}
