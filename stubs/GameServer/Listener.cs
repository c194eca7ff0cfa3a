// Stand-in servers' shared part: an HTTP listener on a free port of 127.0.0.1 that hands each request to a worker.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    internal static class Listener
    {
        /// <summary>
        /// Starts listener on a free port of 127.0.0.1 and answers the port; each request is handled
        /// on a worker until the listener is closed.
        /// </summary>
        public static int Start(HttpListener listener, string name, Action<HttpListenerContext> handle)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() => Serve(listener, handle)) { IsBackground = true, Name = name }.Start();
            return port;
        }

        private static void Serve(HttpListener listener, Action<HttpListenerContext> handle)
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
                ThreadPool.QueueUserWorkItem(_ => handle(context));
            }
        }
    }
}
