/*
 * Holds one friend's mid, names, picture URL, status message and picture ID; GetDisplayName hands
 * mid and both names to User.ConverDisplayName with the ranking flag.
 */
namespace Zenletia.Model
{
    public class LineFriend
    {
        public string displayNickName;

        public string activeProfilePictureId;

        public string mid { get; set; }

        public string displayName { get; set; }

        public string pictureUrl { get; set; }

        public string statusMessage { get; set; }


        public string GetDisplayName(bool isRankingName)
        {
            return User.ConverDisplayName(mid, displayName, displayNickName, isRankingName);
        }
    }
}
