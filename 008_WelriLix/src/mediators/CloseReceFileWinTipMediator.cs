/*
 * Backs the dialog that asks whether to close while files are being transferred. InitUI hooks the
 * confirm and console buttons. Confirm first cancels every upload and download held by the chat
 * file mediator and then closes the dialog with DialogResult true. The console button closes it
 * with false and cancels nothing. Dispose unhooks both handlers and releases the TransFileWarn
 * popup through PopWindowMangerProxy before the base cleanup.
 */
using WelriLix.core;
using WelriLix.proxys;
using System.Windows;

namespace WelriLix.mediators
{
    public class CloseReceFileWinTipMediator : PopUpMangerMediator
    {
        bool isGroupChat;
        FileControlArgs fileControlArgs;
        /// <summary>
        /// Source of controlList and downControlList, the transfers that confirming cancels.
        /// </summary>
        ChatFileUploadAndDownloadMediator chatFileUploadAndDownloadMediator;
        /// <summary>
        ///构造方法
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="_chatFileUploadAndDownloadMediator">ChatFileUploadAndDownloadMediator用以获取文件上传下载的接口</param>
        /// <param name="fileControlArgs"></param>
        /// <param name="isGroupChat"></param>
        public CloseReceFileWinTipMediator(Window ui, ChatFileUploadAndDownloadMediator _chatFileUploadAndDownloadMediator, FileControlArgs fileControlArgs, bool isGroupChat) : base("CloseReceFileWinTipMediator", ui)
        {
            this.fileControlArgs = fileControlArgs;
            this.isGroupChat = isGroupChat;
            this.chatFileUploadAndDownloadMediator = _chatFileUploadAndDownloadMediator;
        }
        /// <summary>
        /// Returns null when the view is not a CloseReceFileWinTip.
        /// </summary>
        public CloseReceFileWinTip getUI()
        {
            return _viewUI as CloseReceFileWinTip;
        }
        public override void Dispose()
        {
            CloseReceFileWinTip ui = getUI();
            // The handlers are unhooked before base.Dispose so the buttons no longer call into
            // this mediator.
            ui.PopbtConfirm.Click -= PopbtConfirm_Click;
            ui.PopbtConsole.Click -= PopbtConsole_Click;
            PopWindowMangerProxy _popWindowMangerProxy = _facde.GetProxy(typeof(PopWindowMangerProxy).Name) as PopWindowMangerProxy;
            // The popup is released under the key made from the TransFileWarn enum name.
            _popWindowMangerProxy.Dispose(WelriLix.Common.POPWindowType.TransFileWarn.ToString());
            base.Dispose();

        }

        protected override void InitUI()
        {
            base.InitUI();
            CloseReceFileWinTip ui = getUI();
            ui.PopbtConfirm.Click += new RoutedEventHandler(PopbtConfirm_Click);
            ui.PopbtConsole.Click += new RoutedEventHandler(PopbtConsole_Click);
        }

        private void PopbtConsole_Click(object sender, RoutedEventArgs e)
        {
            CloseReceFileWinTip ui = getUI();
            // DialogResult can be set only on a window opened with ShowDialog; WPF throws
            // InvalidOperationException otherwise.
            ui.DialogResult = false;
            ui.Close();
        }

        private void PopbtConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Transfers are cancelled before the dialog closes, so the caller sees true only after
            // cancellation has been requested.
            ControlConsoleHandler();
            CloseReceFileWinTip ui = getUI();

            ui.DialogResult = true;
            ui.Close();
        }
        private void ControlConsoleHandler() 
        {
            try
            {
                if (chatFileUploadAndDownloadMediator.controlList.Count != 0)//上传
                {
                    foreach (UploadControl item in chatFileUploadAndDownloadMediator.controlList)
                    {
                        // Each upload is cancelled and then disposed.
                        item.CancelUpload();
                        item.Dispose();
                    }
                }
                if (chatFileUploadAndDownloadMediator.downControlList.Count != 0 )
                {
                    foreach (DownControl item in chatFileUploadAndDownloadMediator.downControlList)
                    {
                        // InitWorker runs before the worker is used, and then the worker gets a
                        // cancellation request and is disposed.
                        item.InitWorker();
                        item.worker.CancelAsync();
                        item.worker.Dispose();

                    }
                }
   
               
               
            }
            catch 
            { 
            }
        }
      

    }
}
