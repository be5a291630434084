using WelriLix.Common.FileTransfer.P2p;

namespace WelriLix.Common.FileTransfer
{
    /// <summary>
    /// 在线文件传输的收发辅助类
    /// </summary>
    public static class FileTransferFactory
    {
        /// <summary>
        /// 点对点接收（id 和 key 来自在线文件握手）
        /// </summary>
        public static IFileReceiveHelper CreateP2pReceiveHelper(int id, string key)
        {
            return new P2pFileReceiveHelper(id, key);
        }

        /// <summary>
        /// 点对点发送（id 和 key 来自接收方的握手应答）
        /// </summary>
        public static IFileSendHelper CreateP2pSendHelper(int id, string key)
        {
            return new P2pFileSendHelper(id, key);
        }
    }
}
