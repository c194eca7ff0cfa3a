/*
 * Holds one user's profile data plus frame, costume and a Texture2D slot, and answers display
 * questions by delegating: names to User.ConverDisplayName, picture checks and sprite names to
 * ProfilePicture via activeProfilePictureId, frame checks and sprite names to Frame via
 * activeFrameId.
 */
using Zenletia.Support;
using UnityEngine;

namespace Zenletia.Model
{
    public class LineUser
    {
        public string displayNickName;

        public string activeFrameId;

        public string activeProfilePictureId;

        public string mid { get; set; }

        public string displayName { get; set; }

        public string pictureUrl { get; set; }

        public string statusMessage { get; set; }

        // 대결친 초대 여부
        public bool invited { get; set; }
        
        /// <summary>
        /// HasFrame and GetFrameSpriteName read activeFrameId, not this property.
        /// </summary>
        public string activeFrame { get; set; }

        public UserCostume costume { get; set; }

        // 载入图片
        public Texture2D m_texPic
        {
            get; set;
        }

        /// <summary>
        /// ignoreShortNameIfLocalUser defaults to false and is forwarded, with mid and both names,
        /// to User.ConverDisplayName.
        /// </summary>
        public string GetDisplayName(bool isRankingName, bool ignoreShortNameIfLocalUser = false)
        {
            return User.ConverDisplayName(mid, displayName, displayNickName, isRankingName, ignoreShortNameIfLocalUser);
        }

        public bool HasPicture()
        {
            return ProfilePicture.IsValidId(activeProfilePictureId);
        }

        public string GetPictureSpriteName()
        {
            return ProfilePicture.GetPictureSpriteName(activeProfilePictureId);
        }

        public bool HasFrame ()
        {
            return Frame.IsValidId( activeFrameId ) ;
        }

        public string GetFrameSpriteName ()
        {
            return Frame.GetFrameSpriteName( activeFrameId ) ;
        }
    }
}
