// Stand-in for BestHTTP's HTTPManager: the settings the game sets, and the HttpClient that does the requests.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BestHTTP
{
    public static class HTTPManager
    {
        public static byte MaxConnectionPerServer = 4;
        public static Func<string> RootCacheFolderProvider;

        static readonly Dictionary<TimeSpan, HttpClient> clients = new Dictionary<TimeSpan, HttpClient>();

        /// <summary>
        /// One client per connect timeout, so each keeps its own pooled connections; the request's
        /// own Timeout is applied per call.
        /// </summary>
        internal static HttpClient GetClient(TimeSpan connectTimeout)
        {
            lock (clients)
            {
                HttpClient client;
                if (!clients.TryGetValue(connectTimeout, out client))
                {
                    SocketsHttpHandler handler = new SocketsHttpHandler
                    {
                        ConnectTimeout = connectTimeout,
                        MaxConnectionsPerServer = Math.Max(1, (int)MaxConnectionPerServer),
                        AllowAutoRedirect = true,
                        AutomaticDecompression = System.Net.DecompressionMethods.All
                    };
                    client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                    clients[connectTimeout] = client;
                }
                return client;
            }
        }
    }
}
