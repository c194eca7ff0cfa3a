// Stand-in for the game server's friends, profile and settings calls, and for the outside hosts the Player sends
// here (their pictures, the heartbeat).
using System.Collections.Generic;
using LitJson;

namespace GameServer
{
    public partial class ApiServer
    {
        /// <summary>
        /// A blank 1 x 1 PNG: every picture of the outside hosts.
        /// </summary>
        private static readonly byte[] BlankImage =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
            0x89, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x60, 0x00, 0x02, 0x00,
            0x00, 0x05, 0x00, 0x01, 0x7A, 0x5E, 0xAB, 0x3F, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
            0xAE, 0x42, 0x60, 0x82
        };

        /// <summary>
        /// The heartbeat the game posts every few minutes after sign-in (to the outside host this server stands
        /// for): counted in the state's heartBeats, with the user it named.
        /// </summary>
        [Rule("/user/v1/heart-beat")]
        private bool HeartBeat(Dictionary<string, string> param, JsonData result)
        {
            if (!State.ContainsKey("heartBeats"))
            {
                State["heartBeats"] = new JsonData();
                State["heartBeats"].SetJsonType(JsonType.Object);
                State["heartBeats"]["count"] = 0;
            }
            State["heartBeats"]["count"] = (int)State["heartBeats"]["count"] + 1;
            State["heartBeats"]["user_id"] = param.ContainsKey("user_id") ? param["user_id"] : string.Empty;
            return true;
        }
    }
}
