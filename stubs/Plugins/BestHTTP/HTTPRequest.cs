// Stand-in for BestHTTP's HTTPRequest: sent with System.Net.Http.HttpClient; its callback runs on the main thread in a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        Initial = 0,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public class HTTPRequest
    {
        public Uri Uri { get; set; }
        public HTTPMethods MethodType { get; set; }
        public bool IsKeepAlive { get; set; }
        public bool DisableCache { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; internal set; }
        public HTTPResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }

        /// <summary>
        /// Sent as the body as it is; takes the place of the form fields when set.
        /// </summary>
        public byte[] RawData { get; set; }

        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, true, false, null)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) : this(uri, methodType, true, false, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            Callback = callback;
            State = HTTPRequestStates.Initial;
        }

        /// <summary>
        /// Form fields are sent url-encoded.
        /// </summary>
        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void SetHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// Starts the request on a worker; the callback comes on the main thread in the next frame.
        /// </summary>
        public HTTPRequest Send()
        {
            HTTPUpdateDelegator.CheckInstance();
            State = HTTPRequestStates.Queued;
            HttpRequestMessage message = BuildMessage();
            HttpClient client = HTTPManager.GetClient();
            // A request gets 60 seconds in all.
            CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            // There is no Timeout or ConnectTimeout property here. BestHTTP lets both be set on
            // each request, but this stub always uses the fixed 60 seconds above.
            State = HTTPRequestStates.Processing;
            // The next frame waits for the reply, so the callback comes in the frame after Send.
            UnityEngine.EngineLoop.Track(Task.Run(() => Run(client, message, cts)));
            return this;
        }

        HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            if (RawData != null)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            else if (fields.Count > 0)
            {
                message.Content = new FormUrlEncodedContent(fields);
            }
            if (!IsKeepAlive)
            {
                message.Headers.ConnectionClose = true;
            }
            if (DisableCache)
            {
                message.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                // Content headers (Content-Type...) belong to the body.
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        async Task Run(HttpClient client, HttpRequestMessage message, CancellationTokenSource cts)
        {
            HTTPRequestStates state;
            try
            {
                using (HttpResponseMessage reply = await client.SendAsync(message, cts.Token))
                {
                    byte[] data = await reply.Content.ReadAsByteArrayAsync(cts.Token);
                    Response = new HTTPResponse(reply, data);
                    state = HTTPRequestStates.Finished;
                }
            }
            catch (OperationCanceledException ex)
            {
                Exception = ex;
                if (cts.IsCancellationRequested)
                {
                    state = HTTPRequestStates.TimedOut;
                }
                else
                {
                    // The handler's ConnectTimeout ran out before a connection was made.
                    state = HTTPRequestStates.ConnectionTimedOut;
                }
            }
            catch (Exception ex)
            {
                Exception = ex;
                state = HTTPRequestStates.Error;
            }
            finally
            {
                message.Dispose();
                cts.Dispose();
            }

            HTTPUpdateDelegator.Enqueue(() =>
            {
                State = state;
                if (state == HTTPRequestStates.TimedOut || state == HTTPRequestStates.ConnectionTimedOut)
                {
                    ValvadorExtension.OnTimedOut();
                }
                if (Callback != null)
                {
                    Callback(this, Response);
                }
            });
        }
    }
}
