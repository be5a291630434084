/*
 * Uploads each file whole, adding one config entry for it with no splitting or zipping.
 */
using Reloader.Model;
using Ionic.Zip;
using Reloader.Common;
namespace Reloader.Upload
{
    public class SingleFileHelper : TypeFileHelper
    {
        public override void AddFile(string filePath, long length)
        {
            var obj = CreateConfigInfo(filePath, length);
            AddConfigInfo(obj);
        }

        public override UploadFileType FileType
        {
            get { return UploadFileType.SINGLE_FILE; }
        }
    }
}
