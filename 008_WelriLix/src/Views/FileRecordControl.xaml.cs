/*
 * Code-behind for the online-file entry in chat history; it only loads the control's markup.
 */
using System.Windows.Controls;

namespace WelriLix.Views
{
    /// <summary>
    /// 聊天记录中的在线文件，DataContext 为 FileRecordControlModel
    /// </summary>
    public partial class FileRecordControl : UserControl
    {
        public FileRecordControl()
        {
            InitializeComponent();
        }
    }
}
