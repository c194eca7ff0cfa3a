// Stand-in for BestHTTP's HTTPManager: the settings the game sets, and the HttpClient that does the requests.
using System;
using System.Net.Http;

namespace BestHTTP
{
    public static class HTTPManager
    {
        public static byte MaxConnectionPerServer = 4;
        public static Func<string> RootCacheFolderProvider;

        static readonly object gate = new object();
        static HttpClient client;

        /// <summary>
        /// The one client of all requests, made on first use: a connection must be made within 20
        /// seconds; each request's own time limit is applied per call.
        /// </summary>
        internal static HttpClient GetClient()
        {
            lock (gate)
            {
                if (client == null)
                {
                    SocketsHttpHandler handler = new SocketsHttpHandler
                    {
                        ConnectTimeout = TimeSpan.FromSeconds(20),
                        MaxConnectionsPerServer = Math.Max(1, (int)MaxConnectionPerServer),
                        AllowAutoRedirect = true,
                        AutomaticDecompression = System.Net.DecompressionMethods.All
                    };
                    client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                }
                return client;
            }
        }
    }
}
