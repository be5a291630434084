namespace Reloader.Model
{
    /// <summary>
    /// One node of a SCORM package's organization (LMS_SCORM_CHAPTER).
    /// </summary>
    public class LMS_SCORM_CHAPTER
    {
        public int ID { get; set; }
        public string CHAPTER_ID { get; set; }
        public string CHAPTER_NAME { get; set; }
        public string CHAPTER_PAREN_ID { get; set; }
        public string LOCAL_SCO_ID { get; set; }
        public int SEQUENCE { get; set; }
        public int LOCAL_SCORM_ID { get; set; }
    }
}
