using System;

namespace WelriLix.Common.FileTransfer.Http
{
    /// <summary>
    /// Offers the file-sending interface and its shared transfer members over HTTP. Each method
    /// (Connect, HandShake, Send, HandOfflineSend, Cancel, Close and UserOfflineStop) throws
    /// NotSupportedException, so the usual connect, handshake, send order cannot start here.
    /// Subscribing to the four events does not throw.
    /// </summary>
    public class HttpFileSendHelper : IFileSendHelper
    {
        private string _url;
        private string _uploadJson;
        private string fileId;
        /// <summary>
        /// Construction never fails, whatever url, upload JSON and file id are given, including
        /// null.
        /// </summary>
        public HttpFileSendHelper(string url, string uploadJson, string fileId)
        {
        }

        #region IFileSendHelper 成员

        public event HandshakeCompletedHandel HandshakeCompleted;

        public event FileStartSendHandel FileStartSend;

        public bool Connect(string address, int port)
        {
            throw new NotSupportedException();
        }

        public void HandShake(string filePath)
        {
            throw new NotSupportedException();
        }

        public void Send()
        {
            throw new NotSupportedException();
        }

        public void HandOfflineSend()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IFileTransferHelper 成员

        public event FileTransferProgressHandel FileTransferProgress;

        public event FileTransferCompletedHandel FileTransferCompleted;

        public void Cancel()
        {
            throw new NotSupportedException();
        }

        public void Close()
        {
            throw new NotSupportedException();
        }

        
        public void UserOfflineStop()
        {
            throw new NotSupportedException();
        }

        #endregion
    }

   
}
