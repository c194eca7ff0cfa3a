// Stand-in for BestHTTP's Socket.IO classes that src/BestHTTP's callback delegates name; the game opens no Socket.IO connection.
namespace BestHTTP.SocketIO
{
    public sealed class Socket
    {
    }

    public sealed class Packet
    {
    }
}
