using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ExamQueCollect.Common.Tests
{
    /// <summary>
    /// A loopback HttpListener that takes one multipart upload per request, reads it slowly (so
    /// progress can be seen) and answers with the given status and body.
    /// </summary>
    public class UploadServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Task loop;

        public UploadServer(int statusCode, string reply)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = string.Format("http://127.0.0.1:{0}/third/file/upload.htm", port);
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            loop = Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    var body = new MemoryStream();
                    var buffer = new byte[64 * 1024];
                    int read;
                    while ((read = context.Request.InputStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        body.Write(buffer, 0, read);
                        Thread.Sleep(10);
                    }
                    ContentType = context.Request.ContentType;
                    Body = body.ToArray();
                    var bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.StatusCode = statusCode;
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; private set; }

        public string ContentType { get; private set; }

        public byte[] Body { get; private set; }

        public void Dispose()
        {
            listener.Close();
            loop.Wait(TimeSpan.FromSeconds(5));
        }
    }
}
