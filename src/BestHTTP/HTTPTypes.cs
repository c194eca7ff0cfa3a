/*
 * Core enumerations, callback delegate signatures and one interface for the HTTP client. They
 * cover request methods, callbacks for redirects, progress, completion and streaming, protocol
 * kind, authentication types, form encoding choice, log levels and statistics query flags.
 */
using System;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get = 0,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }

    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);

    /// <summary>
    /// Download progress is reported with int counts while upload progress uses long, so download
    /// sizes are limited to the int range.
    /// </summary>
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnStreamingDelegate(HTTPRequest originalRequest, byte[] buffer, int pos, int length);

    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);

    internal enum SupportedProtocols
    {
        HTTP = 0,
        WebSocket
    }
}

namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown = 0,
        Basic,
        Digest
    }
}

namespace BestHTTP.Extensions
{
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(System.TimeSpan dif);
    }
}

namespace BestHTTP.Forms
{
    public enum HTTPFormUsage
    {
        Automatic = 0,
        UrlEncoded,
        Multipart,
        Unity
    }
}

namespace BestHTTP.Logger
{
    public enum Loglevels
    {
        All = 0,
        Information,
        Warning,
        Error,
        Exception,
        None
    }
}

namespace BestHTTP.Statistics
{
    [System.Flags]
    public enum StatisticsQueryFlags : byte
    {
        Connections = 1,
        Cache = 2,
        Cookies = 4,
        /// <summary>
        /// 255 sets every bit of the byte, so it covers the three flags above and any combination
        /// of them.
        /// </summary>
        All = 255
    }
}
