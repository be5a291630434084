namespace Reloader.Model
{
    /// <summary>
    /// One of the user's courses under its specialty (MyCourse).
    /// </summary>
    public class LMS_SPECIALTY_COURSE
    {
        public string courseId { get; set; }
        public string courseName { get; set; }
        public string specialtyId { get; set; }
        public string specialtyName { get; set; }
        public string speParentId { get; set; }
        public string speParentName { get; set; }
        public int isLocalCreate { get; set; }
        public string UserID { get; set; }
    }
}
