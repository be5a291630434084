/*
 * Plain objects for file and image metadata in replies, under fileInfoList and imageInfoList.
 * imgUrlArg groups ip, port, userNo, password, cversion and fileId. None has JSON attributes, so
 * property names are the JSON keys, and every value is a string.
 */
namespace WelriLix.Common.Receive
{
    public class fileInfo
    {
        public string code { get; set; }
        public string fileId { get; set; }
        public string fileName { get; set; }
        /// <summary>
        /// fileLength is a string, so callers must parse it before doing arithmetic.
        /// </summary>
        public string fileLength { get; set; }
        public string fileType { get; set; }

        public fileInfo()
        {
        }
    }

    public class JsonReceiveFileInfo
    {
        /// <summary>
        /// This field stays null until it is deserialized; the constructor does not create the
        /// list.
        /// </summary>
        public System.Collections.Generic.List<fileInfo> fileInfoList;

        public JsonReceiveFileInfo()
        {
        }
    }

    public class imgInfo
    {
        public string fileId { get; set; }
        public string fileName { get; set; }
        public string fileType { get; set; }

        public imgInfo()
        {
        }
    }

    public class imgUrlArg
    {
        public string ip { get; set; }
        public string port { get; set; }
        public string userNo { get; set; }
        public string password { get; set; }
        public string cversion { get; set; }
        public string fileId { get; set; }
    }

    public class JsonReceiveImgInfo
    {
        public System.Collections.Generic.List<imgInfo> imageInfoList;

        public JsonReceiveImgInfo()
        {
        }
    }
}
