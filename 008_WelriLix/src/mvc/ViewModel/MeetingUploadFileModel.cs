/*
 * Upload entry for a meeting file, adding an icon and an uploader flag to the shared upload item.
 */
namespace WelriLix.mvc.ViewModel
{
    using static GroupFileShareViewModel;
    using System.Windows.Media;

    public class MeetingUploadFileModel : FileShareUploadItemModel
    {
        public ImageSource imgSource { get; set; }

        public bool IsUploadUser { get; set; }
    }
}
