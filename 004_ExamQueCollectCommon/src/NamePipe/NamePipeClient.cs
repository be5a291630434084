/*
 * Writes one text message to a named pipe on the local machine and returns false when no server
 * accepts the connection in time.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;

namespace ExamQueCollect.Common.NamePipe
{
    public class NamePipeClient
    {
        public static bool Connect(string pipeName, string message)
        {
            try
            {
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous, TokenImpersonationLevel.None))
                {
                    // Waits at most 200 ms for a free server instance; if none becomes free, the
                    // TimeoutException branch returns false.
                    pipeClient.Connect(200);
                    // Disposing the writer closes the pipe, which lets a server that reads to end
                    // of stream treat the message as complete.
                    using (StreamWriter sw = new StreamWriter(pipeClient))
                    {
                        sw.Write(message);
                        sw.Flush();
                    }
                }
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }
    }
}
