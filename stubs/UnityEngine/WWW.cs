// Stand-in for the engine's web request object, done with HttpClient: it runs in the background, and a coroutine that yields it resumes when it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        // Outside hosts (by name) and the address on this machine that answers for each: a request
        // to such a host goes to that address instead, with the same path and query.
        public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>();

        readonly Task task;
        byte[] data = new byte[0];
        string errorText;
        volatile float downloaded;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, null) { }

        // With postData the request is a POST carrying these bytes and headers, else a GET.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Run(postData, headers);
            // The next frame waits for the reply, as for the other web requests, so a run repeats.
            EngineLoop.Track(task);
        }

        async Task Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri = new Uri(url);
                string local;
                if (Hosts.TryGetValue(uri.Host, out local)) uri = new Uri(local.TrimEnd('/') + uri.PathAndQuery);
                if (uri.IsFile)
                {
                    data = await File.ReadAllBytesAsync(uri.LocalPath).ConfigureAwait(false);
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (request.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                        if (request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                using (Stream body = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    long total = response.Content.Headers.ContentLength ?? -1;
                    MemoryStream received = new MemoryStream();
                    byte[] buffer = new byte[81920];
                    int n;
                    while ((n = await body.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                    {
                        received.Write(buffer, 0, n);
                        if (total > 0) downloaded = Math.Min(1f, (float)received.Length / total);
                    }
                    data = received.ToArray();
                    if (!response.IsSuccessStatusCode)
                        errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorText = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public bool isDone { get { return task.IsCompleted; } }

        // The part of the body received so far (0 until its length is known), 1 when done.
        public float progress { get { return isDone ? 1f : downloaded; } }

        public override bool keepWaiting { get { return !task.IsCompleted; } }

        // Null on success; read once the request is done.
        public string error { get { return isDone ? errorText : null; } }

        public byte[] bytes { get { return isDone ? data : new byte[0]; } }

        public string text { get { return isDone ? Encoding.UTF8.GetString(data) : ""; } }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.LoadImage(bytes);
        }

        public void Dispose() { }
    }
}
