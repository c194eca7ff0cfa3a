/*
 * Types for the Socket.IO client: error codes, event and acknowledgement callback signatures, the
 * JSON encoder contract and transport states.
 */
using System.Collections.Generic;

namespace BestHTTP.SocketIO
{
    public enum SocketIOErrors
    {
        UnknownTransport = 0,
        UnknownSid,
        BadHandshakeMethod,
        BadRequest,
        Internal,
        User
    }
}

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);

    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO.JsonEncoders
{
    public interface IJsonEncoder
    {
        /// <summary>
        /// Decode and Encode are a pair that turns JSON text into a list of objects and back again.
        /// </summary>
        List<object> Decode(string json);

        string Encode(List<object> obj);
    }
}

namespace BestHTTP.SocketIO.Transports
{
    public enum TransportStates
    {
        Connecting = 0,
        Opening,
        Open,
        Closed,
        Paused
    }
}
