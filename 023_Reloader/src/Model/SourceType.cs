namespace Reloader.Model
{
    /// <summary>
    /// Resource kind; the value picks the file table (0 ScormFile, 1 ScoFile, 2 WebSiteFile).
    /// </summary>
    public enum SourceType
    {
        Scorm = 0,
        Sco = 1,
        WebSite = 2
    }
}
