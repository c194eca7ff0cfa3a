// Stand-in for the game's API server: one player's data in a JSON file, answered on 127.0.0.1 only.
namespace GameServer
{
    public class ApiServer
    {
    }
}
