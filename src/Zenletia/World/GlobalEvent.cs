using System;

namespace Zenletia.World
{
    /// <summary>
    /// Game-wide notices that the player's profile picture or frame was changed (id of the new
    /// one), for every profile view that shows it.
    /// </summary>
    public static class GlobalEvent
    {
        public static event Action<string> onProfilePictureChanged;
        public static event Action<string> onProfileFrameChanged;

        public static void SetProfilePictureChange(string id)
        {
            if (onProfilePictureChanged != null)
                onProfilePictureChanged(id);
        }

        public static void SetProfileFrameChange(string id)
        {
            if (onProfileFrameChanged != null)
                onProfileFrameChanged(id);
        }
    }
}
