// Stand-in for the LINE-like "ZaldaTra" SDK's account: the user its sign-in answers for and the game server host it hands the game, set by the Player or a test, else read from the environment.
using System;

namespace ZaldaTra
{
    public static class ZaldaTraAccount
    {
        /// <summary>
        /// The signed-in user's mid; empty makes a sign-in answer cancelled.
        /// </summary>
        public static string UserId = Environment.GetEnvironmentVariable("ZALDATRA_USER_ID") ?? string.Empty;
        public static string DisplayName = Environment.GetEnvironmentVariable("ZALDATRA_DISPLAY_NAME") ?? string.Empty;
        public static string AccessToken = Environment.GetEnvironmentVariable("ZALDATRA_ACCESS_TOKEN") ?? string.Empty;
        public static bool Guest;

        /// <summary>
        /// The game server the sign-in answer names (its GAMESERVER_ADDRESS).
        /// </summary>
        public static string GameServerHost = Environment.GetEnvironmentVariable("ZALDATRA_GAME_SERVER") ?? string.Empty;
    }
}
