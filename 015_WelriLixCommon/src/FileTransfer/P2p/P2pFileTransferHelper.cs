/*
 * Moves one file between two peers over a single TCP connection, each side running its protocol on
 * background threads. The receiver calls Bind, which accepts one connection and checks the key;
 * after FileReceiveBindCompleted reports Success it calls Receive. The sender calls Connect and
 * then HandShake, whose thread waits for StartReceive and then runs Send. Both sides share the
 * base framing (Write, Read), a write lock and a one-shot completion flag. So when a cancel from
 * the UI thread races an error on the transfer thread, only one FileTransferCompleted is raised.
 * Close is how a read blocked on another thread is ended.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using WelriLix.Common.Http;

namespace WelriLix.Common.FileTransfer.P2p
{
    /// <summary>
    /// 在线文件的点对点传输（TCP）：每个数据包为 1 字节 FileTransferStatus、4 字节长度和内容。
    /// 发送方连接接收方绑定的端口，发送握手（HandShakeInfo，Key 须与接收方的一致），
    /// 接收方应答 HandShakeReturn；接收方开始接收时发 StartReceive，发送方随即发送文件数据（Transfering），
    /// 以 ReceiveCompleted 结束；任一方可发 CancelTransfer 取消，发送方可发 HandOfflineSend 转为离线发送
    /// </summary>
    public abstract class P2pFileTransferHelper : IFileTransferHelper
    {
        /// <summary>
        /// This is the chunk size read from the file for each Transfering packet, so a full packet
        /// is 5 + 65,536 bytes on the wire. A 150,000-byte file goes as 65,536, 65,536 and 18,928.
        /// </summary>
        protected const int PacketSize = 64 * 1024;

        protected readonly int _id;
        /// <summary>
        /// The receiver rejects a sender whose HandShakeInfo.Key differs from this value; the
        /// sender puts this value into its HandShakeInfo.
        /// </summary>
        protected readonly string _key;
        /// <summary>
        /// These are set by the subclass, from the accepted connection on the receiver or from
        /// Connect on the sender. They are null until then, which TryWrite checks.
        /// </summary>
        protected TcpClient _client;
        protected NetworkStream _stream;
        /// <summary>
        /// Serializes whole packets between the transfer thread and callers such as Cancel.
        /// </summary>
        private readonly object _writeLock = new object();
        /// <summary>
        /// 0 until the first completion is reported, then 1 for good.
        /// </summary>
        private int _completed;

        protected P2pFileTransferHelper(int id, string key)
        {
            _id = id;
            _key = key;
        }

        public event FileTransferProgressHandel FileTransferProgress;

        public event FileTransferCompletedHandel FileTransferCompleted;

        /// <summary>
        /// Closing the client also closes the stream taken from it, so a Read blocked on another
        /// thread fails and that thread's loop ends. Errors while closing are swallowed so any path
        /// can call Close.
        /// </summary>
        public virtual void Close()
        {
            try
            {
                if (_client != null)
                {
                    _client.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public void Cancel()
        {
            // The peer is told first, best effort. Then this side's own status is reported before
            // closing, and the transfer thread's later Error report is dropped by OnCompleted.
            TryWrite(FileTransferStatus.CancelTransfer, new byte[0]);
            OnCompleted(CancelStatus);
            Close();
        }

        public void UserOfflineStop()
        {
            // Ends the transfer locally as HandOffline without sending anything to the peer.
            OnCompleted(FileTransferCompletedStatus.HandOffline);
            Close();
        }

        /// <summary>
        /// 本方取消时的完成状态
        /// </summary>
        protected abstract FileTransferCompletedStatus CancelStatus { get; }

        /// <summary>
        /// 完成事件只报一次
        /// </summary>
        protected void OnCompleted(FileTransferCompletedStatus status)
        {
            // Exchange sets the flag and returns the old value atomically, so of two racing
            // callers only the one that sees 0 raises the event.
            if (Interlocked.Exchange(ref _completed, 1) == 1)
            {
                return;
            }
            // Handlers run on whichever thread reported completion, which is often a background
            // transfer thread.
            if (FileTransferCompleted != null)
            {
                FileTransferCompleted(this, new FileTransferCompletedEventArgs { Status = status, Time = DateTime.Now });
            }
        }

        protected void OnProgress(long transferSize, long fileSize, Stopwatch watch)
        {
            if (FileTransferProgress == null)
            {
                return;
            }
            // The 1 ms floor avoids dividing by zero on the first chunk. Example: 1,048,576 of
            // 2,097,152 bytes after 2 s gives Percent 50 and 524,288 bytes per second passed to
            // GetByteSizeStr.
            double seconds = Math.Max(watch.Elapsed.TotalSeconds, 0.001);
            FileTransferProgress(this, new FileTransferProgressEventArgs
            {
                Percent = fileSize <= 0 ? 100 : transferSize * 100.0 / fileSize,
                Speed = string.Format("{0}/s", HttpHelper.GetByteSizeStr((long)(transferSize / seconds))),
                TransferSizeStr = HttpHelper.GetByteSizeStr(transferSize)
            });
        }

        protected void Write(FileTransferStatus status, byte[] data, int count)
        {
            // count may be smaller than data.Length for the last file chunk. Holding the lock
            // across the status byte, the length and the body keeps a packet from another thread
            // from landing inside this one.
            lock (_writeLock)
            {
                _stream.WriteByte((byte)status);
                // BitConverter writes the length in the machine's byte order, and Read decodes it
                // the same way.
                _stream.Write(BitConverter.GetBytes(count), 0, 4);
                _stream.Write(data, 0, count);
            }
        }

        /// <summary>
        /// Sends a control packet best effort: it returns false when there is no connection yet or
        /// the write fails, and never throws.
        /// </summary>
        protected bool TryWrite(FileTransferStatus status, byte[] data)
        {
            try
            {
                if (_stream == null)
                {
                    return false;
                }
                Write(status, data, data.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 读一个数据包，连接断开时抛出 IOException
        /// </summary>
        protected FileTransferStatus Read(out byte[] data)
        {
            // The header is the status byte followed by four length bytes. A zero length gives an
            // empty array without touching the stream.
            byte[] head = ReadExactly(5);
            int length = BitConverter.ToInt32(head, 1);
            data = ReadExactly(length);
            return (FileTransferStatus)head[0];
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            // Stream.Read may return fewer bytes than asked, so this loops until count bytes
            // arrive; 0 means the peer closed the connection.
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("连接已断开");
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Copies HandShakeInfo's marshaled layout byte for byte, so both peers must use the same
        /// struct definition.
        /// </summary>
        protected static byte[] ToBytes(HandShakeInfo info)
        {
            int size = Marshal.SizeOf(typeof(HandShakeInfo));
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(info, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }

        protected static HandShakeInfo FromBytes(byte[] bytes)
        {
            int size = Marshal.SizeOf(typeof(HandShakeInfo));
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                // At most the struct's size is copied, and any extra bytes are ignored.
                Marshal.Copy(bytes, 0, ptr, Math.Min(size, bytes.Length));
                return (HandShakeInfo)Marshal.PtrToStructure(ptr, typeof(HandShakeInfo));
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }

    /// <summary>
    /// 在线文件的接收方：绑定端口等发送方连接，校验握手，开始接收后写入文件
    /// </summary>
    public class P2pFileReceiveHelper : P2pFileTransferHelper, IFileReceiveHelper
    {
        /// <summary>
        /// Created by Bind; stopped after the first connection, on timeout, and on Close.
        /// </summary>
        private TcpListener _listener;
        /// <summary>
        /// The size announced in the handshake, used only as the progress denominator.
        /// </summary>
        private long _fileSize;

        public P2pFileReceiveHelper(int id, string key) : base(id, key)
        {
        }

        public event FileReceiveBindCompletedHandel FileReceiveBindCompleted;

        /// <summary>
        /// Reported when this side cancels; the sender reports the same status when it reads the
        /// CancelTransfer.
        /// </summary>
        protected override FileTransferCompletedStatus CancelStatus
        {
            get { return FileTransferCompletedStatus.CancelReceive; }
        }

        public string GetKey()
        {
            return _key;
        }

        /// <summary>
        /// 开始监听；maxTimeout 毫秒内没有发送方握手成功则报超时
        /// </summary>
        public bool Bind(string address, int port, int maxTimeout)
        {
            try
            {
                // address must be a literal IP. A host name makes Parse throw, which is reported
                // as StartError with false returned, the same as a port already in use.
                _listener = new TcpListener(IPAddress.Parse(address), port);
                _listener.Start();
            }
            catch (Exception)
            {
                OnBindCompleted(FileReceiveBindStatus.StartError);
                return false;
            }
            // Set once a handshake is accepted or the accept thread has failed. The watchdog
            // reports TimeOut only if neither happened within maxTimeout, and that window covers
            // both the connection and the key check.
            var accepted = new ManualResetEvent(false);
            new Thread(() =>
            {
                if (!accepted.WaitOne(maxTimeout))
                {
                    StopListen();
                    OnBindCompleted(FileReceiveBindStatus.TimeOut);
                }
            }) { IsBackground = true }.Start();
            new Thread(() =>
            {
                try
                {
                    // AcceptTcpClient blocks. Listening stops right after it returns, so only the
                    // first connection is taken.
                    _client = _listener.AcceptTcpClient();
                    StopListen();
                    _stream = _client.GetStream();
                    byte[] data;
                    // The first packet must be a handshake carrying the matching key; otherwise
                    // the IOException lands in the catch below.
                    if (Read(out data) != FileTransferStatus.HandShake)
                    {
                        throw new IOException("不是握手数据");
                    }
                    HandShakeInfo info = FromBytes(data);
                    if (info.Key != _key)
                    {
                        throw new IOException("握手验证Key错误");
                    }
                    _fileSize = info.FileSize;
                    // The empty HandShakeReturn releases the sender from its 10-second wait.
                    // accepted is set only after this reply is written.
                    Write(FileTransferStatus.HandShakeReturn, new byte[0], 0);
                    accepted.Set();
                    OnBindCompleted(FileReceiveBindStatus.Success);
                }
                catch (Exception)
                {
                    // WaitOne(0) tests the event without waiting. If it is already set, for
                    // example because a Success handler threw, nothing more is reported; otherwise
                    // it is set so the watchdog stays silent, and the failure is reported as
                    // StartError.
                    if (!accepted.WaitOne(0))
                    {
                        accepted.Set();
                        StopListen();
                        Close();
                        OnBindCompleted(FileReceiveBindStatus.StartError);
                    }
                }
            }) { IsBackground = true }.Start();
            // true only means listening started; the outcome arrives through
            // FileReceiveBindCompleted.
            return true;
        }

        /// <summary>
        /// 开始接收文件，写入 filePath
        /// </summary>
        public void Receive(string filePath)
        {
            // Call this after Bind reports Success; before that _stream is null, and the transfer
            // ends as Error.
            new Thread(() => ReceiveFile(filePath)) { IsBackground = true }.Start();
        }

        private void ReceiveFile(string filePath)
        {
            FileStream file;
            try
            {
                // FileMode.Create overwrites an existing file at that path.
                file = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            }
            catch (Exception)
            {
                // If the file cannot be opened, the sender is told to stop and the transfer ends
                // as IoException.
                TryWrite(FileTransferStatus.CancelTransfer, new byte[0]);
                OnCompleted(FileTransferCompletedStatus.IoException);
                Close();
                return;
            }
            FileTransferCompletedStatus status;
            // The using block closes the file before the delete below, so this side's handle does
            // not block the delete.
            using (file)
            {
                status = ReceiveData(file);
            }
            if (status != FileTransferCompletedStatus.Success)
            {
                // The partial file is removed on every outcome except Success, and errors from the
                // delete are ignored.
                try { File.Delete(filePath); } catch (Exception) { }
            }
            OnCompleted(status);
            Close();
        }

        private FileTransferCompletedStatus ReceiveData(FileStream file)
        {
            long received = 0;
            var watch = Stopwatch.StartNew();
            try
            {
                // StartReceive is what the sender's Run waits for before sending any data.
                Write(FileTransferStatus.StartReceive, new byte[0], 0);
                while (true)
                {
                    byte[] data;
                    // Statuses other than the four handled here are skipped, and reading
                    // continues.
                    switch (Read(out data))
                    {
                        case FileTransferStatus.Transfering:
                            try
                            {
                                file.Write(data, 0, data.Length);
                            }
                            catch (Exception)
                            {
                                // A write failure tells the sender to stop; ReceiveFile then
                                // deletes the partial file.
                                TryWrite(FileTransferStatus.CancelTransfer, new byte[0]);
                                return FileTransferCompletedStatus.IoException;
                            }
                            received += data.Length;
                            OnProgress(received, _fileSize, watch);
                            break;
                        case FileTransferStatus.ReceiveCompleted:
                            // The data is flushed before acknowledging. The echoed
                            // ReceiveCompleted is what the sender's Send waits for before
                            // reporting Success.
                            file.Flush();
                            TryWrite(FileTransferStatus.ReceiveCompleted, new byte[0]);
                            return FileTransferCompletedStatus.Success;
                        case FileTransferStatus.CancelTransfer:
                            // A CancelTransfer from the sender ends as CancelSend, the same status
                            // the sender reports.
                            return FileTransferCompletedStatus.CancelSend;
                        case FileTransferStatus.HandOfflineSend:
                            return FileTransferCompletedStatus.HandOffline;
                    }
                }
            }
            catch (Exception)
            {
                // Any read failure, including a dropped connection or a Close from Cancel, ends as
                // Error.
                return FileTransferCompletedStatus.Error;
            }
        }

        /// <summary>
        /// Failures of Stop are swallowed because Close and both of Bind's threads may call this.
        /// </summary>
        private void StopListen()
        {
            try
            {
                _listener.Stop();
            }
            catch (Exception)
            {
            }
        }

        public override void Close()
        {
            // Stopping the listener also releases a port that never accepted a connection.
            StopListen();
            base.Close();
        }

        private void OnBindCompleted(FileReceiveBindStatus status)
        {
            if (FileReceiveBindCompleted != null)
            {
                FileReceiveBindCompleted(this, new FileReceiveBindEventArgs { Status = status });
            }
        }
    }

    /// <summary>
    /// 在线文件的发送方：连接接收方，握手，接收方开始接收后发送文件
    /// </summary>
    public class P2pFileSendHelper : P2pFileTransferHelper, IFileSendHelper
    {
        /// <summary>
        /// 等待接收方握手应答的时间
        /// </summary>
        private const int HandShakeTimeout = 10000;

        /// <summary>
        /// Set by HandShake and read again by Send.
        /// </summary>
        private string _filePath;

        public P2pFileSendHelper(int id, string key) : base(id, key)
        {
        }

        public event HandshakeCompletedHandel HandshakeCompleted;

        public event FileStartSendHandel FileStartSend;

        protected override FileTransferCompletedStatus CancelStatus
        {
            // Reported when this side cancels; the receiver reports the same status when it reads
            // the CancelTransfer.
            get { return FileTransferCompletedStatus.CancelSend; }
        }

        public bool Connect(string address, int port)
        {
            try
            {
                _client = new TcpClient();
                // The connect is waited on for up to 10 s. On timeout the client is closed and
                // false returned. A refused connect makes Wait throw, which also returns false.
                if (!_client.ConnectAsync(address, port).Wait(HandShakeTimeout))
                {
                    _client.Close();
                    return false;
                }
                // HandShake needs this stream; without it the first Write throws and the handshake
                // reports Error.
                _stream = _client.GetStream();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 发送文件信息握手，之后等接收方开始接收
        /// </summary>
        public void HandShake(string filePath)
        {
            _filePath = filePath;
            // Both the handshake and the transfer run on this background thread; Connect must have
            // returned true first.
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            try
            {
                // For a missing file, FileInfo.Length throws FileNotFoundException, an IOException
                // with no SocketException inside, so it is reported as Error.
                var info = new HandShakeInfo { FileSize = new FileInfo(_filePath).Length, Key = _key, FileName = Path.GetFileName(_filePath) };
                byte[] data = ToBytes(info);
                Write(FileTransferStatus.HandShake, data, data.Length);
                // The 10-second limit applies only to the handshake reply. It is reset to 0,
                // meaning no limit, before the wait for StartReceive.
                _client.ReceiveTimeout = HandShakeTimeout;
                FileTransferStatus reply = Read(out data);
                _client.ReceiveTimeout = 0;
                // Any reply other than HandShakeReturn counts as Error and closes the connection.
                OnHandshake(reply == FileTransferStatus.HandShakeReturn ? HandShakeStatus.Success : HandShakeStatus.Error);
                if (reply != FileTransferStatus.HandShakeReturn)
                {
                    Close();
                    return;
                }
            }
            catch (IOException ex)
            {
                // A receive timeout arrives as an IOException wrapping a SocketException with
                // TimedOut, which is reported as NoResponse. Every other IO failure is reported as
                // Error.
                OnHandshake(ex.InnerException is SocketException && ((SocketException)ex.InnerException).SocketErrorCode == SocketError.TimedOut
                    ? HandShakeStatus.NoResponse : HandShakeStatus.Error);
                Close();
                return;
            }
            catch (Exception)
            {
                OnHandshake(HandShakeStatus.Error);
                Close();
                return;
            }
            try
            {
                byte[] data;
                // Only StartReceive and CancelTransfer are acted on; any other status ends the
                // thread with nothing reported.
                switch (Read(out data))
                {
                    case FileTransferStatus.StartReceive:
                        Send();
                        break;
                    case FileTransferStatus.CancelTransfer:
                        // The receiver declined before any data was sent.
                        OnCompleted(FileTransferCompletedStatus.CancelReceive);
                        Close();
                        break;
                }
            }
            catch (Exception)
            {
                OnCompleted(FileTransferCompletedStatus.Error);
                Close();
            }
        }

        /// <summary>
        /// 发送文件数据（接收方开始接收后）
        /// </summary>
        public void Send()
        {
            // FileStartSend is raised before the file is opened.
            if (FileStartSend != null)
            {
                FileStartSend(this, new FileStartSendEventArgs());
            }
            try
            {
                // FileShare.Read lets other readers open the file during the transfer.
                using (var file = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    long sent = 0;
                    var watch = Stopwatch.StartNew();
                    byte[] buffer = new byte[PacketSize];
                    int n;
                    while ((n = file.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // DataAvailable is checked between chunks, so a receiver's CancelTransfer
                        // is seen without blocking. A packet with any other status read here is
                        // discarded.
                        if (_stream.DataAvailable)
                        {
                            byte[] data;
                            if (Read(out data) == FileTransferStatus.CancelTransfer)
                            {
                                OnCompleted(FileTransferCompletedStatus.CancelReceive);
                                Close();
                                return;
                            }
                        }
                        Write(FileTransferStatus.Transfering, buffer, n);
                        sent += n;
                        // The file's own length is the progress denominator.
                        OnProgress(sent, file.Length, watch);
                    }
                }
                // An empty ReceiveCompleted marks the end of the data; any reply except the
                // receiver's echo is reported as CancelReceive.
                Write(FileTransferStatus.ReceiveCompleted, new byte[0], 0);
                byte[] reply;
                FileTransferStatus status = Read(out reply);
                OnCompleted(status == FileTransferStatus.ReceiveCompleted ? FileTransferCompletedStatus.Success : FileTransferCompletedStatus.CancelReceive);
            }
            catch (Exception)
            {
                // Read and write failures, including a Close from Cancel, end as Error; the report
                // is dropped if Cancel already reported.
                OnCompleted(FileTransferCompletedStatus.Error);
            }
            Close();
        }

        /// <summary>
        /// 通知接收方本方已转为离线发送
        /// </summary>
        public void HandOfflineSend()
        {
            // The receiver ends as HandOffline on this packet. This side then closes without
            // raising a completion event of its own.
            TryWrite(FileTransferStatus.HandOfflineSend, new byte[0]);
            Close();
        }

        private void OnHandshake(HandShakeStatus status)
        {
            // The handshake result is raised on Run's background thread.
            if (HandshakeCompleted != null)
            {
                HandshakeCompleted(this, new HandShakeEventArgs { HandShakeStatus = status });
            }
        }
    }
}
