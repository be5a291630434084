// Stand-in for the platform's web API (the real platform can't be had): an HttpListener on 127.0.0.1 serving the routes the suite calls.
namespace PlatformServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json;

    /// <summary>A group of routes; every class that implements it is registered when the server is made.</summary>
    public interface IRouteModule
    {
        void Register(Server server);
    }

    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<KeyValuePair<string, Func<Request, Response>>> _routes = new List<KeyValuePair<string, Func<Request, Response>>>();
        private Thread _thread;

        /// <param name="port">0 takes a free port.</param>
        /// <param name="dataFile">JSON file of accounts, company codes and the like; may be null.</param>
        public Server(int port, string dataFile)
        {
            Port = port == 0 ? FreePort() : port;
            BaseAddress = "http://127.0.0.1:" + Port + "/";
            Data = new Store(dataFile, BaseAddress);
            foreach (Type type in typeof(Server).Assembly.GetTypes().Where(t => typeof(IRouteModule).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
            {
                ((IRouteModule)Activator.CreateInstance(type)).Register(this);
            }
        }

        public int Port { get; }

        /// <summary>http://127.0.0.1:port/</summary>
        public string BaseAddress { get; }

        public Store Data { get; }

        /// <summary>Every request served, in order, as "METHOD path".</summary>
        public List<string> Log { get; } = new List<string>();

        /// <summary>Maps a path (case-insensitive, any leading path before it, query ignored); a trailing * matches any rest.</summary>
        public void Map(string path, Func<Request, Response> handler)
        {
            _routes.Add(new KeyValuePair<string, Func<Request, Response>>(path.Trim('/').ToLowerInvariant(), handler));
        }

        public Server Start()
        {
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            _thread = new Thread(Loop) { IsBackground = true };
            _thread.Start();
            return this;
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            Response response;
            try
            {
                var request = new Request(context.Request);
                lock (Log) { Log.Add(request.Method + " " + request.Path); }
                Func<Request, Response> handler = Find(request.Path);
                response = handler == null ? new Response { Status = 404, Text = "no route " + request.Path } : handler(request);
            }
            catch (Exception ex)
            {
                response = new Response { Status = 500, Text = ex.ToString() };
            }
            try
            {
                context.Response.StatusCode = response.Status;
                context.Response.ContentType = response.ContentType;
                foreach (var header in response.Headers) context.Response.Headers[header.Key] = header.Value;
                byte[] body = response.Body ?? new byte[0];
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception) { }
        }

        private Func<Request, Response> Find(string path)
        {
            string p = path.Trim('/').ToLowerInvariant();
            // The longest matching route wins, so a route with more of the path is the more specific one.
            return _routes.Where(route => route.Key.EndsWith("*") ? ("/" + p).Contains("/" + route.Key.TrimEnd('*')) : (p == route.Key || p.EndsWith("/" + route.Key)))
                .OrderByDescending(route => route.Key.Length).Select(route => route.Value).FirstOrDefault();
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 0;
            using (var server = new Server(port, args.Length > 1 ? args[1] : null).Start())
            {
                Console.WriteLine("PlatformServer listening on " + server.BaseAddress);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
