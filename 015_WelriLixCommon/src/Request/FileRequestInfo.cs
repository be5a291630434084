/*
 * Three string properties identifying a file, all null until set.
 */
namespace WelriLix.Common.Request
{
    public class FileRequestInfo
    {
        public string fileId { get; set; }

        public string fileName { get; set; }

        public string fileType { get; set; }
    }
}
