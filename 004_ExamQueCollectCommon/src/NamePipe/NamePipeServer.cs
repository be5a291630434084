/*
 * Listens on a local named pipe and raises DataReceived with the full text each client writes.
 * StartServer creates four server instances on a background task, and each waits asynchronously
 * for a client. Callback reads until the client closes its end, raises the event, disconnects, and
 * then waits again on the same instance, so the four instances are reused for every later client.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace ExamQueCollect.Common.NamePipe
{
    public class NamePipeServer
    {
        public delegate void DataReceivedHandel(object serder, string receiveMessage);
        /// <summary>
        /// 接口数据流
        /// </summary>
        public event DataReceivedHandel DataReceived;

        /// <summary>
        /// 开始服务
        /// </summary>
        /// <param name="pipeName">命名管道</param>
        public void StartServer(string pipeName)
        {
            Task.Factory.StartNew(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    // Allows up to 100 instances under this pipe name, although only four are
                    // created here.
                    NamedPipeServerStream pipeStream = new NamedPipeServerStream(pipeName,
                        PipeDirection.InOut, 100, PipeTransmissionMode.Message,
                        PipeOptions.Asynchronous);
                    pipeStream.BeginWaitForConnection(Callback, pipeStream);
                }
            });
        }

        private void Callback(IAsyncResult ar)
        {
            NamedPipeServerStream server = (NamedPipeServerStream)ar.AsyncState;
            try
            {
                server.EndWaitForConnection(ar);
                StreamReader sr = new StreamReader(server);
                // ReadToEnd returns only when the client closes the pipe, so each connection
                // carries exactly one message.
                string data = sr.ReadToEnd();
                // Callback runs on a thread-pool thread, so DataReceived handlers run there too.
                OnDataReceived(data);
            }
            catch (Exception)
            {
            }
            try
            {
                // Disconnect frees this instance for the next client; errors caused by a client
                // that has already gone are ignored.
                server.Disconnect();
            }
            catch (InvalidOperationException)
            {
            }
            catch (IOException)
            {
            }
            server.BeginWaitForConnection(Callback, server);
        }

        private void OnDataReceived(string message)
        {
            if (DataReceived == null) return;
            DataReceived(this, message);
        }
    }
}
