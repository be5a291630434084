/*
 * Offers the file-receiving interface and its shared transfer members over HTTP, yet every method
 * throws NotSupportedException, so any call to Bind, Receive, GetKey, Cancel, Close or
 * UserOfflineStop fails right away. The constructor keeps no state, and subscribing to the three
 * events does not throw.
 */
using System;

namespace WelriLix.Common.FileTransfer.Http
{
    public class HttpFileReceiveHelper : IFileReceiveHelper
    {
        public HttpFileReceiveHelper() { 
        
        }

        #region IFileReceiveHelper 成员

        public event FileReceiveBindCompletedHandel FileReceiveBindCompleted;

        public bool Bind(string address, int port, int maxTimeout)
        {
            throw new NotSupportedException();
        }

        public void Receive(string filePath)
        {
            throw new NotSupportedException();
        }

        public string GetKey()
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
