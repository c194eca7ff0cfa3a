// Stand-in for BestHTTP's HTTPResponse: the status, headers and body of a finished HttpClient reply.
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; private set; }
        public byte[] Data { get; private set; }

        string dataAsText;

        public string DataAsText
        {
            get
            {
                if (Data == null)
                {
                    return string.Empty;
                }
                return dataAsText ?? (dataAsText = Encoding.UTF8.GetString(Data));
            }
        }

        Texture2D texture;

        public Texture2D DataAsTexture2D
        {
            get
            {
                if (Data == null)
                {
                    return null;
                }
                if (texture == null)
                {
                    texture = new Texture2D(0, 0);
                    texture.LoadImage(Data);
                }
                return texture;
            }
        }

        internal HTTPResponse(HttpResponseMessage reply, byte[] data)
        {
            StatusCode = (int)reply.StatusCode;
            Data = data;
        }
    }
}
