/*
 * Plain button whose constructor sets the upload label as its content; it has no behaviour of its
 * own.
 */
using System.Windows.Controls;

namespace ExamQueCollect.Controls
{
    /// <summary>
    /// 主界面的“上传”按钮
    /// </summary>
    public class UploadButton : Button
    {
        public UploadButton()
        {
            Content = "上传";
        }
    }
}
