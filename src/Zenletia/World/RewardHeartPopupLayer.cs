/*
 * Shows the friend-invite heart reward popup and, on close, either hides itself or opens a
 * follow-up reward popup and logs the reward. Initialize uses a cast to tell apart the two
 * possible sources passed in param[0]. It also stores an optional InviteReward from param[1] and
 * places the message pointer beside the note text. Close re-enables the LineFriendItem's closed
 * button when that was the source, then branches on the reward type.
 */
using UnityEngine;
using Zenletia.Model;
using Zenletia.Support;
using static Zenletia.Model.GrowthyCode;

namespace Zenletia.World
{
    public class RewardHeartPopupLayer : LayerManager
    {
        public UILabel noteDesc;
        public UISprite msgPoint;

        private LineFriendItem lineFriendItem;
        private FriendsInviteItem friendsInviteItem;
        private InviteReward inviteReward;
        private bool isFriendsInviteItem = false;
        public RewardHeartPopupLayer()
        {

        }

        public override void Initialize(params object[] param)
        {
            base.Initialize(param);

            // param[0] is tried as a LineFriendItem first. An InvalidCastException means it is
            // taken as a FriendsInviteItem, and the flag records this so that Close skips
            // EnableClosedButton.
            try
            {
                lineFriendItem = (LineFriendItem)param[0];
            }
            catch (System.InvalidCastException)
            {
                friendsInviteItem = (FriendsInviteItem)param[0];
                isFriendsInviteItem = true;
            }

            // The reward is read only when exactly two arguments are passed.
            if (param.Length == 2)
            {
                inviteReward = (InviteReward)param[1];
            }
            Show(null, null);
            // Runs after Show and puts the pointer 10 units left of the note's left edge. A width
            // of 300 gives x = -150 - 10 = -160; the width is halved with integer division, so 301
            // also gives -160.
            msgPoint.transform.localPosition = new Vector3((noteDesc.width / 2) * -1 - 10, msgPoint.transform.localPosition.y, 0);
        }

        void Ok()
        {
            Close();
        }

        void Close()
        {
            if(!isFriendsInviteItem) lineFriendItem.EnableClosedButton();

            if(inviteReward != null)
            {
                // Each case opens the matching popup with the same InviteReward and sends its
                // logs. A reward type other than PET or DIAMOND leaves the switch without opening
                // or hiding any layer.
                switch(inviteReward.rewardType)
                {
                case RewardType.PET:
                    // COMMON pets go to the pet popup and are logged by pet id. Other sub-types go
                    // to the item popup and are logged as money, using the goods type converted
                    // from the reward type.
                    if(inviteReward.subRewardType == RewardType.COMMON)
                    {
                        SceneManager.instance.ShowLayer("RewardPetPopup_Layer", SceneManager.HidePrevLayerType.ONE, new object[]{inviteReward}, null);
                        ClientEvents.ItemLog(ITEM_CODE.SOCIAL_REWARD, ITEM_CATEGORY.PET, ClientEvents.GetPetId(inviteReward.pet), inviteReward.amount, string.Empty);
                    }
                    else
                    {
                        SceneManager.instance.ShowLayer("RewardItemPopup_Layer", SceneManager.HidePrevLayerType.ONE, new object[]{inviteReward}, null);
                        GoodsType goodsType = ItemManager.ConvertRewardToGoods(inviteReward.rewardType);
                        ClientEvents.SendGrowthyGetMoneyData(goodsType, MONEY_CODE.G_EVENT_REWARD, "INVITE_FRIEND");
                        ClientEvents.ItemLog(ITEM_CODE.SOCIAL_REWARD, ITEM_CATEGORY.CONSUMPTION, ClientEvents.GetItemId(goodsType), inviteReward.amount, string.Empty);
                    }
                    break;

                case RewardType.DIAMOND:
                    SceneManager.instance.ShowLayer("RewardItemPopup_Layer", SceneManager.HidePrevLayerType.ONE, new object[]{inviteReward}, null);
                    ClientEvents.SendGrowthyGetMoneyData(GoodsType.DIAMOND, MONEY_CODE.G_EVENT_REWARD, "INVITE_FRIEND");
                    break;
                }
            }
            else
            {
                SceneManager.instance.HideLayer(null);
            }
        }
    }
}
