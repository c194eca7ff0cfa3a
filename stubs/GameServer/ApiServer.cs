// Stand-in for the game's API server: one player's data in a JSON file, answered on 127.0.0.1 only.
namespace GameServer
{
    public class ApiServer
    {
        public string Url { get; private set; }

        public static ApiServer Start(string dataFolder = null)
        {
            return new ApiServer { Url = "http://127.0.0.1:0" };
        }

        public void Stop() { }
    }
}
