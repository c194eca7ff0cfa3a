using Zenletia.Tools;
using Zenletia.Extensions;

#if UNITY_EDITOR
using Invoker;
#endif

using UnityEngine;

namespace Zenletia.Model
{
    public class GameFriend
    {
        public DormantWakeUpInfo dormantWakeUpInfo;

        public string mid { get; set; }
        public string displayName { get; set; }
        public string pictureUrl { get; set; }
        public string statusMessage { get; set; }
        public bool enableHeartSend { get; set; }
        public bool enableGiftSend { get; set; }
        public bool enableHeartRequest { get; set; }
        public bool enableKeyRequest { get; set; }
        public int activeStage { get; set; }
        public string activeFrame { get; set; }
        public UserCostume costume { get; set; }
        public string displayNickName;
        public string activeFrameId;

        public string activeProfilePictureId;

        public Texture2D m_texPic;

        public string GetDisplayName(bool isRankingName = false, bool ignoreShortNameIfLocalUser = false)
        {
            return Zenletia.Model.User.ConverDisplayName(mid, displayName, displayNickName, isRankingName, ignoreShortNameIfLocalUser);
        }

        public bool HasPicture()
        {
            return Zenletia.Model.ProfilePicture.IsValidId(activeProfilePictureId);
        }

        public string GetPictureSpriteName()
        {
            return Zenletia.Model.ProfilePicture.GetPictureSpriteName(activeProfilePictureId);
        }

        public bool HasFrame()
        {
            return Zenletia.Model.Frame.IsValidId(activeFrameId);
        }

        public string GetFrameSpriteName()
        {
            return Zenletia.Model.Frame.GetFrameSpriteName(activeFrameId);
        }
    }

    public class GameFriendContainer
    {
        public int start { get; set; }
        public int count { get; set; }
        public int total { get; set; }
        public System.Collections.Generic.List<GameFriend> gameFriends { get; set; }
    }


}
