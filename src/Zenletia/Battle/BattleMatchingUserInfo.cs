/*
 * Shows a matched player's profile from a MatchRanking. Init must run first to fetch the
 * UserProfileUI on the same object, or SetUserInfo throws a NullReferenceException.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;

namespace Zenletia.Battle
{
    public class BattleMatchingUserInfo : MonoBehaviour
    {
        private UserProfileUI profileUi;

        public void Init()
        {
            SetRefObject();
        }

        private void SetRefObject()
        {
            profileUi = gameObject.GetComponent<UserProfileUI>();
        }

        public void SetUserInfo(MatchRanking matchRanking)
        {
            profileUi.Refresh(matchRanking.lineFriend);
            // When the friend has a frame of its own, the default frame is hidden; nothing here
            // turns it back on when there is no frame.
            if (matchRanking.lineFriend != null && matchRanking.lineFriend.HasFrame() && profileUi.defaultFrameUi != null)
            {
                profileUi.defaultFrameUi.SetActive(false);
            }
        }
    }
}
