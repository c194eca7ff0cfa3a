using Zenletia.Game;

#if UNITY_EDITOR
using Invoker;
#endif

namespace Zenletia.Model
{
    public class GameFriendProfile : GameFriend
    {
        public AdventureModeProfile adventureModeProfile { get; set; }
        public MatchModeProfile matchModeProfile { get; set; }
    }
}
